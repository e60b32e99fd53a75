using System;
using System.Drawing;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A task a plugin offers in the main window's common tasks list: its text, tool tip, image
    /// and what a click on it runs.
    /// </summary>
    public class CommonTask
    {
        private readonly EventHandler _ClickHandler;

        public CommonTask(string text, EventHandler click, string toolTip, Image image)
        {
            Text = text;
            _ClickHandler = click;
            ToolTip = toolTip;
            Image = image;
        }

        public string Text { get; private set; }

        public string ToolTip { get; private set; }

        public Image Image { get; private set; }

        /// <summary>
        /// Runs the task's click handler.
        /// </summary>
        public void Click(object sender, EventArgs e)
        {
            if (_ClickHandler != null)
                _ClickHandler(sender, e);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
