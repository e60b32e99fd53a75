/*
 * Holds a property list whose metadata lives in a dictionary keyed by property path. A non-grouper
 * key is the list's depth prefix plus the property name, and a grouper key is its label.
 * GetCreatePMD is the single entry point that builds or reuses entries, and Clone, ClonePMD and
 * CreateListAtNesting rebuild metadata trees through it into a new list. Enumeration goes through
 * the base class, which reads the overridden Properties getter and so walks a snapshot of the
 * dictionary values; that is why the loops here can call Remove while iterating. Remove detaches a
 * node from the dictionary and from every ChildNodes collection reachable from the remaining
 * entries.
 */
using System;
using System.Collections.Generic;
using DALRINOR.Common.Extensions.PCL;
using System.Linq;

namespace DALRINOR.Common.PCL
{
    public class DynamicPropertyListBase : PropertyListBase
    {
        /// <summary>
        /// Keyed by the full path built in GetCreatePMD, and by label for groupers and instance
        /// properties; Dictionary.Add in Add and SetInstancePropertiesOne throws ArgumentException
        /// on a repeated key.
        /// </summary>
        private readonly Dictionary<string, PropertyMetaData> _PropDict;
        /// <summary>
        /// Prefix put in front of every non-grouper property name in GetCreatePMD; Clone passes its
        /// nesting argument here.
        /// </summary>
        private string _Depth;
        private string _RootName;

        /// <summary>
        /// Passes false so the base constructor never assigns Properties, whose setter in this
        /// class throws.
        /// </summary>
        public DynamicPropertyListBase(string listName, string depth, string rootName) : base(false)
        {
            _PropDict = new Dictionary<string, PropertyMetaData>();
            _Depth = depth;
            _RootName = rootName;
            ListName = listName;
            _TabbedAttributes = new List<SubCategoryModelAttribute>();
        }

        [Obsolete]
        internal IReadOnlyDictionary<string, PropertyMetaData> PropDict => _PropDict;

        [Obsolete]
        public IEnumerable<PropertyMetaData> AllPropertyMetaDatas => _PropDict.Values;

        public IEnumerable<PropertyMetaData> GridView => GridViewInternal;

        public IEnumerable<PropertyMetaData> FullList => _PropDict.Values;


        private List<SubCategoryModelAttribute> _TabbedAttributes;
        public List<SubCategoryModelAttribute> TabbedAttributes => _TabbedAttributes;

        private Dictionary<SubCategoryModelAttribute, PropertyListBase> _TabbedPropertyList = new Dictionary<SubCategoryModelAttribute, PropertyListBase>();
        public Dictionary<SubCategoryModelAttribute, PropertyListBase> TabbedPropertyList => _TabbedPropertyList;


        internal List<PropertyMetaData> GridViewInternal { get; } = new List<PropertyMetaData>();

        /// <summary>
        /// Each read copies the dictionary values into a new list, so base-class enumeration works
        /// on a snapshot that later dictionary changes do not touch. Assigning throws, so contents
        /// change only through Add, GetCreatePMD, Remove and SetInstancePropertiesOne.
        /// </summary>
        [Obsolete]
        protected override List<PropertyMetaData> Properties
        {
            get
            {
                return _PropDict.Values.ToList();
            }
            set
            {
                throw new ArgumentException("Set the properties of this object via the PropDict");
            }
        }

        /// <summary>
        /// Delegates to the BuildModelForView extension with the given type and nesting, passing
        /// true and this list's root name.
        /// </summary>
        public override PropertyListBase AtModelNesting(Type type, string nesting = "")
        {
            return type.BuildModelForView(true, nesting, _RootName);
        }

        /// <summary>
        /// Builds a copy of this list whose depth is the given nesting.
        /// </summary>
        public override PropertyListBase AtModelNesting(string nesting = "")
        {
            return Clone(nesting);
        }

