/*
 * Gives property metadata a runtime value, stored untyped in ValueAsObject on the non-generic base
 * and exposed typed through Value on the generic layer, along with a set of selectable options.
 * Both paths raise a "Value" change once. The constructor handler turns a ValueAsObject change
 * into a "Value" change, and the typed setter sets a flag that silences that handler while it
 * raises "Value" itself. Every instance has the Property "Value", so PropertyName carries the name
 * of the bound property. The sealed implementations fix T to object, string or DateTime.
 */
using DALRINOR.Common.Extensions.PCL;

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace DALRINOR.Common.PCL
{
    public abstract class PropertyInstanceBase<T> : PropertyInstanceBase
    {
        /// <summary>
        /// True only while the typed setter runs, so the handler skips the duplicate notification.
        /// </summary>
        private bool _ChangingValueAsObject;
        protected PropertyInstanceBase(string label, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3) : base(label, description, editor, order, validators, heightMultiplier)
        {
            // Subscribes to the event declared in PropertyInstanceBase, which hides
            // PropertyMetaData's event of the same name.
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(ValueAsObject) && !_ChangingValueAsObject)
                {
                    OnPropertyChanged(nameof(Value));
                }
            };
        }

        [LookupProperty(nameof(ValueOptions))]
        public T Value
        {
            // IConvertible values go through Convert.ChangeType: a stored int 42 read with T
            // string gives "42", while a non-numeric string read as int throws FormatException.
            // Other values are cast directly, so a null stored for a value type T such as DateTime
            // throws when unboxed.
            get
            {
                if (ValueAsObject is System.IConvertible)
                {
                    return (T)System.Convert.ChangeType(ValueAsObject, typeof(T));
                }

                return (T)ValueAsObject;
            }
            set
            {
                // Without the flag, the handler would raise "Value" after ValueAsObject raises its
                // own change, and the line below would raise it a second time.
                _ChangingValueAsObject = true;
                ValueAsObject = value;
                _ChangingValueAsObject = false;
                OnPropertyChanged();
            }
        }

        private IEnumerable _ValueOptions;

        public IEnumerable ValueOptions
        {
            get => _ValueOptions;
            // Moves the Refreshed subscription from the old lookup to the new one, so a replaced
            // lookup no longer raises changes here; sequences that are not lookups are stored
            // without a subscription.
            set
            {
                if ((_ValueOptions != null) && (_ValueOptions is IEnhancedLookupBase enhancedCast))
                {
                    enhancedCast.Refreshed -= PropertyInstanceBase_Refreshed;
                }

                _ValueOptions = value;

                if ((value != null) && (_ValueOptions is IEnhancedLookupBase enhancedNew))
                {
                    enhancedNew.Refreshed += PropertyInstanceBase_Refreshed;
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Re-raises ValueOptions when the lookup refreshes, so bindings read the options again.
        /// </summary>
        private void PropertyInstanceBase_Refreshed(object sender, System.EventArgs e)
        {
            OnPropertyChanged(nameof(ValueOptions));
        }
    }

    public abstract class PropertyInstanceBase : PropertyMetaData, INotifyPropertyChanged
    {
        /// <summary>
        /// Always passes "Value" as the Property, so every instance has the same metadata path.
        /// </summary>
        protected PropertyInstanceBase(string label, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3) : base ("Value", label, description, editor, order, validators, heightMultiplier)
        {
        }

        private bool _IsValid = true;

        public bool IsValid
        {
            get { return _IsValid; }
            set
            {
                _IsValid = value;
                OnPropertyChanged();
            }
        }

        private object _Value;

        public object ValueAsObject
        {
            get { return _Value; }
            set
            {
                // Raises on every set, even with an equal value; the generic layer turns this into
                // a "Value" change.
                _Value = value;
                OnPropertyChanged();
            }
        }
        
        public string PropertyName { get; protected set; }

        /// <summary>
        /// Declared without override, this method and the event below hide PropertyMetaData's
        /// members. Because the class lists INotifyPropertyChanged again, interface subscribers
        /// receive this event, while PropertyMetaData setters such as Visible raise the hidden one.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    #region Implementations

    public sealed class ObjectPropertyInstance : PropertyInstanceBase<object>
    {
        /// <summary>
        /// This overload leaves PropertyName unset.
        /// </summary>
        [System.Obsolete]
        public ObjectPropertyInstance(string label, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3) : base(label, description, editor, order, validators, heightMultiplier)
        {
        }
        public ObjectPropertyInstance(string label,string propertyName, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3) : base(label, description, editor, order, validators, heightMultiplier)
        {
            PropertyName = propertyName;
        }
    }

    public sealed class StringPropertyInstance : PropertyInstanceBase<string>
    {
        [System.Obsolete]
        public StringPropertyInstance(string label, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3) : base(label, description, editor, order, validators, heightMultiplier)
        {
        }
        public StringPropertyInstance(string label,string propertyName, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3) : base(label, description, editor, order, validators, heightMultiplier)
        {
            PropertyName = propertyName;
        }
    }

    public sealed class DateTimePropertyInstance : PropertyInstanceBase<System.DateTime>
    {
        /// <summary>
        /// Defaults differ from the other implementations: a Date editor and a height multiplier of
        /// 1 instead of 3.
        /// </summary>
        [System.Obsolete]
        public DateTimePropertyInstance(string label, string description = "", ViewType editor = ViewType.Date, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 1) : base(label, description, editor, order, validators, heightMultiplier)
        {
        }
        public DateTimePropertyInstance(string label,string propertyName, string description = "", ViewType editor = ViewType.Date, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 1) : base(label, description, editor, order, validators, heightMultiplier)
        {
            PropertyName = propertyName;
        }
    }

    #endregion Implementations
}
