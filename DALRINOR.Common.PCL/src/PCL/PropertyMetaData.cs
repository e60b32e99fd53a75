/*
 * Describes how one property is shown and edited: its path, label, editor kind, order, validators,
 * child and list nodes, dependency bindings and many display options. Only Index, IsRequired,
 * IsSelected and Visible raise PropertyChanged; the other properties change silently. Clone and
 * ApplySetting implement IRemodelable by copying order and visibility, and Clone carries a few
 * other settings as well.
 */
using DALRINOR.Common.Extensions.PCL;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// ValCount exists to feed this debugger display.
    /// </summary>
    [DebuggerDisplay("Name={Property}, Label={Label}, Editor={Editor}, Order={Order}, Validators Count={ValCount}")]
    public class PropertyMetaData : IRemodelable, INotifyPropertyChanged
    {
        public string PositiveBoolean { get; set; } = "Yes";
        public string NegativeBoolean { get; set; } = "No";
        public string PickerFilter { get; set; } = "";
        public bool ApplyFormatting { get; set; } = true;

        /// <summary>
        /// Each instance gets its own attribute object built with the arguments 1, 10 and 1.
        /// </summary>
        public RatingViewAttribute RatingViewConfiguration { get; set; } = new RatingViewAttribute(1, 10, 1);

        public PropertyMetaData(string property, string label, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<ValidationAttribute> validators = null, double heightMultiplier = 3)
        {
            Property = property;
            Label = label;
            Description = description;
            Editor = editor;
            // A null validator sequence becomes an empty list, so ValCount and callers can
            // enumerate without a null check.
            Validators = validators ?? new List<ValidationAttribute>();
            Order = order;
            ChildNodes = new ObservableCollection<PropertyMetaData>();
            ListNodes = new ObservableCollection<PropertyMetaData>();
            RowPropertyBindings = new ObservableCollection<DependencyBinding>();
            HeightMultiplier = heightMultiplier;
        }

        public ObservableCollection<PropertyMetaData> ChildNodes { get; private set; }

        public PropertyMetaData ComplexTraitAddCommand { get; set; }
        public PropertyMetaData ComplexTraitDeleteCommand { get; set; }

        public bool ComplexTraitTreatAsStack { get; set; }
        public string Description { get; set; }
        public IPropertyModel EditableModelProperties { get; set; }
        public ViewType Editor { get; set; }
        public IValueConverter EnumPickerConverter { get; set; }

        public double HeightMultiplier { get; set; }

        public string ImageProperty { get; set; }
        public bool IncludeInBriefList { get; set; }

        /// <summary>
        /// Alias of Order; setting it raises a change named "Index" but none for "Order".
        /// </summary>
        public int Index
        {
            get
            {
                return Order;
            }

            set
            {
                Order = value;
                OnPropertyChanged();
            }
        }

        public bool IsRequired
        {
            get { return _IsRequired; }
            set
            {
                _IsRequired = value;
                OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged();
            }
        }
        public string Label { get; set; }

        public ObservableCollection<PropertyMetaData> ListNodes { get; private set; }

        /// <summary>
        /// Read-only alias of Label.
        /// </summary>
        public string Name
        {
            get { return Label; }
        }

        public int Order { get; set; }

        public bool PickerEditable { get; set; }

        /// <summary>
        /// Lookup values now have the Refreshed event and a Values property that should
        /// be used for lookup access. Usages of this should be removed and retargeted
        /// to the lookup value.
        /// </summary>
        [Obsolete("Lookup values now have the Refreshed event and a Values property that should be used for lookup access. Usages of this should be removed and retargeted to the lookup value.")]
        public string PickerOptions { get; set; }

        /// <summary>
        /// Private setter; only the constructor and Clone assign it.
        /// </summary>
        public string Property { get; private set; }
        public bool ReadonlyDefault { get; set; }
        public ObservableCollection<DependencyBinding> RowPropertyBindings { get; private set; }

        public bool TreatLabelAsBinding { get; set; }

        public IEnumerable<ValidationAttribute> Validators { get; private set; }
        private bool _IsRequired;

        private bool _IsSelected;
        private bool _Visible = true;

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                OnPropertyChanged();
            }
        }
        public PropertyGridAppendRule XAppendRule { get; set; }
        private int ValCount
        {
            get { return Validators.Count(); }
        }

        public IViewBuilder CustomViewBuilder { get; set; }

        public Attribute CustomViewAttribute { get; set; }

        /// <summary>
        /// Copies only order and visibility, each through its notifying setter.
        /// </summary>
        public void ApplySetting(IRemodelable toUse)
        {
            Index = toUse.Index;
            Visible = toUse.Visible;
        }

        /// <summary>
        /// Builds new metadata from the same constructor arguments, then copies order, visibility,
        /// image, required and selected flags and the picker filter. Settings not listed here, such
        /// as the converter, commands, list nodes and bindings, keep their defaults in the clone.
        /// </summary>
        public IRemodelable Clone()
        {
            var returnValue = new PropertyMetaData(Property, Label, Description, Editor, Order, Validators,
                HeightMultiplier);
            returnValue.Index = Index;
            returnValue.Visible = Visible;
            // Assigns the same collection instance, so a child added to the clone is also added to
            // the original.
            returnValue.ChildNodes = ChildNodes;
            returnValue.ImageProperty = ImageProperty;
            returnValue.IsRequired = IsRequired;
            returnValue.IsSelected = IsSelected;
            returnValue.PickerFilter = PickerFilter;
            returnValue.Property = Property;
            return returnValue;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
