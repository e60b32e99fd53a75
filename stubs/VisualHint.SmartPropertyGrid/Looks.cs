// Stand-in for the VisualHint SmartPropertyGrid library: the looks that change how a row's value
// is drawn (multiline text, a date format, a unit beside the value, a full-width button, a check box).
namespace VisualHint.SmartPropertyGrid
{
    public abstract class PropertyLook
    {
    }

    public class PropertyMultilineEditLook : PropertyLook
    {
    }

    public class PropertyUnitLook : PropertyLook
    {
    }

    public class PropertyCheckboxLook : PropertyLook
    {
    }

    public class PropertyDateTimeLook : PropertyLook
    {
        public PropertyDateTimeLook(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }

    public class PropertyFullWidthButtonLook : PropertyLook
    {
        public PropertyFullWidthButtonLook(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>How a row's value is edited, looked up by name from the grid ("none" = not editable).</summary>
    public class PropertyFeel
    {
        internal const string DefaultName = "edit";

        internal PropertyFeel(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
