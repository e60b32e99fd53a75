using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALRINOR.Common.WinForms;

namespace Backend.Tests
{
    /// <summary>
    /// Plays the user in the modal windows a job opens: each step, in order, is handed the next
    /// window that shows and does what a user would (pick a row, press a button). A window no step
    /// expects (an error message, say) is recorded and closed. Progress windows that close
    /// themselves (LongProcessRunnerForm) are left alone.
    /// </summary>
    internal sealed class ModalDriver : IDisposable
    {
        private readonly Queue<KeyValuePair<string, Action<Form>>> _Steps = new Queue<KeyValuePair<string, Action<Form>>>();
        private readonly HashSet<Form> _Seen = new HashSet<Form>();
        private readonly Timer _Timer = new Timer { Interval = 100 };
        private DateTime _LastProgress = DateTime.UtcNow;

        public readonly List<string> Unexpected = new List<string>();

        public ModalDriver()
        {
            _Timer.Tick += Timer_Tick;
            _Timer.Start();
        }

        /// <summary>
        /// Expects a window whose type name or title contains what, and acts on it.
        /// </summary>
        public ModalDriver Then(string what, Action<Form> act)
        {
            _Steps.Enqueue(new KeyValuePair<string, Action<Form>>(what, act));
            return this;
        }

        public ModalDriver ThenPress(string what, string button)
        {
            return Then(what, f => Press(f, button));
        }

        /// <summary>
        /// Fails with what showed when a window came that no step expected, or a step is left.
        /// </summary>
        public void AssertAllDone()
        {
            Xunit.Assert.True(Unexpected.Count == 0, string.Join(Environment.NewLine, Unexpected));
            Xunit.Assert.True(_Steps.Count == 0, "No window came for: " + string.Join(", ", _Steps.Select(s => s.Key)));
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !_Seen.Contains(f) && !(f is LongProcessRunnerForm));
            if (form == null)
            {
                // A window the steps left open (its button did nothing) would wait forever.
                var stuck = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (stuck != null && DateTime.UtcNow - _LastProgress > TimeSpan.FromSeconds(15))
                {
                    Unexpected.Add("Still open after 15 s: " + stuck.GetType().Name + " '" + stuck.Text + "'");
                    _LastProgress = DateTime.UtcNow;
                    stuck.Close();
                }
                return;
            }
            _Seen.Add(form);
            _LastProgress = DateTime.UtcNow;

            if (_Steps.Count == 0 || !(form.GetType().Name + " " + form.Text).Contains(_Steps.Peek().Key))
            {
                Unexpected.Add(form.GetType().Name + " '" + form.Text + "': " + string.Join(" | ", AllText(form)));
                form.BeginInvoke((MethodInvoker)form.Close);
                return;
            }
            var act = _Steps.Dequeue().Value;
            // Run after this tick returns, so a window the step opens gets ticks of its own.
            form.BeginInvoke((MethodInvoker)delegate
            {
                try
                {
                    act(form);
                }
                catch (Exception ex)
                {
                    Unexpected.Add(form.Text + ": " + ex);
                    form.Close();
                }
            });
        }

        private static IEnumerable<string> AllText(Control control)
        {
            if (!string.IsNullOrEmpty(control.Text))
                yield return control.Text;
            foreach (Control child in control.Controls)
                foreach (var text in AllText(child))
                    yield return text;
        }

        private static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Presses the button whose text (without its mnemonic) is text.
        /// </summary>
        public static void Press(Form form, string text)
        {
            All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        /// <summary>
        /// Lets the window's messages run until condition holds (at most 10 s).
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Waited in vain for " + what);
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Makes the row of the grid whose column holds value the current one.
        /// </summary>
        public static void SelectRow(DataGridView grid, string column, object value)
        {
            var row = grid.Rows.Cast<DataGridViewRow>().First(r => Equals(Convert.ToString(((System.Data.DataRowView)r.DataBoundItem)[column]), Convert.ToString(value)));
            grid.CurrentCell = row.Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        public void Dispose()
        {
            _Timer.Stop();
            _Timer.Dispose();
        }
    }
}
