using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DALRINOR.Common
{
    /// <summary>
    /// Incrementally validates the visible text in a <see cref="TextBox"/> control at keypress level.
    /// </summary>
    /// <remarks>If the visible text fails validation the control will revert to its previous state.</remarks>
    public class IncrementalValidation : IDisposable
    {
        /// <summary>
        /// Invariant: the stack always holds at least the initial text, and its top is the text
        /// currently shown, or the text just rejected while Undo runs.
        /// </summary>
        private TextBox TextBox_;
        private Stack<string> Stack_ = new Stack<string>();
        private ValidatingEventHandler Handler_;
        private bool IsDisposed_;

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementalValidation"/> class.
        /// the
        /// </summary>
        /// <param name="textBox">The control to add incremental validation to</param>
        /// <param name="handler">The error handler will be called when the text is not valid.</param>
        public IncrementalValidation(TextBox textBox, ValidatingEventHandler handler)
        {
            TextBox_ = textBox;
            Handler_ = handler;

            // The initial text is pushed first so that Undo always has a last good value to fall
            // back to, even when the very first change fails.
            Stack_.Push(TextBox_.Text);
            // Every TextChanged pushes the new text and then validates it, so one keystroke adds
            // exactly one entry.
            TextBox_.TextChanged += new EventHandler(textBox_TextChanged);
            // The caller's handler becomes the only listener of the private Validating event, so
            // FireValidatingEvent does nothing when the handler is null.
            this.Validating += handler;
        }

        /// <summary>
        /// Reverts the <see cref="TextBox"/> to the last known good value.
        /// </summary>
        private void Undo()
        {
            // Remove the last value as it did not validate correctly.
            string bad = Stack_.Pop();

            // Peek returns the previous accepted text. Restoring it below raises TextChanged
            // again, which pushes that same text and validates it once more.
            string last_good = Stack_.Peek();

            int sel_start = TextBox_.SelectionStart;

            // The caret is moved back by the length difference. For example, text grows from "12"
            // to "123" with the caret at 3: diff is 1, so the caret returns to 2.
            int diff = bad.Length - last_good.Length;

            // Move the selection indicator back one position
            // so that it is in the same position as the user left it.
            int last_good_position = sel_start - diff;

            // Assigning Text re-enters textBox_TextChanged, so the last good text ends up on the
            // stack twice. If it fails validation again, Undo runs recursively.
            TextBox_.Text = last_good;

            // A negative position can occur when the rejected text was longer than the caret
            // offset, for example after a paste that replaced text. In that case the default caret
            // position left by the Text assignment is kept.
            if (last_good_position >= 0)
            {
                TextBox_.SelectionStart = last_good_position;
            }
        }

        private event ValidatingEventHandler Validating;
        /// <summary>
        /// Fires the <see cref="Validating"/> event.
        /// </summary>
        protected virtual void FireValidatingEvent()
        {
            //only fire the event if someone is listening
            if (this.Validating != null)
            {
                // A new CancelEventArgs is created for each change so that Cancel from an earlier
                // keystroke never carries over.
                CancelEventArgs e = new System.ComponentModel.CancelEventArgs();

                this.Validating(this.TextBox_, e);

                // Setting Cancel is the only way the handler rejects input. Rejected input is
                // reverted immediately instead of being reported.
                if (e.Cancel)
                {
                    this.Undo();
                }
            }
        }
        /// <summary>
        /// Pushes each change onto a stack to keep track of the current value.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // The text is pushed before validation because Undo pops this entry as the "bad"
            // value.
            Stack_.Push(TextBox_.Text);
            FireValidatingEvent();
        }

        /// <summary>
        /// Releases all resources associated with this <see cref="IncrementalValidation"/> instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of inner disposable objects.
        /// </summary>
        /// <param name="userCodeCalled"><b>true</b> if user calls Dispose explicitly...</param>
        protected virtual void Dispose(bool userCodeCalled)
        {
            // If we're already disposed, no need to call again.
            if (!IsDisposed_)
            {
                // Be sure we don't get called again.
                IsDisposed_ = true;

                // SuppressWarning(58014) - Not called from destructor, so user code called.
                if (userCodeCalled)
                {
                    // Unhooking only happens on an explicit Dispose. Without it, the TextBox's
                    // TextChanged event would keep this instance alive.
                    Clear();
                }
            }
        }

        /// <summary>
        /// Clears internal references.
        /// </summary>
        private void Clear()
        {
            //only remove our events if the TextBox_ has not yet been cleared.
            if (TextBox_ != null)
            {
                //remove our events
                TextBox_.TextChanged -= new EventHandler(textBox_TextChanged);
                // Handler_ is cleared only after it has been removed from the event, because
                // removing it needs the same delegate reference.
                Validating -= Handler_;

                //drop our references
                TextBox_ = null;
                Handler_ = null;
            }
            // The stack is cleared even if the TextBox was already released, so repeated cleanup
            // is harmless.
            Stack_.Clear();
        }

        #region Validation Event Handler
        /// <summary>
        /// The event handler delegate for incremental validation.
        /// </summary>
        public delegate void ValidatingEventHandler(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs);
        #endregion // Validation Event Handler

        /// <summary>
        /// Returns the instance of <see cref="TextBox"/> the instance is bound to.
        /// </summary>
        /// <returns>The instance of <b>TextBox</b> the instance is bound to.</returns>
        public TextBox GetTextBox()
        {
            return TextBox_;
        }
    }// IncrementalValidation
} // namespace
