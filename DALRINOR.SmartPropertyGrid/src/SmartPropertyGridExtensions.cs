/*
 * Builds VisualHint SmartPropertyGrid rows from trees of property metadata and binds each row to
 * an object through reflection. The public entry points (BuildFromModel,
 * BuildFlattenedGridFromModel, AppendModelFromList and AppendPropertyInstances) create or take a
 * parent row and pass each metadata node to AppendChildToGrid. AppendChildToGrid chooses a
 * vertical or horizontal builder from the append rule and editor kind. It then applies validators,
 * enabled state, dependency bindings and the required colour, and recurses into child nodes. Many
 * builders subscribe to grid, object or collection events so rows follow data changes, and they
 * detach most of these in grid.Disposed handlers. Add/Edit links raise the static HyperLinkClicked
 * event, and SetStyle and its older variants set appearance and validation tips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.WinForms.Controls;
using Skybound.VisualTips;
using Skybound.VisualTips.Rendering;
using VisualHint.SmartPropertyGrid;
using static System.Diagnostics.Trace;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace DALRINOR.SmartPropertyGrid
{
    /// <summary>
    /// A static extension class whose shared state is RequiredBackColor, ApplicationSettings and
    /// the HyperLinkClicked event. Changing any of these affects every grid in the process, not
    /// only one instance.
    /// </summary>
    public static class SmartPropertyGridExtensions
    {
        /// <summary>
        /// Identifiers placed in SPGExtensionsHyperlinkEventArgs so HyperLinkClicked subscribers
        /// can tell which kind of link raised the event. This class itself only ever passes
        /// AddEditLookup.
        /// </summary>
        public enum PropertyTypeIDs
        {
            AddEditLookup = 1000,
            EditLocation = 2000,
            DeleteLocation = 3000,
            Delete = 4000,
        }

        /// <summary>
        /// Back colour given to rows whose metadata has IsRequired set. It is a mutable static
        /// field, so reassigning it changes rows appended afterwards in any grid, but not rows that
        /// already exist.
        /// </summary>
        public static Color RequiredBackColor = Color.LightGoldenrodYellow;

        /// <summary>
        /// Appends one metadata node and, recursively, its child nodes under parentProp. Returns
        /// the new row, or null when the node is hidden or is placed horizontally on its parent.
        /// bindingContext is the object whose properties the row reads; a PropertyInstanceBase node
        /// is bound to itself further down.
        /// </summary>
        public static PropertyEnumerator AppendChildToGrid(this PropertyGrid grid, PropertyEnumerator parentProp,
                                                           PropertyMetaData md, object bindingContext)
        {
            PropertyEnumerator prop = null;

            // For a dotted path the helper returns the final property, and its out argument
            // replaces bindContext with the object that owns it. For example, "Address.City"
            // leaves nestedProperty as "City", read on the Address object. An undotted path is
            // used unchanged on bindingContext.
            var nestedProperty = md.Property;
            object bindContext = bindingContext;
            // Maybe we don't want to support this, Having the property on another object then calling through to that object is some bad juju.
            if (nestedProperty.Contains("."))
            {
                nestedProperty = DALRINOR.Common.Extensions.PCL.TypeExtensions.GetNestedRuntimeProperty(bindingContext, nestedProperty, out bindContext).Name;
            }

            PropertyMetaData headerTemp = null;
            // A hidden vertical node returns null at once, so its validators, dependency bindings
            // and children are never processed. A horizontal node is appended whatever its Visible
            // flag says.
            switch (md.XAppendRule)
            {
                case PropertyGridAppendRule.Vertically:
                    if (md.Visible)
                    {
                        AppendChildToGridVertically(grid, parentProp, md, bindContext, nestedProperty, out prop);
                        break;
                    }
                    else
                    {
                        return null;
                    }
                case PropertyGridAppendRule.Horizontally:
                    AppendChildToGridHorizontally(grid, parentProp, md, bindContext, nestedProperty, out prop);
                    break;
                default:
                    // Any append rule other than the two handled ones throws, naming the rule
                    // value.
                    throw new ArgumentOutOfRangeException(md.XAppendRule.ToString());
            }

            // The horizontal path always leaves prop null, so this line and the required colour
            // below are skipped for every horizontal row. Only vertical rows reach the validator
            // and enable steps.
            if (md.Validators.Any() && prop != null && prop.Property.Value != null)
            {
                // A PropertyInstanceBase node is itself the bound object, so it is passed to the
                // validator along with the attributes. Plain metadata gets a validator built from
                // the attribute list alone.
                if (md is PropertyInstanceBase)
                {
                    prop.Property.Value.Validator = new PropertyValidationAttributeValidator(md.Validators, (PropertyInstanceBase)md);
                }
                else
                {
                    prop.Property.Value.Validator = new PropertyValidationAttributeValidator(md.Validators);
                }
            }
            // Horizontal values share their parent's row, so only vertical rows are enabled or
            // disabled here. The ReadOnly editor always disables; otherwise ReadonlyDefault
            // decides, with true meaning disabled.
            switch (md.XAppendRule)
            {
                case PropertyGridAppendRule.Horizontally:
                    break;
                default:
                    if (md.Editor == ViewType.ReadOnly)
                    {
                        grid.EnableProperty(prop, false);
                    }
                    else
                    {
                        grid.EnableProperty(prop, !md.ReadonlyDefault);
                    }
                    break;
            }
            // Runs after the enable step above. A VisualEnabledDependency therefore overrides the
            // ReadonlyDefault state with its initial evaluation.
            UseDependencyBinding(prop, grid, md.RowPropertyBindings, bindContext);

            if (md.IsRequired && prop != null)
            {
                prop.Property.BackColor = RequiredBackColor;
            }

            // append chil nodes
            headerTemp = null;
            // headerTemp holds the child being appended when an exception occurs, so the wrapping
            // exception can name the definition at fault.
            try
            {
                // Children are appended in ascending Order. A PropertyInstanceBase child binds to
                // itself; any other child binds to the caller's original bindingContext, not to
                // the nested object resolved for a dotted path. Children of a horizontal node
                // receive a null parent row.
                foreach (var child in md.ChildNodes.OrderBy(pmd => pmd.Order))
                {
                    headerTemp = child;
                    if (child is PropertyInstanceBase)
                    {
                        AppendChildToGrid(grid, prop, child, child);
                    }
                    else
                    {
                        AppendChildToGrid(grid, prop, child, bindingContext);
                    }
                }
            }
            catch (Exception e)
            {
                // The wrapped PropertyDefinitionException names the child that was being appended.
                // When no child had started, headerTemp is still null and the message names this
                // node's own property instead.
                if (headerTemp != null)
                {
                    if (headerTemp is PropertyInstanceBase)
                    {
                        AppendChildToGrid(grid, prop, headerTemp, headerTemp);
                    }
                    else
                    {
                        AppendChildToGrid(grid, prop, headerTemp, bindingContext);
                    }
                    throw new PropertyDefinitionException("Error on '" + headerTemp.Property
                                                          + "', please validate that it and any child definitions are complete.",
                                                          e);
                }
                else
                    throw new PropertyDefinitionException("Error on '" + md.Property
                                                          + "', please validate that it and any child definitions are complete.",
                                                          e);
            }

            return prop;
        }

        /// <summary>
        /// Attaches md's value or behaviour to the existing parent row instead of creating a new
        /// one, so prop is null in every handled case. EnumLookup and LookupComboBox add a "unit"
        /// value with the unit look and edit-unit feel. Link turns the parent's feel into a button
        /// that runs an ICommand.
        /// </summary>
        private static void AppendChildToGridHorizontally(PropertyGrid grid, PropertyEnumerator parentProp, PropertyMetaData md, object bindingContext,
                                                          string nestedProperty, out PropertyEnumerator prop)
        {
            // A self-bound PropertyInstanceBase node replaces any context supplied by the caller.
            if (md is PropertyInstanceBase)
                bindingContext = md;
            switch (md.Editor)
            {
                case ViewType.EnumLookup:
                    parentProp.Property.AddValue("unit", bindingContext, nestedProperty);
                    parentProp.Property.Look = new PropertyUnitLook();
                    parentProp.Property.Feel = grid.GetRegisteredFeel("editunit");
                    prop = null;
                    break;
                case ViewType.LookupComboBox:
                    // Reads nestedProperty, so for a dotted path the last segment is looked up on
                    // the owner object.
                    var er = (EnhancedLookupValue)bindingContext.GetType().GetRuntimeProperty(nestedProperty).GetValue(bindingContext, null);
                    // The unit choices are the lookup's current Values. When PickerFilter is not
                    // empty, ApplyFilter narrows them first. The array is fixed at this point, and
                    // this branch does not subscribe to any refresh event.
                    var vals = er.Values;
                    var mdValues = vals.ToArray();
                    if (!(md.PickerFilter.IsNullOrEmpty()))
                    {
                        mdValues = vals.ApplyFilter(md.PickerFilter).ToArray();
                    }
                    // The first attribute supplies the strings shown in the unit dropdown. The
                    // EditorAttribute makes LookupListBoxEditor the editor used for the value.
                    var viewAttrs = new Attribute[]
                    {
                        new PropertyValueDisplayedAsAttribute(false, mdValues),
                        new EditorAttribute(typeof(LookupListBoxEditor), typeof(UITypeEditor))
                    };
                    parentProp.Property.AddValue("unit", bindingContext, nestedProperty, viewAttrs);
                    parentProp.Property.Look = new PropertyUnitLook();
                    parentProp.Property.Feel = grid.GetRegisteredFeel("editunit");
                    prop = null;

                    break;
                case ViewType.Link:
                    parentProp.Property.Feel = grid.GetRegisteredFeel("button");

                    // Runs every time the grid shows any in-place control. It sets the caption
                    // only when the control belongs to this parent row and is a button.
                    PropertyGrid.InPlaceCtrlVisibleEventHandler ctrlVisible = (sender, args) =>
                    {
                        if (args.PropertyEnum == parentProp && args.InPlaceCtrl is PropInPlaceButton)
                        {
                            (args.InPlaceCtrl as PropInPlaceButton).ButtonText = "Edit Unit";
                        }
                    };

                    // The command property is read again on each click, so a command object
                    // assigned after the row was built is still used. Execute runs only if
                    // CanExecute(null) is true, and the grid is then refreshed so changed values
                    // are shown.
                    PropertyGrid.PropertyButtonClickedEventHandler propertyButtonClicked = (sender, args) =>
                    {
                        if (args.PropertyEnum == parentProp)
                        {
                            var value = bindingContext.GetType().GetRuntimeProperty(nestedProperty).GetValue(bindingContext);
                            if (value is ICommand)
                            {
                                ICommand command = (ICommand)value;
                                if (command.CanExecute(null))
                                {
                                    command.Execute(null);
                                    grid.Refresh();
                                }
                            }
                        }
                    };

                    // Enables the parent row while it is the selected row and disables it as soon
                    // as another row is selected.
                    PropertyGrid.PropertySelectedEventHandler propertySelected = (sender, args) =>
                    {
                        if (args.PropertyEnum == parentProp)
                            grid.EnableProperty(parentProp, true);
                        else
                            grid.EnableProperty(parentProp, false);
                    };

                    grid.InPlaceCtrlVisible += ctrlVisible;
                    grid.PropertyButtonClicked += propertyButtonClicked;

                    // The selection handler is attached only when the parent is disabled at this
                    // moment. The Disposed handler removes it either way, and removing a delegate
                    // that was never added has no effect.
                    if (!parentProp.Property.Enabled)
                    {
                        grid.PropertySelected += propertySelected;
                    }

                    // Detaches the three lambdas, which capture parentProp and bindingContext,
                    // when the grid is disposed.
                    grid.Disposed += (sender, args) =>
                    {
                        grid.InPlaceCtrlVisible -= ctrlVisible;
                        grid.PropertyButtonClicked -= propertyButtonClicked;
                        grid.PropertySelected -= propertySelected;
                    };

                    prop = null; // reusing parent
                    break;
                // Other editors cannot be placed horizontally. The message names the property, the
                // bound type and the editor.
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Could not append property {0} on {1} horizontally with editor {2}.",
                            md.Property, bindingContext.GetType().Name, md.Editor));
            }

            if (md.IsRequired && prop != null)
            {
                prop.Property.BackColor = RequiredBackColor;
            }
        }

        /// <summary>
        /// Creates a new row for md under parentProp according to md.Editor and returns it through
        /// prop. The required colour is applied at the end without a null check, so for IsRequired
        /// metadata each case must produce a row.
        /// </summary>
        private static void AppendChildToGridVertically(PropertyGrid grid, PropertyEnumerator parentProp, PropertyMetaData md, object bindingContext,
                                                        string nestedProperty, out PropertyEnumerator prop)
        {
            // A self-bound PropertyInstanceBase node replaces any context supplied by the caller.
            if (md is PropertyInstanceBase)
                bindingContext = md;
            switch (md.Editor)
            {
                // BuildCommand creates a button row tied to the command's CanExecute state.
                case ViewType.Command:
                    BuildCommand(grid, parentProp, md, bindingContext, nestedProperty, out prop);
                    break;
                case ViewType.Date:
                    // Dates are formatted as MM/dd/yyyy and keep the default feel. TimePicker
                    // below uses hh:mm tt and the datetime feel.
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    prop.Property.Look = new PropertyDateTimeLook("MM/dd/yyyy");

                    break;
                case ViewType.Multiline:
                    // The TextBoxEditor attribute plus the multiline look, with the row drawn at
                    // three times the normal height.
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description,
                        new Attribute[] { new EditorAttribute(typeof(TextBoxEditor), typeof(UITypeEditor)) });
                    prop.Property.Look = new PropertyMultilineEditLook();
                    prop.Property.HeightMultiplier = 3;
                    break;
                case ViewType.Normal:
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    // With ApplyFormatting, only values whose underlying type is exactly double
                    // get MeasurementDoubleConverter. An int or float value is left with its
                    // default converter.
                    if (md.ApplyFormatting && prop.Property.Value.UnderlyingType == typeof(double))
                    {
                        var tcAttribute = new TypeConverterAttribute(typeof(MeasurementDoubleConverter));
                        prop.Property.Value.SetAttribute(tcAttribute);
                    }
                    break;
                case ViewType.Link:
                    BuildHyperLink(md, grid, parentProp, nestedProperty, bindingContext, out prop);
                    break;
                case ViewType.Image:
                    // Image rows hold an empty managed string. The picture is read through
                    // md.ImageProperty with GetProperty, not through nestedProperty, and is shown
                    // at its own size. The property must return a non-null Image, since img.Size
                    // is read directly.
                    prop = grid.AppendManagedProperty(parentProp, md.Order, md.Label, typeof(string), "", md.Description);
                    prop.Property.Feel = grid.GetRegisteredFeel("none");
                    prop.Property.HeightMultiplier = 3;
                    prop.Property.Look = new PropertyMultilineEditLook();
                    prop.Property.Value.ImageSource = PropertyGrid.ImageSources.Managed;
                    var img = (Image)bindingContext.GetType().GetProperty(md.ImageProperty).GetValue(bindingContext, null);
                    prop.Property.Value.Image = img;
                    prop.Property.Value.ImageSize = img.Size;
                    break;
                case ViewType.ReadOnly:
                    // The row is disabled here, and AppendChildToGrid disables it again because
                    // the editor is ReadOnly.
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    grid.EnableProperty(prop, false);
                    break;
                case ViewType.TrackBar:
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    prop.Property.Feel = grid.GetRegisteredFeel("trackbaredit");
                    break;
                case ViewType.UpDown:
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    prop.Property.Feel = grid.GetRegisteredFeel("editupdown");
                    break;
                case ViewType.WordToggle:
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    // Replaces the two displayed values with md's positive and negative words,
                    // positive first, for example ["On", "Off"].
                    prop.Property.Value.ResetDisplayedValues(new[] { md.PositiveBoolean, md.NegativeBoolean });
                    break;
                case ViewType.Custom:
                    // Views supplied by a builder go through the Page editor; Custom is rejected.
                    throw new NotSupportedException();
                case ViewType.TimePicker:
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description);
                    prop.Property.Look = new PropertyDateTimeLook("hh:mm tt");
                    prop.Property.Feel = grid.GetRegisteredFeel("datetime");
                    break;
                case ViewType.LookupComboBox:

                    // The property must return an IEnhancedLookupValue. Its current Values become
                    // the dropdown strings, and the same object is kept to listen for refreshes.
                    var lv = (IEnhancedLookupValue)bindingContext.GetType().GetRuntimeProperty(nestedProperty).GetValue(bindingContext, null);
                    var propValueDisplayAttribute = new PropertyValueDisplayedAsAttribute(false, lv.Values.ToArray());
                    var viewAttr = new EditorAttribute(typeof(LookupListBoxEditor), typeof(UITypeEditor));
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description,
                        propValueDisplayAttribute, viewAttr);

                    // When the owner raises change notifications, two handlers keep the dropdown
                    // current. One rebuilds the attributes on LookupRefreshed; the other resets
                    // the displayed values when md.Property changes.
                    if (bindingContext is INotifyPropertyChanged changer)
                    {
                        var enumerator = prop;
                        // The attributes are swapped by deleting the old ones and setting new
                        // ones. The captured variables are reassigned, so the next refresh deletes
                        // the current instances rather than the first ones. The feel is saved
                        // before the swap and restored after it.
                        EventHandler refreshed = (sender, args) =>
                        {
                            var state = enumerator.Property.Feel;
                            enumerator.Property.Value.DeleteAttribute(propValueDisplayAttribute);
                            enumerator.Property.Value.DeleteAttribute(viewAttr);
                            propValueDisplayAttribute = new PropertyValueDisplayedAsAttribute(false, lv.Values.ToArray());
                            viewAttr = new EditorAttribute(typeof(LookupListBoxEditor), typeof(UITypeEditor));
                            enumerator.Property.Value.SetAttribute(propValueDisplayAttribute);
                            enumerator.Property.Value.SetAttribute(viewAttr);
                            enumerator.Property.Feel = state;
                        };
                        PropertyChangedEventHandler propChanged = (sender, args) =>
                        {
                            var state = enumerator.Property.Feel;
                            // The reset uses the NextCommitChanges trigger mode, and the feel is
                            // restored afterwards as in the refresh handler.
                            if (args.PropertyName == md.Property)
                            {
                                enumerator.Property.Value.ResetDisplayedValues(PropertyGrid.ResetDisplayedValuesTriggerMode.NextCommitChanges);
                            }
                            enumerator.Property.Feel = state;
                        };
                        // Both subscriptions capture the row and lookup. The Disposed handler
                        // removes them so the bound objects stop calling into a disposed grid.
                        changer.PropertyChanged += propChanged;
                        lv.LookupRefreshed += refreshed;
                        grid.Disposed += (sender, args) =>
                        {
                            changer.PropertyChanged -= propChanged;
                            lv.LookupRefreshed -= refreshed;
                        };
                    }

                    // The Add/Edit link appears only when the metadata allows picker editing, the
                    // process-wide setting is on, and md is not a self-bound instance.
                    if (md.PickerEditable &&
                        SmartPropertyGridExtensions.ApplicationSettings.DisplayLookupEditHyperlinks &&
                        !(md is PropertyInstanceBase))
                    {
                        PropertyEnumerator editProp = grid.AppendHyperLinkProperty(prop, 1000, "Add/Edit " + md.Label,
                                                                                    "Edit existing or create new " + md.Label);

                        // Each link adds its own handler to the grid-wide event and reacts only
                        // when the clicked row's Property is its own. Exceptions from
                        // HyperLinkClicked subscribers are shown through DisplayException and do
                        // not reach the grid.
                        grid.HyperLinkPropertyClicked += (sender, args) =>
                        {
                            try
                            {
                                if (editProp.Property == args.PropertyEnum.Property)
                                {
                                    OnHyperLinkClicked(new SPGExtensionsHyperlinkEventArgs(grid, args,
                                                           SmartPropertyGridExtensions.PropertyTypeIDs.AddEditLookup, md,
                                                           bindingContext));
                                }
                            }
                            catch (Exception e)
                            {
                                DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                            }
                        };
                    }
                    break;
                case ViewType.LookupEditablePicker:
                    BuildLookupEditablePicker(grid, parentProp, md, bindingContext, nestedProperty, out prop);
                    break;
                case ViewType.Subcategory:
                    BuildSubCategory(md, grid, parentProp, nestedProperty, bindingContext, out prop);
                    break;
                case ViewType.LookupListPicker:
                    BuildListLookupPicker(grid, parentProp, md, bindingContext, nestedProperty, out prop);
                    break;
                case ViewType.ModelList:
                    BuildEditableModelList(md, grid, parentProp, nestedProperty, bindingContext, out prop);
                    break;
                case ViewType.DynamicLabelList:
                    BuildDynamicLabelList(grid, parentProp, md, bindingContext, nestedProperty, out prop);
                    break;
                case ViewType.EnumLookup:
                    // The choices are the enum member names of the property type found through
                    // md.Property. For example, an enum with Low and High gives ["Low", "High"],
                    // shown instead of a free value.
                    var values = bindingContext.GetType().GetProperty(md.Property).PropertyType.GetEnumNames();
                    prop = grid.AppendProperty(parentProp, md.Order, md.Label, bindingContext, nestedProperty, md.Description,
                        new PropertyValueDisplayedAsAttribute(false, values));
                    break;
                case ViewType.Page:
                    // The metadata's CustomViewBuilder creates the row and returns it through
                    // prop.
                    BuildCustomView(md, grid, parentProp, nestedProperty, bindingContext, out prop);
                    break;
                default:
                    // Horizontal-only or unknown editors throw, naming the editor.
                    throw new ArgumentOutOfRangeException(md.Editor.ToString());
            }

            // Colours the new row whatever case created it.
            if (md.IsRequired)
            {
                prop.Property.BackColor = RequiredBackColor;
            }
        }


    /// <summary>
    /// Casts CustomViewBuilder to the builder interface for this grid type. A builder of another
    /// kind throws InvalidCastException, and a null builder makes the call throw
    /// NullReferenceException.
    /// </summary>
    private static void BuildCustomView(PropertyMetaData md, PropertyGrid grid, PropertyEnumerator parentProp,
                                                        string nestedProperty, object bindingContext, out PropertyEnumerator prop)
        {
            ((IViewBuilder<PropertyGrid, PropertyEnumerator>)md.CustomViewBuilder).CreateView(md, grid, parentProp, nestedProperty, bindingContext, out prop);
        }
    /// <summary>
    /// Appends a hyperlink row whose Tag is the bound object. When the bound property is a command,
    /// clicking the link runs it with that Tag as the parameter.
    /// </summary>
    private static void BuildHyperLink(PropertyMetaData md, PropertyGrid grid, PropertyEnumerator parentProp, string nestedProperty,
                                               object bindingContext, out PropertyEnumerator prop)
        {
            prop = grid.AppendHyperLinkProperty(parentProp, md.Order, md.Label, md.Description);
            prop.Property.Tag = bindingContext;
            // The PropertyInfo is found once here. The click handler reads the property's current
            // value through it on each click.
            var runtimeProp = bindingContext.GetType().GetRuntimeProperty(nestedProperty);
            // Clicks are wired for self-bound instances, or when the property's type implements
            // ICommand according to its interface list. Otherwise the row is only a link with no
            // handler from this method.
            if (md is PropertyInstanceBase ||
                (bindingContext != null && runtimeProp.PropertyType.GetInterfaces().Any(intF => intF == typeof(ICommand))))
            {
                // Lambdas cannot capture out parameters, so the row is copied to a local first.
                var propEvalCapt = prop;
                grid.HyperLinkPropertyClicked += (sender, args) =>
                {
                    try
                    {

                        if (args.PropertyEnum == propEvalCapt)
                        {
                            var bindContext = bindingContext;

                            var value = runtimeProp.GetValue(bindContext);
                            if (value is ICommand)
                            {
                                ICommand command = (ICommand)value;
                                // CanExecute and Execute both receive the row's Tag, which was set
                                // to the bound object above.
                                if (command.CanExecute(propEvalCapt.Property.Tag))
                                {
                                    command.Execute(propEvalCapt.Property.Tag);
                                    grid.Refresh();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                    }
                };
            }
        }

        /// <summary>
        /// Builds a subcategory for a list property and shows each element as a child subcategory
        /// built from the element type's Model node. The list must implement
        /// INotifyCollectionChanged. Only Add and Remove notifications are handled.
        /// </summary>
        private static void BuildEditableModelList(PropertyMetaData md, PropertyGrid grid, PropertyEnumerator parentProp,
                                                           string nestedProperty, object bindingContext,
                                                           out PropertyEnumerator prop)
        {
            var listPropInfo = bindingContext.GetType().GetRuntimeProperty(md.Property);

            // The element type is the first generic argument of the property's type; for example,
            // ObservableCollection<Item> gives Item. Its built model must contain a node whose
            // Editor is Model, or First throws.
            var model = listPropInfo.PropertyType.GetGenericArguments()[0].BuildModelForView();
            var rootNode = model.FullList.First(p => p.Editor == ViewType.Model);
            var list = (IEnumerable)listPropInfo.GetValue(bindingContext);

            PropertyEnumerator modelParentCategory = null;

            // The local functions share modelParentCategory. BuildSmartPropertyGrid assigns it and
            // AddItem reads it, so AddItem can only run after the first build.
            void BuildSmartPropertyGrid()
            {
                // The list category takes its label from nestedProperty when that property is a
                // string, otherwise from md.Label.
                BuildSubCategory(md, grid, parentProp, nestedProperty, bindingContext, out modelParentCategory);
                // The optional add-command row is bound to the owning object and appended before
                // any item.
                if (md.ComplexTraitAddCommand != null)
                {
                    grid.AppendChildToGrid(modelParentCategory, md.ComplexTraitAddCommand, bindingContext);
                }
                foreach (var item in list)
                {
                    AddItem(item);
                }
            }

            void AddItem(object item)
            {
                // Each item gets a subcategory labelled with its DisplayValue string when the item
                // has one. BuildSubCategory sets the row's Tag to the item, and the Remove case
                // relies on that Tag to find the row.
                BuildSubCategory(md, grid, modelParentCategory, "DisplayValue", item, out var listProp);
                // MUST be a sub category
                foreach (var child in rootNode.ChildNodes)
                {
                    // The Model node's children are appended unconditionally, each bound to the
                    // item. Hidden vertical ones are still dropped inside AppendChildToGrid.
                    grid.AppendChildToGrid(listProp, child, item);
                }
                // The delete command is bound to the owning object. Its row Tag is then
                // overwritten with the item, so the row records which element it targets.
                if (md.ComplexTraitDeleteCommand != null)
                {
                    var delCmd = grid.AppendChildToGrid(listProp, md.ComplexTraitDeleteCommand, bindingContext);
                    delCmd.Property.Tag = item;
                }



            }

            // Add appends the new items at the end of the category. Remove scans the category's
            // direct children for the row whose Tag is the removed item and deletes the first
            // match; object == means reference equality here. Replace, Move and Reset
            // notifications throw.
            void UpdateModel(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var newItem in e.NewItems)
                        {
                            AddItem(newItem);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var oldItem in e.OldItems)
                        {
                            var enumer = modelParentCategory.Children;
                            // RightBound marks the end of the child enumeration, so the scan stops
                            // there when no row matches.
                            while (enumer != enumer.RightBound)
                            {
                                if (enumer.Property.Tag == oldItem)
                                {
                                    grid.DeleteProperty(enumer);
                                    break;
                                }

                                enumer = enumer.MoveNext();
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // The grid is built before subscribing, so modelParentCategory is assigned before any
            // notification can reach AddItem.
            BuildSmartPropertyGrid();

            ((INotifyCollectionChanged)list).CollectionChanged += UpdateModel;
            // Removes the collection handler when the grid goes away, so the list stops calling
            // into a disposed grid.
            grid.Disposed += (sender, args) =>
            {
                ((INotifyCollectionChanged)list).CollectionChanged -= UpdateModel;
            };

            // The caller receives the list's category row, so any children of md are appended
            // under it.
            prop = modelParentCategory;
        }

        /// <summary>
        /// Appends a subcategory labelled with the string value of nestedProperty on
        /// bindingContext; for example, a DisplayValue of "Pump 2" gives that label. If the
        /// property is missing or is not a string, md.Label is used. The row's Tag holds
        /// bindingContext.
        /// </summary>
        private static void BuildSubCategory(PropertyMetaData md, PropertyGrid grid, PropertyEnumerator parentProp, string nestedProperty,
                                                     object bindingContext, out PropertyEnumerator prop)
        {
            var propItem = bindingContext.GetType().GetRuntimeProperty(nestedProperty);
            var label = md.Label;
            if (propItem != null && propItem.PropertyType == typeof(string))
            {
                label = (string)propItem.GetValue(bindingContext);
            }
            prop = grid.AppendSubCategory(parentProp, md.Order, label);
            prop.Property.Tag = bindingContext;
        }


        /// <summary>
        /// Appends the visible top-level nodes in Order under an existing parent row, without
        /// clearing or creating a root. When the list contains a Model node, only that node's
        /// children are used and the other top-level nodes are ignored.
        /// </summary>
        public static void AppendModelFromList(this PropertyGrid grid, PropertyListBase model, PropertyEnumerator parent,
                                                       object bindingContext)
        {
            if (!model.Any(pmd => pmd.Editor == ViewType.Model))
            {
                foreach (PropertyMetaData md in model.OrderBy(pmd => pmd.Order))
                {
                    if (md.Visible)
                        grid.AppendChildToGrid(parent, md, bindingContext);
                }
            }
            else
            {
                foreach (PropertyMetaData md in model.First(pmd => pmd.Editor == ViewType.Model).ChildNodes.OrderBy(pmd => pmd.Order))
                {
                    if (md.Visible)
                        grid.AppendChildToGrid(parent, md, bindingContext);
                }
            }
        }

        /// <summary>
        /// Creates a root category labelled with the first Model instance's label, or with an empty
        /// label when there is none. It then appends every non-Model instance, each bound to
        /// itself. Visible is not checked here, but hidden vertical instances are still dropped
        /// inside AppendChildToGrid.
        /// </summary>
        public static void AppendPropertyInstances(this PropertyGrid grid, IEnumerable<PropertyInstanceBase> properties)
        {
            PropertyEnumerator root;
            if (properties.Any(pi => pi.Editor == ViewType.Model))
            {
                var model = properties.First(pi => pi.Editor == ViewType.Model);
                root = grid.AppendRootCategory(0, model.Label);
            }
            else
            {
                root = grid.AppendRootCategory(0, "");
            }
            AppendPropertyInstances(grid, root, properties.Where(pi => pi.Editor != ViewType.Model));
        }

        /// <summary>
        /// Each instance is its own binding context, so it supplies both the metadata and the
        /// value.
        /// </summary>
        public static void AppendPropertyInstances(this PropertyGrid grid, PropertyEnumerator parentEnumerator,
                                                           IEnumerable<PropertyInstanceBase> propertyInstances)
        {
            foreach (var pMeta in propertyInstances)
            {
                grid.AppendChildToGrid(parentEnumerator, pMeta, pMeta);
            }
        }

        /// <summary>
        /// Shows an Office-style visual tip over the in-place editor when a value fails validation.
        /// One provider and one tip are created per call and reused for every failure on that grid.
        /// </summary>
        private static void BindVisualHints(PropertyGrid grid)
        {
            grid.ToolTipMode = PropertyGrid.ToolTipModes.ToolTipAuto;
            VisualTipOfficeRenderer off = new VisualTipOfficeRenderer
            {
                Preset = VisualTipOfficePreset.XPSilver,
                BackgroundEffect = VisualTipOfficeBackgroundEffect.None
            };
            var errorVtp = new VisualTipProvider
            {
                Renderer = off,
                DisplayMode = VisualTipDisplayMode.ShowCustom
            };
            var errorVisualTip = new VisualTip
            {
                TitleImage = Properties.Resources.cancel
            };
            grid.ValueValidation += (sender, args) =>
            {
                // A bitwise flag test, so any result that includes InvalidInputError qualifies,
                // even when other flags are set with it.
                if ((PropertyValue.ValueValidationResult.InvalidInputError & args.ValueValidationResult) > 0)
                {
                    if (grid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.ShowVisualHint)
                    {
                        // While a tip is on screen, further failures do not replace or stack it.
                        if (!errorVtp.IsTipDisplayed)
                        {
                            // A tip is shown only when the in-place control exposes a TextBox; a
                            // null TextBox skips it.
                            var ctrl = (grid.InPlaceControl as IInPlaceControl).TextBox;
                            if (ctrl != null)
                            {
                                var validator = args.PropertyEnum.Property.Value.Validator;
                                // The message built from the validator is preferred, and the
                                // grid's own message is the fallback when that is empty.
                                var checkMsg = BuildVisualHintMessage((PropertyGrid)sender, args);
                                if (checkMsg.IsNullOrEmpty())
                                {
                                    errorVisualTip.Text = args.Message;
                                }
                                else
                                {
                                    errorVisualTip.Text = checkMsg;
                                }
                                // A new regular-style Font is built from the tip's current font
                                // each time a tip is shown.
                                errorVisualTip.Font = new Font(errorVisualTip.Font, FontStyle.Regular);
                                errorVisualTip.Title = args.PropertyEnum.Property.DisplayName;

                                errorVtp.SetVisualTip(args.PropertyEnum, errorVisualTip);
                                // The tip is positioned from the in-place control's screen
                                // rectangle, centred horizontally and aligned to its top.
                                var rect = ctrl.RectangleToScreen(grid.InPlaceControl.ClientRectangle);
                                errorVtp.ShowTip(errorVisualTip, rect, ctrl, VisualTipDisplayOptions.RelativeCenter | VisualTipDisplayOptions.RelativeVerticalAlignTop | VisualTipDisplayOptions.RelativeHorizontalAlignCenter);
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Creates a full-width button row for an ICommand property. The command is stored in the
        /// row's Tag, and the row's enabled state follows CanExecute(null).
        /// </summary>
        private static void BuildCommand(PropertyGrid grid, PropertyEnumerator parentProp, PropertyMetaData md, object bindingContext,
                                                 string nestedProperty, out PropertyEnumerator prop)
        {
            // The property must hold an ICommand. The as cast yields null for any other value, and
            // the lines below then dereference it.
            var command = bindingContext.GetType().GetProperty(nestedProperty).GetValue(bindingContext, null) as ICommand;

            prop = grid.AppendHyperLinkProperty(parentProp, md.Order, md.Label, md.Description);
            prop.Property.Look = new PropertyFullWidthButtonLook(md.Label);
            prop.Property.Feel = grid.GetRegisteredFeel("button");
            prop.Property.Tag = command;

            // Sets the enabled state once now; later changes arrive through CanExecuteChanged.
            grid.EnableProperty(prop, command.CanExecute(null));

            // Lambdas cannot capture out parameters, so the row is copied to a local first.
            var tmp = prop;
            // command can change affecting state.
            command.CanExecuteChanged += (o, e) => grid.EnableProperty(tmp, command.CanExecute(null));
        }

        /// <summary>
        /// Shows a list of IDynamicLabel items under a subcategory named md.Name, one row per item
        /// labelled with its DisplayLabel, with the item's other model nodes beneath it. Row labels
        /// follow DisplayLabel changes, but the set of items is read only once.
        /// </summary>
        private static void BuildDynamicLabelList(PropertyGrid grid, PropertyEnumerator parentProp, PropertyMetaData md,
                                                          object bindingContext, string nestedProperty,
                                                          out PropertyEnumerator prop)
        {
            var propValue = (IEnumerable<IDynamicLabel>)bindingContext.GetType().GetProperty(nestedProperty).GetValue(bindingContext, null);
            // The model is built from the runtime type of the first item and reused for every
            // item. An empty list makes First throw InvalidOperationException.
            var model = propValue.First().GetType().BuildModelForView();
            var labelProp = model.First(pmd => pmd.Property == nameof(IDynamicLabel.DisplayLabel));
            // If the DisplayLabel node has a horizontally placed child, that child's metadata
            // becomes each item's row instead of a plain subcategory.
            var extraProp = labelProp.ChildNodes.FirstOrDefault(pmd => pmd.XAppendRule == PropertyGridAppendRule.Horizontally);

            var listParent = grid.AppendSubCategory(parentProp, 0, md.Name);
            if (extraProp != null)
            {
                // The shared metadata is switched to vertical so AppendChildToGrid creates a real
                // row. It is switched back to horizontal after the loop.
                extraProp.XAppendRule = PropertyGridAppendRule.Vertically;
            }

            foreach (IDynamicLabel item in propValue)
            {
                PropertyEnumerator listProp;
                if (extraProp == null)
                {
                    listProp = grid.AppendSubCategory(listParent, 0, item.DisplayLabel);
                }
                else
                {
                    // The same metadata object is relabelled before each append. For example,
                    // items "Tank A" and "Tank B" each get their own row label.
                    extraProp.Label = item.DisplayLabel;
                    listProp = grid.AppendChildToGrid(listParent, extraProp, item);
                }

                // Captures this iteration's listProp and item, so each row updates only when its
                // own item's DisplayLabel changes.
                PropertyChangedEventHandler propChanged = (sender, args) =>
                {
                    if (args.PropertyName == nameof(IDynamicLabel.DisplayLabel))
                    {
                        listProp.Property.DisplayName = item.DisplayLabel;
                    }
                };
                if (item is INotifyPropertyChanged propChanger)
                {
                    propChanger.PropertyChanged += propChanged;
                    grid.Disposed += (sender, args) =>
                    {
                        propChanger.PropertyChanged -= propChanged;
                    };
                }

                // Uses the Model node's children except nested Model nodes and the label node
                // itself. Visibility is checked per child below.
                var nonLabelChildren = model.First(p => p.Editor == ViewType.Model).ChildNodes.Where(
                    pmd => pmd.Editor != ViewType.Model && pmd != labelProp);
                foreach (var child in nonLabelChildren)
                {
                    if (child.Visible)
                    {
                        grid.AppendChildToGrid(listProp, child, item);
                    }
                }

            }
            if (extraProp != null)
            {
                extraProp.XAppendRule = PropertyGridAppendRule.Horizontally;
            }
            prop = listParent;

            // Same Add/Edit link rule as the lookup builders, placed under the list category.
            if (md.PickerEditable &&
                SmartPropertyGridExtensions.ApplicationSettings.DisplayLookupEditHyperlinks &&
                !(md is PropertyInstanceBase))
            {
                PropertyEnumerator editProp = grid.AppendHyperLinkProperty(prop, 1000, "Add/Edit " + md.Label,
                                                                            "Edit existing or create new " + md.Label);

                grid.HyperLinkPropertyClicked += (sender, args) =>
                {
                    try
                    {
                        if (editProp.Property == args.PropertyEnum.Property)
                        {
                            OnHyperLinkClicked(new SPGExtensionsHyperlinkEventArgs(grid, args,
                                                   SmartPropertyGridExtensions.PropertyTypeIDs.AddEditLookup, md,
                                                   bindingContext));
                        }
                    }
                    catch (Exception e)
                    {
                        DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                    }
                };
            }
        }

        /// <summary>
        /// Returns the error message from the row's validator when it has one, otherwise the grid's
        /// message. Only a validator whose type is exactly PropertyValidationAttributeValidator
        /// supplies a message; others leave args.Message in place.
        /// </summary>
        public static string BuildVisualHintMessage(PropertyGrid sender, ValueValidationEventArgs args)
        {
            var message = args.Message;
            var validatorMessage = "";
            var validator = args.InvalidPropEnum.Property.Value.Validator;
            // Check is called before ErrorMessage is read, and its return value is not used.
            validator.Check(args.PropertyEnum, args.ValueToValidate, false);
            var validatorType = validator.GetType();
            // Writes the validator's type name to the trace listeners on every call.
            WriteLine(validatorType.Name);
            // The type is compared exactly, so a subclass of PropertyValidationAttributeValidator
            // keeps args.Message.
            if (validatorType == typeof(PropertyValidationAttributeValidator))
            {
                var attributeValidator = (PropertyValidationAttributeValidator)validator;
                validatorMessage = attributeValidator.ErrorMessage;
                // When Check left no message and the result is exactly ValidatorFailed, the
                // message is built explicitly from the value and the result.
                if (validatorMessage.IsNullOrEmpty() &&
                    args.ValueValidationResult == PropertyValue.ValueValidationResult.ValidatorFailed)
                {
                    attributeValidator.BuildErrorMessage(args.PropertyEnum, args.ValueToValidate, false, args.ValueValidationResult);
                    validatorMessage = attributeValidator.ErrorMessage;
                }
            }
            if (!validatorMessage.IsNullOrEmpty())
            {
                message = validatorMessage;
            }
            return message;
        }

        /// <summary>
        /// Unlike BuildFromModel, this walks AllPropertyMetaDatas, so nested nodes are appended
        /// directly under the root. Model nodes and hidden nodes are skipped. The two branches
        /// differ only in the root's order and label.
        /// </summary>
        public static void BuildFlattenedGridFromModel(this PropertyGrid grid, DynamicPropertyListBase model, object bindingContext,
                                                       bool clearGrid = true)
        {
            if (clearGrid)
            {
                grid.Clear();
            }
            PropertyEnumerator root;
            if (!model.Any(pmd => pmd.Editor == ViewType.Model))
            {
                // Without a Model node the root is labelled "Root " (with a trailing space) at
                // order 0.
                root = grid.AppendRootCategory(0, "Root ");
                foreach (var md in model.AllPropertyMetaDatas.OrderBy(pmd => pmd.Order))
                {
                    if (md.Visible && md.Editor != ViewType.Model)
                        grid.AppendChildToGrid(root, md, bindingContext);
                }
            }
            else
            {
                var modelNode = model.First(pmd => pmd.Editor == ViewType.Model);
                // The root takes the Model node's order and label.
                root = grid.AppendRootCategory(modelNode.Order, modelNode.Label);
                foreach (var md in model.AllPropertyMetaDatas.OrderBy(pmd => pmd.Order))
                {
                    if (md.Visible && md.Editor != ViewType.Model)
                        grid.AppendChildToGrid(root, md, bindingContext);
                }
            }
        }

        /// <summary>
        /// Optionally clears the grid, then creates one root category and appends the visible
        /// top-level nodes in Order. When a Model node exists, its children are used and the root
        /// takes its order and label.
        /// </summary>
        public static void BuildFromModel(this PropertyGrid grid, PropertyListBase model, object bindingContext, bool clearGrid = true)
        {
            if (clearGrid)
            {
                grid.Clear();
            }
            PropertyEnumerator root;
            if (!model.Any(pmd => pmd.Editor == ViewType.Model))
            {
                root = grid.AppendRootCategory(0, "Root ");
                foreach (PropertyMetaData md in model.OrderBy(pmd => pmd.Order))
                {
                    if (md.Visible)
                        grid.AppendChildToGrid(root, md, bindingContext);
                }
            }
            else
            {
                var modelNode = model.First(pmd => pmd.Editor == ViewType.Model);
                root = grid.AppendRootCategory(modelNode.Order, modelNode.Label);
                foreach (var md in modelNode.ChildNodes.OrderBy(pmd => pmd.Order))
                {
                    if (md.Visible)
                        grid.AppendChildToGrid(root, md, bindingContext);
                }
            }
        }

        /// <summary>
        /// Shows a list of IIncludeableList items as inclusion toggles bound to each item's
        /// IsIncluded, under a subcategory named md.Name. The whole list is rebuilt when the owner
        /// reports that the list property changed.
        /// </summary>
        private static void BuildListLookupPicker(PropertyGrid grid, PropertyEnumerator parentProp, PropertyMetaData md,
                                                          object bindingContext, string nestedProperty,
                                                          out PropertyEnumerator prop)
        {
            var listParent = grid.AppendSubCategory(parentProp, 0, md.Name);
            var listPropInfo = bindingContext.GetType().GetProperty(nestedProperty);

            // buildList takes a feel name so a rebuild can reapply the feel the first row had. The
            // first build passes null and leaves the default feels.
            Action<PropertyEnumerator, string> buildList = (listProp, feelType) =>
            {
                var items = (IEnumerable<IIncludeableList>)listPropInfo.GetValue(bindingContext);
                // The model comes from the first item's runtime type, so the list must be
                // non-empty. The DisplayLabel and IsIncluded nodes are removed because they
                // already appear as each row's label and value.
                var model = items.First().GetType().BuildModelForView();
                var hiddenProp = model.FirstOrDefault(pmd => pmd.Property == nameof(IDynamicLabel.DisplayLabel));
                if (hiddenProp != null)
                {
                    model.Remove(hiddenProp);
                }
                hiddenProp = model.FirstOrDefault(pmd => pmd.Property == "IsIncluded");
                if (hiddenProp != null)
                {
                    model.Remove(hiddenProp);
                }

                foreach (var item in items)
                {
                    var label = item.DisplayLabel;
                    // Each row's value is the item's IsIncluded, and its label and comment are
                    // both its DisplayLabel.
                    var itemProp = grid.AppendProperty(listProp, 0, label, item, "IsIncluded", label);
                    // BooleanDisplayStrings on IsIncluded supplies the true and false texts and,
                    // optionally, a checkbox look and feel. Without the attribute the row shows
                    // Yes/No and takes the feel passed in.
                    var displayStrings = item.GetType().GetProperty("IsIncluded").GetCustomAttribute<BooleanDisplayStrings>();
                    if (displayStrings == null)
                    {
                        itemProp.Property.Value.ResetDisplayedValues(new[] { "Yes", "No" });
                        if (!feelType.IsNullOrEmpty())
                        {
                            itemProp.Property.Feel = grid.GetRegisteredFeel(feelType);
                        }
                    }
                    else
                    {
                        itemProp.Property.Value.ResetDisplayedValues(new[] { displayStrings.True, displayStrings.False });
                        if (displayStrings.IsCheckBox)
                        {
                            itemProp.Property.Feel = grid.GetRegisteredFeel("checkbox");
                            itemProp.Property.Look = new PropertyCheckboxLook();
                        }
                    }

                    // The item's other non-Model nodes become child rows of its toggle row, bound
                    // to the item. The passed feel is applied to each child that produced a row.
                    if (model.Any(pmd => pmd.Editor != ViewType.Model))
                    {
                        foreach (var child in model.Where(pmd => pmd.Editor != ViewType.Model))
                        {
                            var childProp = grid.AppendChildToGrid(itemProp, child, item);
                            if (!feelType.IsNullOrEmpty() && childProp != null)
                            {
                                childProp.Property.Feel = grid.GetRegisteredFeel(feelType);
                            }
                        }
                    }
                }

                // Same Add/Edit link rule as the other lookup builders, appended under the list
                // category as part of each build.
                if (md.PickerEditable &&
                    SmartPropertyGridExtensions.ApplicationSettings.DisplayLookupEditHyperlinks &&
                    !(md is PropertyInstanceBase))
                {
                    PropertyEnumerator editProp = grid.AppendHyperLinkProperty(listProp, 1000, "Add/Edit " + md.Label,
                                                                                "Edit existing or create new " + md.Label);

                    grid.HyperLinkPropertyClicked += (sender, args) =>
                    {
                        try
                        {
                            if (editProp.Property == args.PropertyEnum.Property)
                            {
                                OnHyperLinkClicked(new SPGExtensionsHyperlinkEventArgs(grid, args,
                                                       SmartPropertyGridExtensions.PropertyTypeIDs.AddEditLookup, md,
                                                       bindingContext));
                            }
                        }
                        catch (Exception e)
                        {
                            DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                        }
                    };
                }
            };

            // The first build runs with no feel name.
            buildList(listParent, null);

            if (bindingContext is INotifyPropertyChanged propChanger)
            {
                PropertyChangedEventHandler propChanged = (sender, args) =>
                {
                    // On a notification for the list property, the current child rows are removed
                    // and the list is rebuilt with the remembered feel.
                    if (args.PropertyName == nestedProperty)
                    {
                        var child = listParent.Children.MoveFirst();
                        // The first child's feel name is read before any row is deleted and passed
                        // to the rebuild.
                        var feelName = child.Property.Feel.Name;
                        while (child.Property != listParent.Children.RightBound.Property)
                        {
                            // Only direct children of the list category are deleted. The loop ends
                            // when it reaches the RightBound end marker.
                            if (child.Parent == listParent)
                            {
                                grid.DeleteProperty(child);
                            }
                            else
                            {
                                child.MoveNext();
                            }
                        }
                        buildList(listParent, feelName);
                    }
                };
                propChanger.PropertyChanged += propChanged;
                grid.Disposed += (sender, args) =>
                {
                    propChanger.PropertyChanged -= propChanged;
                };
            }

            prop = listParent;
        }

        /// <summary>
        /// Shows an EnhancedLookupValue as an editable list. The row holds the current description
        /// as a managed string and offers the lookup descriptions as choices. On commit, the typed
        /// text is matched to an existing lookup or turned into a new default lookup, which is
        /// written back to the property.
        /// </summary>
        private static void BuildLookupEditablePicker(PropertyGrid grid, PropertyEnumerator parentProp, PropertyMetaData md,
                                                              object bindingContext, string nestedProperty,
                                                              out PropertyEnumerator prop)
        {
            var currVal = (EnhancedLookupValue)bindingContext.GetType().GetProperty(nestedProperty).GetValue(bindingContext, null);
            var enhLookup = currVal.Values;
            IEnumerable<LookupValue> lookup = (IEnumerable<LookupValue>)enhLookup;

            // A null Values collection throws, naming the interface the lookup must implement.
            if (enhLookup == null)
            {
                throw new Exception(string.Format("For a lookup/value to use the {0} it must implement the {1}.", ViewType.LookupEditablePicker, nameof(IEnhancedLookup<EnhancedLookupValue>)));
            }
            var propValueDisplayAttribute =
                new PropertyValueDisplayedAsAttribute(false, lookup.Select(lk => lk.Description).ToArray());
            var currTxt = currVal.Description;


            // The row is a managed string, not bound to the property, so edits reach the object
            // only through CommitChanges below.
            prop = grid.AppendManagedProperty(parentProp, md.Order, md.Label, typeof(string), currTxt, md.Description,
                propValueDisplayAttribute);
            prop.Property.Tag = bindingContext;
            prop.Property.Feel = grid.GetRegisteredFeel("editlist");
            // The text must be 1 to DescriptionMaxLength characters long. With a maximum of 50,
            // for example, an empty entry or a 51-character entry fails.
            var validationList = new List<ValidationAttribute> { new StringLengthAttribute(currVal.DescriptionMaxLength) { MinimumLength = 1 } };
            prop.Property.Value.Validator = new PropertyValidationAttributeValidator(validationList);

            var enumer = prop;

            // Runs for every commit on the grid and acts only on this row, compared by its
            // Property object. Exceptions are reported through DisplayException instead of being
            // rethrown.
            void CommitChanges(object sender, CommitChangesEventArgs args)
            {
                try
                {
                    if (args.PropertyEnum.Property == enumer.Property)
                    {
                        var str = enumer.Property.Value.GetValue().ToString();
                        // Matching uses exact, case-sensitive equality on Description.
                        var matchingLookup = (EnhancedLookupValue)lookup.FirstOrDefault(lo => lo.Description == enumer.Property.Value.GetValue().ToString());
                        if (matchingLookup == null)
                        {
                            // Without a match, a new value comes from enhLookup.Default(), with
                            // the typed text as its Description. Text of up to 10 characters
                            // becomes the whole Abbreviation; longer text is cut to its first 9,
                            // so "Centrifugal pump" gives "Centrifug".
                            matchingLookup = enhLookup.Default();
                            matchingLookup.Description = str;
                            matchingLookup.Abbreviation = str.Substring(0, str.Length > 10 ? 9 : str.Length);
                        }

                        // The matched or new lookup is assigned through the property's setter, so
                        // it becomes the bound value.
                        bindingContext.GetType().GetProperty(nestedProperty).SetValue(bindingContext, matchingLookup);
                    }

                }
                catch (Exception e)
                {
                    DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                }
            }

            grid.EndCommitChanges += CommitChanges;
            EventHandler refreshed = null;
            PropertyChangedEventHandler propertyChangedUpdateLookupValuesEventHandler = null;
            var changer = bindingContext as INotifyPropertyChanged;
            if (changer != null)
            {
                var enumerator = prop;
                // Rebuilds the displayed descriptions from currVal.Values, the value captured when
                // the row was built, and swaps the attribute instance as the combo-box case does.
                refreshed = (sender, args) =>
                {
                    enumerator.Property.Value.DeleteAttribute(propValueDisplayAttribute);
                    var lk = (IEnumerable<LookupValue>)currVal.Values;
                    propValueDisplayAttribute =
                        new PropertyValueDisplayedAsAttribute(false, lk.Select(l => l.Description).ToArray());

                    enumerator.Property.Value.SetAttribute(propValueDisplayAttribute);
                };

                // When md.Property changes, the row text is updated to the new value's Description
                // if it differs, and the displayed values are reset at the next commit.
                propertyChangedUpdateLookupValuesEventHandler = (sender, args) =>
                {
                    if (args.PropertyName == md.Property)
                    {
                        var cv = (EnhancedLookupValue)bindingContext.GetType().GetProperty(nestedProperty).GetValue(bindingContext, null);
                        if (enumerator.Property.Value.GetValue() as string != cv.Description)
                        {
                            enumerator.Property.Value.SetValue(cv.Description);
                        }
                        enumerator.Property.Value.ResetDisplayedValues(PropertyGrid.ResetDisplayedValuesTriggerMode.NextCommitChanges);
                    }
                };
                currVal.LookupRefreshed += refreshed;
                changer.PropertyChanged += propertyChangedUpdateLookupValuesEventHandler;
                grid.Disposed += (sender, args) =>
                {
                    currVal.LookupRefreshed -= refreshed;
                    changer.PropertyChanged -= propertyChangedUpdateLookupValuesEventHandler;
                };
            }

            // A second Disposed handler removes the commit handler and then unsubscribes itself.
            // It is declared null first so the lambda can refer to its own delegate.
            EventHandler disposed = null;
            disposed = (sender, args) =>
            {
                grid.EndCommitChanges -= CommitChanges;
                if (changer != null)
                {
                    changer.PropertyChanged -= propertyChangedUpdateLookupValuesEventHandler;
                }
                grid.Disposed -= disposed;
            };
            grid.Disposed += disposed;


            // Same Add/Edit link rule as the other lookup builders, appended under this picker
            // row.
            if (md.PickerEditable &&
                SmartPropertyGridExtensions.ApplicationSettings.DisplayLookupEditHyperlinks &&
                !(md is PropertyInstanceBase))
            {
                PropertyEnumerator editProp = grid.AppendHyperLinkProperty(prop, 1000, "Add/Edit " + md.Label,
                                                                            "Edit existing or create new " + md.Label);

                grid.HyperLinkPropertyClicked += (sender, args) =>
                {
                    try
                    {
                        if (editProp.Property == args.PropertyEnum.Property)
                        {
                            OnHyperLinkClicked(new SPGExtensionsHyperlinkEventArgs(grid, args,
                                                   SmartPropertyGridExtensions.PropertyTypeIDs.AddEditLookup, md,
                                                   bindingContext));
                        }
                    }
                    catch (Exception e)
                    {
                        DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                    }
                };
            }

        }

        /// <summary>
        /// Kept only as a wrapper that forwards to the BuildErrorMessage extension on the
        /// attribute.
        /// </summary>
        [Obsolete("Moved extension method on the validation attribute.")]

        public static string BuildValidationAttributeErrorMessage(ValidationAttribute validAttr, string propertyDisplayName)
        {
            return validAttr.BuildErrorMessage(propertyDisplayName);
        }



        /// <summary>
        /// Walks the grid's enumeration from FirstProperty and compares Name exactly. Returns the
        /// first match, or null when the walk reaches an enumerator with no Property.
        /// </summary>
        public static PropertyEnumerator GetPropertyByName(this PropertyGrid propertyGrid, string propertyName)
        {
            PropertyEnumerator ret = null;
            for (var current = propertyGrid.FirstProperty; current.Property != null; current = current.MoveNext())
            {
                if (current.Property.Name == propertyName)
                {
                    ret = current;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Marks the value read-only and copies the row's ReadOnlyForeColor into ForeColor, so the
        /// row looks read-only as well.
        /// </summary>
        public static void SetPropertyReadOnly(this PropertyEnumerator propertyEnumerator)
        {
            propertyEnumerator.Property.Value.ReadOnly = true;
            propertyEnumerator.Property.ForeColor = propertyEnumerator.Property.ReadOnlyForeColor;
        }

        /// <summary>
        /// Applies the shared sizing, colours and navigation modes, then wires handlers that resize
        /// the label column, adjust the comments area on selection, and offer a right-click menu
        /// that copies the selected row. Each call adds another set of handlers and another menu.
        /// </summary>
        private static void SetStyleCommon(PropertyGrid grid)
        {
            grid.AutoScaleMode = AutoScaleMode.Font;
            // With Font autoscaling, 6 by 13 is the reference font size the control's layout is
            // scaled against.
            grid.AutoScaleDimensions = new SizeF(6F, 13F);
            grid.Dock = DockStyle.Fill;
            grid.BorderStyle = BorderStyle.None;
            grid.CommentsHeight = 60;
            grid.Font = Utilities.DefaultFormFont;
            grid.GridColor = Color.LightSteelBlue;
            grid.PropertyLabelBackColor = Color.WhiteSmoke;
            grid.NavigationKeyMode = PropertyGrid.NavigationKeyModes.NavigateBetweenValueAndLabel;
            grid.PropertyValueBackColor = SystemColors.Window;
            grid.SelectedNotFocusedBackColor = Color.DodgerBlue;
            grid.SelectedBackColor = SystemColors.Highlight;
            grid.HighlightedTextColor = SystemColors.HighlightText;
            grid.TabIndex = 0;
            grid.TabKeyNavigationMode = PropertyGrid.TabKeyNavigationModes.NavigateValue
                                        | PropertyGrid.TabKeyNavigationModes.NavigateExpend
                                        | PropertyGrid.TabKeyNavigationModes.NavigateLabel
                                        | PropertyGrid.TabKeyNavigationModes.NavigateFeel;
            // Resizes the label column each time the mouse enters the grid. Errors are reported
            // through DisplayException.
            grid.MouseEnter += (sender, args) =>
            {
                try
                {
                    grid.AdjustLabelColumn();
                }
                catch (Exception e)
                {
                    DALRINOR.Common.PCL.PortableUtils.DisplayException(e);
                }
            };
            grid.PropertySelected += (sender, e) =>
            {
                if (grid.CommentsVisibility)
                {
                    grid.AdjustComments(grid.GridContainsFocus);
                }
            };

            // Copies the selected row as "Name: value", for example "Length: 12.5". Nothing is
            // copied when no row is selected or the row has no value, and failures are only
            // written to the trace.
            ContextMenu modeMenu = new ContextMenu();
            var menuItem = modeMenu.MenuItems.Add("Copy Highlighted Property to Clipboard");
            menuItem.Click += (o, e) =>
            {
                try
                {
                    var prop = grid.SelectedPropertyEnumerator;
                    if (prop == null) return;
                    if (prop.Property.Value == null) return;
                    var name = prop.Property.Value.DisplayName.ToSafeString();
                    var val = prop.Property.Value.DisplayString.ToSafeString();
                    Clipboard.SetText(name + ": " + val);
                }
                catch (Exception ex)
                {
                    WriteLine($"Swallowed exception ({ex.GetType().Name}) Copying Smart Property Grid Property to clipboard: {ex.ToString()}", "SmartPropertyGridExtensions");
                }
            };
            // The menu opens at the point of the right click, in grid coordinates.
            grid.MouseClick += (o, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    modeMenu.Show(grid, new Point(e.X, e.Y));
                }
            };
            grid.PropertyExpanded += (object sender, PropertyExpandedEventArgs e) =>
            {
                grid.AdjustLabelColumn();
            };
        }

        /// <summary>
        /// Editable variant: comments shown and validation tips bound. SetStyle with an Editable
        /// style does the same.
        /// </summary>
        [Obsolete("SetStyleEditable has been replaced by the SetStyle method")]
        public static void SetStyleEditable(this PropertyGrid grid)
        {
            SetStyleCommon(grid);

            grid.CommentsVisibility = true;
            grid.DisabledForeColor = Color.RoyalBlue;
            grid.ReadOnlyForeColor = SystemColors.GradientActiveCaption;
            BindVisualHints(grid);
        }

        /// <summary>
        /// Read-only variant: steel-blue background, blue text and no comments or validation tips.
        /// </summary>
        [Obsolete("SetStyleReadOnly has been replaced by the SetStyle method")]
        public static void SetStyleReadOnly(this PropertyGrid grid)
        {
            SetStyleCommon(grid);

            grid.BackColor = Color.LightSteelBlue;
            grid.CommentsVisibility = false;
            grid.DisabledForeColor = Color.RoyalBlue;
            grid.ForeColor = Color.RoyalBlue;
            grid.ReadOnlyForeColor = Color.RoyalBlue;
            grid.ReadOnlyVisual = PropertyGrid.ReadOnlyVisuals.ForeColor;
        }

        /// <summary>
        /// A process-wide switch read by each lookup builder while it builds, so changing it
        /// affects only rows built afterwards.
        /// </summary>
        public static class ApplicationSettings
        {
            public static bool DisplayLookupEditHyperlinks { get; set; }
        }

        /// <summary>
        /// Values applied by SetStyle. The defaults give a non-editable style with system colours
        /// and no comments.
        /// </summary>
        public class DALRINORPropertyGridStyle
        {
            public Color BackColor { get; set; } = SystemColors.Control;
            public bool CommentsVisible { get; set; } = false;
            public Color DisabledForeColor { get; set; } = Color.RoyalBlue;
            public Color ForeColor { get; set; } = SystemColors.ControlText;
            public Color ReadOnlyForeColor { get; set; } = SystemColors.GradientActiveCaption;
            public PropertyGrid.ReadOnlyVisuals ReadOnlyVisual { get; set; } = PropertyGrid.ReadOnlyVisuals.Default;

            /// <summary>
            /// When true, SetStyle binds the validation tips.
            /// </summary>
            public bool Editable { get; set; } = false;
            
            /// <summary>
            /// When true, SetStyle adds units to Tab navigation.
            /// </summary>
            public bool TabStopOnUnits { get; set; } = false;

            /// <summary>
            /// Each getter returns a new instance, so a caller can modify the result without
            /// changing what later calls return.
            /// </summary>
            public static DALRINORPropertyGridStyle EditableWithComments
            {
                get
                {
                    return new DALRINORPropertyGridStyle()
                    {
                        CommentsVisible = true,
                        Editable = true,
                        ReadOnlyForeColor = Color.RoyalBlue,
                        ReadOnlyVisual = PropertyGrid.ReadOnlyVisuals.ForeColor,
                    };
                }
            }

            /// <summary>
            /// Starts from a fresh EditableWithComments instance and turns comments off.
            /// </summary>
            public static DALRINORPropertyGridStyle EditableWithoutComments
            {
                get
                {
                    var ret = EditableWithComments;
                    ret.CommentsVisible = false;
                    return ret;
                }
            }

            public static DALRINORPropertyGridStyle ReadOnlyWithComments
            {
                get
                {
                    return new DALRINORPropertyGridStyle()
                    {
                        BackColor = Color.LightSteelBlue,
                        CommentsVisible = true,
                        ForeColor = Color.RoyalBlue,
                        ReadOnlyForeColor = Color.RoyalBlue,
                        ReadOnlyVisual = PropertyGrid.ReadOnlyVisuals.ForeColor,
                    };
                }
            }

            /// <summary>
            /// Starts from a fresh ReadOnlyWithComments instance and turns comments off.
            /// </summary>
            public static DALRINORPropertyGridStyle ReadOnlyWithoutComments
            {
                get
                {
                    var ret = ReadOnlyWithComments;
                    ret.CommentsVisible = false;
                    return ret;
                }
            }
        }

        /// <summary>
        /// Applies the common styling, then the style's colours and visuals. Validation tips are
        /// bound only for Editable styles, and units join Tab navigation only when TabStopOnUnits
        /// is set. Like SetStyleCommon, repeated calls add the handlers again.
        /// </summary>
        public static void SetStyle(this PropertyGrid grid, DALRINORPropertyGridStyle style)
        {
            SetStyleCommon(grid);
            grid.BackColor = style.BackColor;
            grid.CommentsVisibility = style.CommentsVisible;
            grid.DisabledForeColor = style.DisabledForeColor;
            grid.ForeColor = style.ForeColor;
            grid.ReadOnlyForeColor = style.ReadOnlyForeColor;
            grid.ReadOnlyVisual = style.ReadOnlyVisual;
            // disable editability;
            grid.DisableMode = PropertyGrid.DisableModes.Normal;
            if (style.Editable)
            {
                BindVisualHints(grid);
            }
            if (style.TabStopOnUnits)
            {
                SetTabStopOnUnits(grid);
            }
        }

        /// <summary>
        /// Uses OR, so the existing Tab navigation flags are kept and units are added to them.
        /// </summary>
        public static void SetTabStopOnUnits(this PropertyGrid grid)
        {
            grid.TabKeyNavigationMode |= PropertyGrid.TabKeyNavigationModes.NavigateUnit;
        }

        /// <summary>
        /// Converts a DataAnnotations attribute to a grid validator by exact type. Subclasses of
        /// the supported attributes, and any other attribute type, throw ArgumentException.
        /// </summary>
        public static PropertyValidatorBase ToSPGValidator(this ValidationAttribute attr)
        {
            var type = attr.GetType();
            if (type == typeof(StringLengthAttribute))
            {
                var strLen = (StringLengthAttribute)attr;
                return new PropertyValidatorStringLength(strLen.MinimumLength, strLen.MaximumLength);
            }
            else if (type == typeof(RangeAttribute))
            {
                var ranAttr = (RangeAttribute)attr;
                // DateTime bounds are held as strings in the attribute, so they are parsed with
                // DateTime.Parse under the current culture.
                if (ranAttr.OperandType == typeof(DateTime))
                {
                    return new PropertyValidatorMinMax(DateTime.Parse(ranAttr.Minimum.ToSafeString()),
                                                       DateTime.Parse(ranAttr.Maximum.ToSafeString()));
                }
                else
                {
                    // Other bounds are used as they are; for example, Range(1, 10) gives a minimum
                    // of 1 and a maximum of 10.
                    return new PropertyValidatorMinMax((IComparable)ranAttr.Minimum, (IComparable)ranAttr.Maximum);
                }
            }
            else if (type == typeof(RequiredAttribute))
            {
                // Required is expressed as a string length. AllowEmptyStrings gives 0 to
                // int.MaxValue; otherwise the minimum length is 1.
                if (((RequiredAttribute)attr).AllowEmptyStrings)
                {
                    return new PropertyValidatorStringLength(0, int.MaxValue);
                }
                else
                {
                    return new PropertyValidatorStringLength(1, int.MaxValue);
                }
            }
            else if (type == typeof(InvalidLookupSelectionAttribute))
            {
                return new InvalidLookupSelectionPropertyValidator(((InvalidLookupSelectionAttribute)attr).InvalidValuesProperty);
            }
            else
            {
                throw new ArgumentException("Validation attribute not found: " + type.Name);
            }
        }

        /// <summary>
        /// For each binding, reads a property on the source object now and again whenever that
        /// object raises PropertyChanged for it. The bool or Color read is applied to prop as its
        /// enabled state, visibility, text colour, back colour or expanded state. The source must
        /// implement INotifyPropertyChanged.
        /// </summary>
        private static void UseDependencyBinding(this PropertyEnumerator prop, PropertyGrid grid,
                                                         IEnumerable<DependencyBinding> metadata, object bindingContext)
        {
            foreach (var dependency in metadata)
            {
                var dependencyBindingContext = bindingContext;
                if (dependency.BindingProperty is PropertyInstanceBase)
                {
                    // Forces the binding context to the dependency. This way the dependency meta data is property driven.
                    // You can get to the objet model via the binding target properties tag though.
                    dependencyBindingContext = dependency.BindingProperty;
                }

                var type = dependencyBindingContext.GetType();
                // Only the last segment of the path is looked up on the context, so
                // "Settings.IsActive" reads IsActive.
                var dependencyPropName = dependency.BindingProperty.Property.Split('.').Last();
                var pi = type.GetProperty(dependencyPropName);
                
                // The value is unboxed to bool or Color according to the dependency type, so a
                // value of another type throws InvalidCastException. DefaultValueDependency throws
                // NotSupportedException, and unknown kinds do nothing.
                Action exec = () =>
                {
                    switch (dependency.DependencyType)
                    {
                        case PropertyDependency.VisualEnabledDependency:
                            grid.EnableProperty(prop, (bool)pi.GetValue(dependencyBindingContext));
                            break;
                        case PropertyDependency.VisualVisibleDependency:
                            var tmp = (bool)pi.GetValue(dependencyBindingContext);
                            grid.ShowProperty(prop, tmp);
                            break;
                        case PropertyDependency.VisualFontColorDependency:
                            prop.Property.ForeColor = (Color)pi.GetValue(dependencyBindingContext);
                            break;
                        case PropertyDependency.VisualBackgroundColorDependency:
                            prop.Property.BackColor = (Color)pi.GetValue(dependencyBindingContext);
                            break;
                        case PropertyDependency.DefaultExpandedDependency:
                            grid.ExpandProperty(prop, (bool)pi.GetValue(dependencyBindingContext));
                            break;
                        case PropertyDependency.DefaultValueDependency:
                            throw new NotSupportedException();
                        default:
                            break;
                    }
                };

                // Ignores notifications for other property names. Exceptions from exec are
                // reported through DisplayException instead of being rethrown.
                PropertyChangedEventHandler handler = (o, e) =>
                {
                    try
                    {
                        if (e.PropertyName != dependency.BindingProperty.Property)
                            return;
                        exec();
                    }
                    catch (Exception ev)
                    {
                        DALRINOR.Common.PCL.PortableUtils.DisplayException(ev);
                    }
                };

                (dependencyBindingContext as INotifyPropertyChanged).PropertyChanged += handler;
                // Removes the handler when the grid is disposed, so the source object stops
                // updating a disposed grid.
                grid.Disposed += (o, e) =>
                {
                    (dependencyBindingContext as INotifyPropertyChanged).PropertyChanged -= handler;
                };

                // all dependencies will set the expanded state initially,
                // each dependency will take effect on the dependency property set.
                exec();
            }
        }

        /// <summary>
        /// Static, so one subscriber list serves every grid. The sender is null; the grid travels
        /// in the event args.
        /// </summary>
        public static event EventHandler<SPGExtensionsHyperlinkEventArgs> HyperLinkClicked;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private static void OnHyperLinkClicked(SPGExtensionsHyperlinkEventArgs e)
        {
            HyperLinkClicked?.Invoke(null, e);
        }
    }
}
