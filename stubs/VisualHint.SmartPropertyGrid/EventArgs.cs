// Stand-in for the VisualHint SmartPropertyGrid library: the arguments of the grid's events.
using System;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyEnumEventArgs : EventArgs
    {
        public PropertyEnumEventArgs(PropertyEnumerator propEnum)
        {
            PropertyEnum = propEnum;
        }

        public PropertyEnumerator PropertyEnum { get; }
    }

    public class PropertyChangedEventArgs : PropertyEnumEventArgs
    {
        public PropertyChangedEventArgs(PropertyEnumerator propEnum) : base(propEnum) { }
    }

    public class PropertySelectedEventArgs : PropertyEnumEventArgs
    {
        public PropertySelectedEventArgs(PropertyEnumerator propEnum) : base(propEnum) { }
    }

    public class PropertyHyperLinkClickedEventArgs : PropertyEnumEventArgs
    {
        public PropertyHyperLinkClickedEventArgs(PropertyEnumerator propEnum) : base(propEnum) { }
    }

    public class PropertyButtonClickedEventArgs : PropertyEnumEventArgs
    {
        public PropertyButtonClickedEventArgs(PropertyEnumerator propEnum) : base(propEnum) { }
    }

    public class PropertyExpandedEventArgs : PropertyEnumEventArgs
    {
        public PropertyExpandedEventArgs(PropertyEnumerator propEnum, bool expanded) : base(propEnum)
        {
            Expanded = expanded;
        }

        public bool Expanded { get; }
    }

    public class CommitChangesEventArgs : PropertyEnumEventArgs
    {
        public CommitChangesEventArgs(PropertyEnumerator propEnum) : base(propEnum) { }
    }

    public class InPlaceCtrlVisibleEventArgs : PropertyEnumEventArgs
    {
        public InPlaceCtrlVisibleEventArgs(PropertyEnumerator propEnum, Control inPlaceCtrl) : base(propEnum)
        {
            InPlaceCtrl = inPlaceCtrl;
        }

        public Control InPlaceCtrl { get; }
    }

    public class ValueValidationEventArgs : PropertyEnumEventArgs
    {
        public ValueValidationEventArgs(PropertyEnumerator propEnum, PropertyEnumerator invalidPropEnum, object valueToValidate,
                                        PropertyValue.ValueValidationResult result)
            : this(propEnum, invalidPropEnum, valueToValidate, result, null)
        {
        }

        internal ValueValidationEventArgs(PropertyEnumerator propEnum, PropertyEnumerator invalidPropEnum, object valueToValidate,
                                          PropertyValue.ValueValidationResult result, string message) : base(propEnum)
        {
            InvalidPropEnum = invalidPropEnum;
            ValueToValidate = valueToValidate;
            ValueValidationResult = result;
            Message = message ?? (result == PropertyValue.ValueValidationResult.Ok ? string.Empty : "The value '" + valueToValidate + "' is not valid.");
        }

        public PropertyEnumerator InvalidPropEnum { get; }

        public object ValueToValidate { get; }

        public PropertyValue.ValueValidationResult ValueValidationResult { get; }

        public string Message { get; }
    }
}
