/*
 * Shows a modal dialog where the user picks a SQL Server name from one of two lists, one on a
 * local tab and one on a network tab. When the form is first shown it loads the local list.
 * Selecting the network tab loads the network list. LoadServers runs each lookup on a background
 * delegate and binds the result to the matching list box on the UI thread. Meanwhile ToggleBusy
 * keeps the controls disabled until the completion callback clears the busy flag. OK or a
 * double-click copies the chosen item into SelectedServer and closes the form with
 * DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.TSQL;

namespace VELVATEC.Common.DB
{
  public class BrowseForServersForm : DALRINORBaseForm
  {
    /// <summary>
    /// Stays null until ServerSelected accepts a non-empty name, so callers should read
    /// SelectedServer only after ShowDialog returns OK.
    /// </summary>
    private string _SelectedServer;
    // Used to disable control of form when busy loading servers
    private bool _isBizzy = false;
    private TableLayoutPanel _TableLayoutPanel;
    private Button _CancelButton;
    private Button _OKButton;
    private TabControl _TabControl;
    private TabPage _TabLocalServers;
    private TabPage _TabNetworkServers;
    private TableLayoutPanel _TableLayoutPanelLocalServers;
    private Label label1;
    private ListBox _LocalServersListBox;
    private TableLayoutPanel _TableLayoutPanelNetworkServers;
    private Label label2;
    private ListBox _NetworkServersListBox;
    private DALRINOR.WinForms.Controls.ProgressSpinnerControl _ProgressSpinner;
    /// <summary>
    /// Gets the selected server.
    /// </summary>
    /// <value>
    /// The selected server.
    /// </value>
    public string SelectedServer { [System.Diagnostics.DebuggerStepThrough] get { return _SelectedServer; } }

    #region Initialization

    // Required designer variable.
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="BrowseForServersForm"/> class.
    /// </summary>
    public BrowseForServersForm()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this._CancelButton = new System.Windows.Forms.Button();
      this._OKButton = new System.Windows.Forms.Button();
      this._TabControl = new System.Windows.Forms.TabControl();
      this._TabLocalServers = new System.Windows.Forms.TabPage();
      this._TableLayoutPanelLocalServers = new System.Windows.Forms.TableLayoutPanel();
      this.label1 = new System.Windows.Forms.Label();
      this._LocalServersListBox = new System.Windows.Forms.ListBox();
      this._TabNetworkServers = new System.Windows.Forms.TabPage();
      this._TableLayoutPanelNetworkServers = new System.Windows.Forms.TableLayoutPanel();
      this.label2 = new System.Windows.Forms.Label();
      this._NetworkServersListBox = new System.Windows.Forms.ListBox();
      this._ProgressSpinner = new DALRINOR.WinForms.Controls.ProgressSpinnerControl(this.components);
      this._TableLayoutPanel.SuspendLayout();
      this._TabControl.SuspendLayout();
      this._TabLocalServers.SuspendLayout();
      this._TableLayoutPanelLocalServers.SuspendLayout();
      this._TabNetworkServers.SuspendLayout();
      this._TableLayoutPanelNetworkServers.SuspendLayout();
      this.SuspendLayout();
      // 
      // _TableLayoutPanel
      // 
      this._TableLayoutPanel.ColumnCount = 3;
      this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._TableLayoutPanel.Controls.Add(this._CancelButton, 2, 1);
      this._TableLayoutPanel.Controls.Add(this._OKButton, 1, 1);
      this._TableLayoutPanel.Controls.Add(this._TabControl, 0, 0);
      this._TableLayoutPanel.Controls.Add(this._ProgressSpinner, 0, 1);
      this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this._TableLayoutPanel.Name = "_TableLayoutPanel";
      this._TableLayoutPanel.RowCount = 2;
      this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._TableLayoutPanel.Size = new System.Drawing.Size(347, 308);
      this._TableLayoutPanel.TabIndex = 0;
      // 
      // _CancelButton
      // 
      this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._CancelButton.Location = new System.Drawing.Point(269, 282);
      this._CancelButton.Name = "_CancelButton";
      this._CancelButton.Size = new System.Drawing.Size(75, 23);
      this._CancelButton.TabIndex = 0;
      this._CancelButton.Text = "Cancel";
      this._CancelButton.UseVisualStyleBackColor = true;
      this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
      // 
      // _OKButton
      // 
      this._OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this._OKButton.Location = new System.Drawing.Point(188, 282);
      this._OKButton.Name = "_OKButton";
      this._OKButton.Size = new System.Drawing.Size(75, 23);
      this._OKButton.TabIndex = 1;
      this._OKButton.Text = "OK";
      this._OKButton.UseVisualStyleBackColor = true;
      this._OKButton.Click += new System.EventHandler(this.ServerSelected);
      // 
      // _TabControl
      // 
      this._TableLayoutPanel.SetColumnSpan(this._TabControl, 3);
      this._TabControl.Controls.Add(this._TabLocalServers);
      this._TabControl.Controls.Add(this._TabNetworkServers);
      this._TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this._TabControl.Location = new System.Drawing.Point(3, 3);
      this._TabControl.Name = "_TabControl";
      this._TabControl.SelectedIndex = 0;
      this._TabControl.Size = new System.Drawing.Size(341, 273);
      this._TabControl.TabIndex = 2;
      this._TabControl.SelectedIndexChanged += new System.EventHandler(this._TabControl_SelectedIndexChanged);
      // 
      // _TabLocalServers
      // 
      this._TabLocalServers.BackColor = System.Drawing.Color.Transparent;
      this._TabLocalServers.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this._TabLocalServers.Controls.Add(this._TableLayoutPanelLocalServers);
      this._TabLocalServers.Location = new System.Drawing.Point(4, 22);
      this._TabLocalServers.Name = "_TabLocalServers";
      this._TabLocalServers.Padding = new System.Windows.Forms.Padding(3);
      this._TabLocalServers.Size = new System.Drawing.Size(333, 247);
      this._TabLocalServers.TabIndex = 0;
      this._TabLocalServers.Text = "Local Servers";
      this._TabLocalServers.UseVisualStyleBackColor = true;
      // 
      // _TableLayoutPanelLocalServers
      // 
      this._TableLayoutPanelLocalServers.BackColor = System.Drawing.SystemColors.Control;
      this._TableLayoutPanelLocalServers.ColumnCount = 1;
      this._TableLayoutPanelLocalServers.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanelLocalServers.Controls.Add(this.label1, 0, 0);
      this._TableLayoutPanelLocalServers.Controls.Add(this._LocalServersListBox, 0, 1);
      this._TableLayoutPanelLocalServers.Dock = System.Windows.Forms.DockStyle.Fill;
      this._TableLayoutPanelLocalServers.Location = new System.Drawing.Point(3, 3);
      this._TableLayoutPanelLocalServers.Name = "_TableLayoutPanelLocalServers";
      this._TableLayoutPanelLocalServers.RowCount = 2;
      this._TableLayoutPanelLocalServers.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._TableLayoutPanelLocalServers.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanelLocalServers.Size = new System.Drawing.Size(323, 237);
      this._TableLayoutPanelLocalServers.TabIndex = 0;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 0);
      this.label1.Name = "label1";
      this.label1.Padding = new System.Windows.Forms.Padding(3);
      this.label1.Size = new System.Drawing.Size(162, 19);
      this.label1.TabIndex = 0;
      this.label1.Text = "Select the server to connect to:";
      // 
      // _LocalServersListBox
      // 
      this._LocalServersListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this._LocalServersListBox.FormattingEnabled = true;
      this._LocalServersListBox.Location = new System.Drawing.Point(3, 22);
      this._LocalServersListBox.Name = "_LocalServersListBox";
      this._LocalServersListBox.Size = new System.Drawing.Size(317, 212);
      this._LocalServersListBox.TabIndex = 1;
      this._LocalServersListBox.DoubleClick += new System.EventHandler(this.ServerSelected);
      // 
      // _TabNetworkServers
      // 
      this._TabNetworkServers.BackColor = System.Drawing.Color.Transparent;
      this._TabNetworkServers.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this._TabNetworkServers.Controls.Add(this._TableLayoutPanelNetworkServers);
      this._TabNetworkServers.Location = new System.Drawing.Point(4, 26);
      this._TabNetworkServers.Name = "_TabNetworkServers";
      this._TabNetworkServers.Padding = new System.Windows.Forms.Padding(3);
      this._TabNetworkServers.Size = new System.Drawing.Size(334, 243);
      this._TabNetworkServers.TabIndex = 1;
      this._TabNetworkServers.Text = "Network Servers";
      this._TabNetworkServers.UseVisualStyleBackColor = true;
      // 
      // _TableLayoutPanelNetworkServers
      // 
      this._TableLayoutPanelNetworkServers.BackColor = System.Drawing.SystemColors.Control;
      this._TableLayoutPanelNetworkServers.ColumnCount = 1;
      this._TableLayoutPanelNetworkServers.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanelNetworkServers.Controls.Add(this.label2, 0, 0);
      this._TableLayoutPanelNetworkServers.Controls.Add(this._NetworkServersListBox, 0, 1);
      this._TableLayoutPanelNetworkServers.Dock = System.Windows.Forms.DockStyle.Fill;
      this._TableLayoutPanelNetworkServers.Location = new System.Drawing.Point(3, 3);
      this._TableLayoutPanelNetworkServers.Name = "_TableLayoutPanelNetworkServers";
      this._TableLayoutPanelNetworkServers.RowCount = 2;
      this._TableLayoutPanelNetworkServers.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._TableLayoutPanelNetworkServers.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanelNetworkServers.Size = new System.Drawing.Size(324, 233);
      this._TableLayoutPanelNetworkServers.TabIndex = 1;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(3, 0);
      this.label2.Name = "label2";
      this.label2.Padding = new System.Windows.Forms.Padding(3);
      this.label2.Size = new System.Drawing.Size(246, 19);
      this.label2.TabIndex = 1;
      this.label2.Text = "Select the network server instance to connect to:";
      // 
      // _NetworkServersListBox
      // 
      this._NetworkServersListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this._NetworkServersListBox.FormattingEnabled = true;
      this._NetworkServersListBox.Location = new System.Drawing.Point(3, 22);
      this._NetworkServersListBox.Name = "_NetworkServersListBox";
      this._NetworkServersListBox.Size = new System.Drawing.Size(318, 208);
      this._NetworkServersListBox.TabIndex = 2;
      this._NetworkServersListBox.DoubleClick += new System.EventHandler(this.ServerSelected);
      // 
      // _ProgressSpinner
      // 
      this._ProgressSpinner.AnimationSpeed = ((short)(25));
      this._ProgressSpinner.BackColor = System.Drawing.SystemColors.Control;
      this._ProgressSpinner.CirclesColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
      this._ProgressSpinner.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ProgressSpinner.Font = new System.Drawing.Font("Segoe UI", 10F);
      this._ProgressSpinner.IsTransperant = false;
      this._ProgressSpinner.Location = new System.Drawing.Point(3, 282);
      this._ProgressSpinner.Name = "_ProgressSpinner";
      this._ProgressSpinner.Size = new System.Drawing.Size(179, 23);
      this._ProgressSpinner.TabIndex = 3;
      this._ProgressSpinner.Text = "Browsing for servers...";
      this._ProgressSpinner.Visible = false;
      // 
      // BrowseForServersForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this._CancelButton;
      this.ClientSize = new System.Drawing.Size(347, 308);
      this.Controls.Add(this._TableLayoutPanel);
      this.Icon = global::VELVATEC.Common.DB.Properties.Resources.server_link_icon;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BrowseForServersForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Browse for Servers";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrowseForServersForm_FormClosing);
      this.Shown += new System.EventHandler(this.BrowseForServersForm_Shown);
      this._TableLayoutPanel.ResumeLayout(false);
      this._TabControl.ResumeLayout(false);
      this._TabLocalServers.ResumeLayout(false);
      this._TableLayoutPanelLocalServers.ResumeLayout(false);
      this._TableLayoutPanelLocalServers.PerformLayout();
      this._TabNetworkServers.ResumeLayout(false);
      this._TableLayoutPanelNetworkServers.ResumeLayout(false);
      this._TableLayoutPanelNetworkServers.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    #endregion

    #region Events

    /// <summary>
    /// Handles the Click event of the _CancelButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void _CancelButton_Click(object sender, EventArgs e)
    {
      // Setting DialogResult before Close lets the caller of ShowDialog see Cancel. The close is
      // still refused while a lookup is running, though the button is disabled then.
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Handles the FormClosing event of the BrowseForServersForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
    private void BrowseForServersForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // While a lookup is running, any attempt to close the form is refused, including the Escape
      // key mapped through CancelButton. The form stays open until the completion callback resets
      // the flag.
      if (_isBizzy)
      {
        e.Cancel = true;
      }
      else
      {
        // UseWaitCursor is application-wide, so it is cleared here to keep the wait cursor from
        // outliving the dialog.
        Application.UseWaitCursor = false;
      }
    }

    /// <summary>
    /// Handles the Shown event of the BrowseForServersForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void BrowseForServersForm_Shown(object sender, EventArgs e)
    {
      try
      {
        /** Start with local servers because they tend to get found faster. */
        LoadServers(localOnly: true);
      }
      catch (Exception ex)
      {
        // LoadServers only starts the background work, so this catch covers failures while setting
        // up the call. It unlocks the controls before reporting.
        this.DoOnUIThread(() =>
        {
          ToggleBusy(false);
          CommonUtils.DisplayException(ex, this);
        }, false);
      }
    }

    /// <summary>
    /// Handles the selection of a server.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void ServerSelected(object sender, EventArgs e)
    {
      try
      {
        // Starts empty, so when the visible tab's list has no selected item the code falls through
        // to the prompt below.
        string servername = string.Empty;
        // Reads only the list on the visible tab, so a selection left on the other tab is ignored.
        if (_TabControl.SelectedTab == _TabLocalServers)
        {
          if (_LocalServersListBox.SelectedIndex >= 0)
          {
            servername = _LocalServersListBox.SelectedItem.ToString();
          }
        }
        else
        {
          if (_NetworkServersListBox.SelectedIndex >= 0)
          {
            servername = _NetworkServersListBox.SelectedItem.ToString();
          }
        }
        // With nothing chosen the dialog shows a notice and stays open, leaving SelectedServer and
        // DialogResult unchanged.
        if (string.IsNullOrEmpty(servername))
        {
          MessageBox.Show(this, "You must select a server.", "No Server Selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
          return;
        }
        // The name is stored before DialogResult is set, so it is ready when ShowDialog returns
        // OK.
        _SelectedServer = servername;
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
      catch (Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the _TabControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void _TabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_TabControl.SelectedTab == _TabLocalServers)
      {
        /** There are already local servers, so no need to load them. */
        return;
      }

      try
      {
        // Runs every time the network tab becomes selected, so each visit repeats the network
        // lookup and replaces the bound list.
        LoadServers(localOnly: false);
      }
      catch (Exception ex)
      {
        this.DoOnUIThread(() =>
        {
          ToggleBusy(false);
          CommonUtils.DisplayException(ex, this);
        }, false);
      }
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Loads the servers.
    /// </summary>
    /// <param name="localOnly">if set to <c>true</c> [local only].</param>
    private void LoadServers(bool localOnly)
    {
      // This body runs off the UI thread. It fetches the names, then marshals the DataSource
      // assignment back through DoOnUIThread, because list boxes may only be changed on the UI
      // thread.
      MethodInvoker getServers = delegate ()
      {
        try
        {
          BindingList<string> servers = SMO.ListAvailableSqlServers(localOnly);
          this.DoOnUIThread(() =>
          {
            if (localOnly)
            {
              _LocalServersListBox.DataSource = servers;
            }
            else
            {
              _NetworkServersListBox.DataSource = servers;
            }
          }, true);
        }
        catch (Exception ex)
        {
          this.DoOnUIThread(() =>
          {
            ToggleBusy(false);
            CommonUtils.DisplayException(ex, this);
          }, false);
        }
      };
      // Runs when getServers finishes. EndInvoke completes the asynchronous call, and then the
      // busy state is cleared on the UI thread, also after a failure already caught inside
      // getServers.
      AsyncCallback callback = delegate (IAsyncResult ar)
      {
        getServers.EndInvoke(ar);
        this.DoOnUIThread(() =>
        {
          ToggleBusy(false);
        }, false);

      };
      // Busy is set before the work starts, so the controls stay locked and closing is refused for
      // the whole lookup.
      ToggleBusy(true);
      getServers.BeginInvoke(callback, null);
    }

    /// <summary>
    /// Toggles the busy state of the form.
    /// </summary>
    /// <param name="busy">if set to <c>true</c> [busy].</param>
    private void ToggleBusy(bool busy)
    {
      // BrowseForServersForm_FormClosing checks this flag to decide whether to refuse closing.
      _isBizzy = busy;
      _LocalServersListBox.Enabled = !busy;
      _NetworkServersListBox.Enabled = !busy;
      _TabControl.Enabled = !busy;
      _OKButton.Enabled = !busy;
      _CancelButton.Enabled = !busy;
      _ProgressSpinner.Visible = busy;
      Application.UseWaitCursor = busy;
    }

    #endregion
  }
}