        /// <summary>
        /// Moves the entries under one nesting path into a new list headed by a grouper. The first
        /// entry whose Property equals nesting gives its label to a new grouper, its children move
        /// under that grouper, and the entry is removed here. Then every remaining entry whose
        /// Property starts with nesting also moves, and entries with a Nested editor are attached
        /// under the grouper.
        /// </summary>
        public PropertyListBase CreateListAtNesting(string nesting, string rootName)
        {

            var newList = new DynamicPropertyListBase(ListName, _Depth, _RootName);
            PropertyMetaData grouper = null;

            foreach (var item in this)
            {
                if (item.Property == nesting)
                {
                    // A grouper's key is its label, so the depth prefix is not applied to it.
                    grouper = newList.GetCreatePMD(item.Label, item.Label, "", ViewType.Grouper);
                    foreach (var child in item.ChildNodes)
                    {
                        newList.Add(child);
                        grouper.ChildNodes.Add(child);
                    }

                    // Removing inside the loop works because enumeration walks a snapshot; break
                    // stops after the first match.
                    this.Remove(item);
                    break;
                }
            }
            // Drops the moved children from this list; Remove also strips them from any ChildNodes
            // collections that stay here.
            foreach (var item in newList)
            {
                this.Remove(item);
            }
            foreach (var item in this)
            {
                // Plain prefix match: with nesting "Address", the entries "Address.City" and
                // "AddressBook" both move, while "Address" itself is skipped.
                if (item.Property.StartsWith(nesting) && item.Property != nesting)
                {
                    newList.Add(item);
                    if (item.Editor == ViewType.Nested)
                        grouper.ChildNodes.Add(item);
                }

            }
            // If nothing ended up under the grouper, every non-grouper entry of the new list
            // becomes its child instead. For example, when the matched node had no children and no
            // moved entry was Nested, found is 0 and all moved entries are attached.
            var found = grouper.ChildNodes.Count;
            foreach (PropertyMetaData p in newList)
            {
                if (found == 0 && p.Editor != ViewType.Grouper)
                {
                    grouper.ChildNodes.Add(p);
                }
                // Every entry of the new list, grouper included, is removed here, so no entry
                // stays in both lists.
                this.Remove(p);
            }
            return newList;
        }

        /// <summary>
        /// Rebuilds every entry in a new list whose depth is nesting. GetCreatePMD puts that depth
        /// in front of each existing Property, so with nesting "Order." an entry "Total" is keyed
        /// "Order.Total". An entry reached again as a child returns the same new object, so no
        /// duplicate is created.
        /// </summary>
        private PropertyListBase Clone(string nesting)
        {
            DynamicPropertyListBase newList = new DynamicPropertyListBase(this.ListName, nesting, _RootName);

            foreach (PropertyMetaData p in this)
            {
                PropertyMetaData newVal = newList.GetCreatePMD(p.Property, p.Label, p.Description, p.Editor, p.Order, p.Validators, p.HeightMultiplier);
                ClonePMD(newList, p, newVal);
            }
            return newList;
        }

        /// <summary>
        /// Copies display settings from fromPmd onto newPmd, then recursively rebuilds its command
        /// entries and child nodes inside newList, so the copied tree references only objects from
        /// the new list.
        /// </summary>
        private void ClonePMD(DynamicPropertyListBase newList, PropertyMetaData fromPmd, PropertyMetaData newPmd)
        {
            newPmd.ApplyFormatting = fromPmd.ApplyFormatting;
            newPmd.ComplexTraitTreatAsStack = fromPmd.ComplexTraitTreatAsStack;
            newPmd.EnumPickerConverter = fromPmd.EnumPickerConverter;
            newPmd.PickerEditable = fromPmd.PickerEditable;
            newPmd.PickerFilter = fromPmd.PickerFilter;
            newPmd.PickerOptions = fromPmd.PickerOptions;
            newPmd.ImageProperty = fromPmd.ImageProperty;
            newPmd.IsRequired = fromPmd.IsRequired;
            newPmd.IsSelected = fromPmd.IsSelected;
            newPmd.NegativeBoolean = fromPmd.NegativeBoolean;
            newPmd.PositiveBoolean = fromPmd.PositiveBoolean;
            newPmd.XAppendRule = fromPmd.XAppendRule;
            // Also restores the height for command entries, which the calls below create with the
            // default multiplier of 3.
            newPmd.HeightMultiplier = fromPmd.HeightMultiplier;
            newPmd.Visible = fromPmd.Visible;
            newPmd.IncludeInBriefList = fromPmd.IncludeInBriefList;
            newPmd.ReadonlyDefault = fromPmd.ReadonlyDefault;
            newPmd.TreatLabelAsBinding = fromPmd.TreatLabelAsBinding;
            if (fromPmd.ComplexTraitAddCommand != null)
            {
                // Command entries are registered in the new list as entries of their own, under
                // the new depth.
                newPmd.ComplexTraitAddCommand = newList.GetCreatePMD(fromPmd.ComplexTraitAddCommand.Property, fromPmd.ComplexTraitAddCommand.Label, fromPmd.ComplexTraitAddCommand.Description, fromPmd.ComplexTraitAddCommand.Editor, fromPmd.ComplexTraitAddCommand.Order, fromPmd.ComplexTraitAddCommand.Validators);
                ClonePMD(newList, fromPmd.ComplexTraitAddCommand, newPmd.ComplexTraitAddCommand);
            }
            if (fromPmd.ComplexTraitDeleteCommand != null)
            {
                newPmd.ComplexTraitDeleteCommand = newList.GetCreatePMD(fromPmd.ComplexTraitDeleteCommand.Property, fromPmd.ComplexTraitDeleteCommand.Label, fromPmd.ComplexTraitDeleteCommand.Description, fromPmd.ComplexTraitDeleteCommand.Editor, fromPmd.ComplexTraitDeleteCommand.Order, fromPmd.ComplexTraitDeleteCommand.Validators);
                ClonePMD(newList, fromPmd.ComplexTraitDeleteCommand, newPmd.ComplexTraitDeleteCommand);
            }

            foreach (PropertyMetaData pmd in fromPmd.ChildNodes)
            {
                PropertyMetaData newChild = newList.GetCreatePMD(pmd.Property, pmd.Label, pmd.Description, pmd.Editor, pmd.Order, pmd.Validators, pmd.HeightMultiplier);
                ClonePMD(newList, pmd, newChild);
                // A node can be cloned both from the top-level loop and again as a child;
                // GetCreatePMD then returns the same object, and this check keeps ChildNodes free
                // of duplicates.
                if (!newPmd.ChildNodes.Contains(newChild))
                    newPmd.ChildNodes.Add(newChild);
            }
        }

