using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DALRINOR.Common
{
    /// <summary>
    /// Keeps at most one IncrementalValidation per TextBox and owns each one: Remove and Dispose
    /// dispose the validators they drop.
    /// </summary>
    public class IncrementalValidationHandler : IDisposable
    {
        public IncrementalValidationHandler()
        {
        }

        private bool IsDisposed_;
        /// <summary>
        /// The TextBox instance is the key, so the same control can never be wrapped twice by one
        /// handler.
        /// </summary>
        private Dictionary<TextBox, IncrementalValidation> textBoxIncrementalValidations = new Dictionary<TextBox, IncrementalValidation>();

        /// <summary>
        /// Determines if the <paramref name="textBox"/> IncrementalValidation is being tracked.
        /// </summary>
        /// <param name="textBox">The <paramref name="textBox"/> to query.</param>
        /// <returns><b>true</b> if the <paramref name="textBox"/> is already being tracked.</returns>
        public bool Contains(TextBox textBox)
        {
            return textBoxIncrementalValidations.Keys.Contains(textBox);
        }

        /// <summary>
        /// Attempts to add the IncrementalValidation to the <paramref name="textBox"/>.
        /// </summary>
        /// <param name="textBox">The target <see cref="TextBox"/> to add to</param>
        /// <param name="handler">The <see cref="IncrementalValidation.ValidatingEventHandler"/> to hook up</param>
        /// <returns><b>false</b> if the <paramref name="textBox"/> is already being tracked, or <b>true</b> if validation was added.</returns>
        public bool Add(TextBox textBox, IncrementalValidation.ValidatingEventHandler handler)
        {
            // A duplicate Add is refused rather than replacing the existing validator, because a
            // second validator would also hook TextChanged and push and undo twice per keystroke.
            if (Contains(textBox))
            {
                return false;
            }

            IncrementalValidation iv = new IncrementalValidation(textBox, handler);
            textBoxIncrementalValidations.Add(textBox, iv);

            return true;
        }

        /// <summary>
        /// Attempts to remove tracking of <paramref name="textBox"/>.
        /// </summary>
        /// <param name="textBox">The <paramref name="textBox"/> to stop tracking.</param>
        /// <returns><b>false</b> if the <paramref name="textBox"/> isn't being tracked, or <b>true</b> if it is, and tracking is removed.</returns>
        public bool Remove(TextBox textBox)
        {
            if (!Contains(textBox))
            {
                return false;
            }

            // The validator is disposed before the entry is removed so that its TextChanged
            // subscription is detached from the control.
            textBoxIncrementalValidations[textBox].Dispose();

            textBoxIncrementalValidations.Remove(textBox);

            return true;
        }

        /// <summary>
        /// Releases all resources associated with this <see cref="IncrementalValidationHandler"/> instance.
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
                    // Each validator is disposed here, and the dictionary is cleared only after
                    // the loop, because changing it inside the foreach would throw.
                    foreach (KeyValuePair<TextBox, IncrementalValidation> pair in textBoxIncrementalValidations)
                    {
                        pair.Value.Dispose();
                    }

                    textBoxIncrementalValidations.Clear();
                }
            }
        }
    }// IncrementalValidationHandler
} // namespace
