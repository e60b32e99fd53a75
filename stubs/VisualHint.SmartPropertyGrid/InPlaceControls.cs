// Stand-in for the VisualHint SmartPropertyGrid library: the controls the grid shows in a row
// while it is edited (a text box, a list, a button) and the text editor for multiline values.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace VisualHint.SmartPropertyGrid
{
    public interface IInPlaceControl
    {
        /// <summary>The text box of the in-place control, or null when it has none.</summary>
        TextBox TextBox { get; }
    }

    /// <summary>Stands for the grid's editing control (or for none) towards callers that look for IInPlaceControl.</summary>
    internal class InPlaceControlProxy : Control, IInPlaceControl
    {
        private Control _Target;

        internal InPlaceControlProxy For(Control target)
        {
            _Target = target;
            Size = target?.Size ?? System.Drawing.Size.Empty;
            return this;
        }

        public TextBox TextBox => _Target as TextBox;
    }

    public class PropInPlaceButton : Button
    {
        public string ButtonText
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>Edits a text value in a multiline text box dropped down under the row.</summary>
    public class TextBoxEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
                return value;
            using (var box = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Height = 100 })
            {
                box.Text = Convert.ToString(value);
                service.DropDownControl(box);
                return box.Text;
            }
        }
    }
}