        /// <summary>
        /// Instance properties currently attached to the list's grouper; starts empty.
        /// </summary>
        private IEnumerable<PropertyInstanceBase> _InstanceProperties = new List<PropertyInstanceBase>();
        public IEnumerable<PropertyInstanceBase> InstanceProperties
        {
            get { return _InstanceProperties; }
            set { SetInstancePropertiesOne(value); }
        }
        private PropertyInstanceBase _CustomSubCategory;

        /// <summary>
        /// Swaps the attached instance properties: the old set is removed from the dictionary and
        /// from the grouper's children, then the new set is added to both. The list must hold a
        /// grouper, because First throws InvalidOperationException when none matches. Entries are
        /// keyed by Label because every PropertyInstanceBase has the Property "Value", so two new
        /// instances with the same label make Dictionary.Add throw.
        /// </summary>
        private void SetInstancePropertiesOne(IEnumerable<PropertyInstanceBase> value)
        {

            var group = this.First(x => x.Editor == ViewType.Grouper);

            foreach (var ip in _InstanceProperties)
            {
                _PropDict.Remove(ip.Label);
                group.ChildNodes.Remove(ip);
            }

            _InstanceProperties = value;

            foreach (var ip in _InstanceProperties)
            {
                _PropDict.Add(ip.Label, ip);
                group.ChildNodes.Add(ip);
            }
        }

        /// <summary>
        /// Keys by Property as stored, with no depth prefix applied.
        /// </summary>
        public void Add(PropertyMetaData pmd)
        {
            _PropDict.Add(pmd.Property, pmd);
        }

        /// <summary>
        /// Returns the entry for a property, creating it only when its key is absent; the label
        /// defaults to the property name. Groupers are keyed by label, and all other editors,
        /// Nested included, by _Depth plus the name: with depth "Address." and name "City" the key
        /// is "Address.City". When the key already exists, the stored entry comes back unchanged
        /// and the other arguments are ignored.
        /// </summary>
        public PropertyMetaData GetCreatePMD(string propertyName, string label = null, string description = "", ViewType editor = ViewType.PropertyValueVertical, int order = 0, IEnumerable<System.ComponentModel.DataAnnotations.ValidationAttribute> validators = null, double heightMultiplier = 3)
        {
            label = label ?? propertyName;

            if (editor == ViewType.Grouper)
            {
                propertyName = label;
            }
            else if (editor == ViewType.Nested)
            {
                propertyName = _Depth + propertyName;
            }
            else
            {
                propertyName = _Depth + propertyName;
            }

            PropertyMetaData pmd;
            if (!_PropDict.ContainsKey(propertyName))
            {
                pmd = new PropertyMetaData(propertyName, label, description, editor, order, validators, heightMultiplier);
                _PropDict.Add(propertyName, pmd);
            }
            else
            {
                pmd = _PropDict[propertyName];
            }
            return pmd;
        }

        /// <summary>
        /// Removes by Property key, then walks every remaining entry's child tree so that no parent
        /// keeps a link to the removed node.
        /// </summary>
        public void Remove(PropertyMetaData pmd)
        {
            _PropDict.Remove(pmd.Property);
            foreach (var pmdChild in _PropDict.Values)
            {
                RemoveFrom(pmdChild, pmd);
            }
        }

        /// <summary>
        /// Depth-first: takes pmdToRemove out of this node's children, then recurses into each
        /// remaining child.
        /// </summary>
        private void RemoveFrom(PropertyMetaData pmdToLookIn, PropertyMetaData pmdToRemove)
        {
            if (pmdToLookIn.ChildNodes.Contains(pmdToRemove))
            {
                pmdToLookIn.ChildNodes.Remove(pmdToRemove);
            }
            if (pmdToLookIn.ChildNodes.Any())
            {
                foreach (var cn in pmdToLookIn.ChildNodes)
                {
                    RemoveFrom(cn, pmdToRemove);
                }
            }
        }

    }
}
