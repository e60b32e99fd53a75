/*
 * Collects a username and password in a fixed dialog, with an optional info line above them. The
 * Username and Password properties read and write the embedded credentials control directly. Info
 * text is word-wrapped to the form's client width using the label's font, and the label hides when
 * the wrapped result is empty.
 */
using System;
using System.Windows.Forms;

namespace DALRINOR.Common.WinForms
{
    public partial class CredentialsForm : DALRINORBaseForm
    {
        public CredentialsForm()
        {
            InitializeComponent();
        }

        public CredentialsForm(string defaultUsername, string defaultPassword) : this(defaultUsername, defaultPassword, string.Empty) {}

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before these setters use
        /// them. The two-argument overload passes an empty info text; that differs from the
        /// designer placeholder, wraps to empty and hides the label.
        /// </summary>
        public CredentialsForm(string defaultUsername, string defaultPassword, string infoLabel) : this()
        {
            Username = defaultUsername;
            Password = defaultPassword;
            InfoLabel = infoLabel;
        }

        public string InfoLabel
        {
            get => _InfoLabel.Text;
        set
        {
            if (_InfoLabel.Text != value)
            {
                value = InsertLineBreaks(value);
                _InfoLabel.Text = value;
                _InfoLabel.Visible = !string.IsNullOrEmpty(_InfoLabel.Text);
            }
        }
    }

    /// <summary>
    /// Greedy wrap: words join the current line until the line's measured width plus the next
    /// word's width would pass the target, then the line is flushed and that word starts the next
    /// one. With a 316-pixel client area the target is 306, so a 250-wide line followed by a
    /// 60-wide word gives 310 and the word moves down.
    /// </summary>
    private string InsertLineBreaks(string value)
{
    var strModText = string.Empty;
    using (var g = System.Drawing.Graphics.FromHwnd(_InfoLabel.Handle))
    {
        // Splits only on spaces and drops empty pieces, so runs of spaces collapse to a single
        // space in the output.
        var Pieces = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var labelFont = _InfoLabel.Font;
        var targetWidth = ClientRectangle.Width - 10;
        var line = string.Empty;
        float currentWidth = 0f;
        foreach (var Piece in Pieces)
        {
            // Width is zero only before anything has been measured, so the first word starts the
            // line without a width test.
            if (currentWidth.CompareTo(0f) == 0)
            {
                line = Piece;
            }
            else
            {
                var pieceWidth = g.MeasureString(Piece, _InfoLabel.Font);
                // Test how long the Label will be with the new 'line' added
                if (currentWidth + pieceWidth.Width > targetWidth)
                {
                    // Too long so add the current 'line' to result text as a full line...
                    if (string.IsNullOrEmpty(strModText))
                    {
                        strModText = line;
                    }
                    else
                    {
                        strModText = strModText + Environment.NewLine + line;
                    }

                    // ...and buffer the new String as the first part of the next 'line'...
                    line = Piece;
                }
                else
                {
                    line = line + " " + Piece;
                }
            }
            // Update weidth...
            var measureLine = g.MeasureString(line, labelFont);
            currentWidth = measureLine.Width;
        }
        // Add remaining line content to the result string.
        if (string.IsNullOrEmpty(strModText))
        {
            strModText = line;
        }
        else
        {
            strModText = strModText + Environment.NewLine + line;
        }
    }

    return strModText;
}

        public string Password
        {
            get => _CredentialsControl.Password;
        set => _CredentialsControl.Password = value;
    }

        public string Username
        {
            get => _CredentialsControl.Username;
        set => _CredentialsControl.Username = value;
    }
}
}
