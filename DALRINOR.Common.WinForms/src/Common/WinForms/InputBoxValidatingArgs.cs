using System;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// Passed to InputBoxValidatingHandler. Text is the value typed into the input box; a handler
    /// that rejects it sets Cancel and may give the Message to show.
    /// </summary>
    public class InputBoxValidatingArgs : EventArgs
    {
        private readonly string _Text;
        private string _Message;
        private bool _Cancel;

        public InputBoxValidatingArgs(string text)
        {
            _Text = text;
        }

        public string Text { get => _Text; }
        public string Message { get => _Message; set => _Message = value; }
        public bool Cancel { get => _Cancel; set => _Cancel = value; }
    }
}
