/*
 * Builds a view description, a DynamicPropertyListBase of PropertyMetaData nodes, from a type's
 * properties and their attributes, and validates model instances against the validators gathered
 * on that metadata. BuildModelForView makes a root subhead node and turns each displayable
 * browsable property into metadata through InstancePropertyMetaData. It then walks
 * SubCategoryModelAttribute properties recursively into tree nodes, and only after that links
 * ParentAttribute and DependencyAttribute references, because those name nodes that may be created
 * later. Custom editors need a builder registered through AddViewAttributeHandler first, since
 * that registry is a shared static dictionary. ValidateProperties and ListValidationAttribute
 * resolve dotted property paths to their owning object and run the DataAnnotations validators, and
 * BuildErrorMessage turns a failure into user text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.PCL
{
	public static class CommonPCLTypeExtensions
	{
        #region View Attribute Handling

        /// <summary>
        /// Static registry shared by every model build, keyed by attribute type. Dictionary.Add
        /// throws if the same attribute type is registered twice, so call ClearViewAttributes
        /// before registering again.
        /// </summary>
        public static Dictionary<Type, IViewBuilder> _ViewBuilders = new Dictionary<Type, IViewBuilder>();

        public static void ClearViewAttributes()
        {
            _ViewBuilders.Clear();
        }

        /// <summary>
        /// The generic parameters only type the builder argument; it is stored as the non-generic
        /// IViewBuilder and looked up by attribute type when a property's editor is
        /// ViewType.Custom.
        /// </summary>
        public static void AddViewAttributeHandler<TGrid, TProperty>(Type attributeType, IViewBuilder<TGrid, TProperty> viewBuilder)
        {
            _ViewBuilders.Add(attributeType, viewBuilder);
        }

        #endregion

		#region Interperet OM for ViewModel

		public static DynamicPropertyListBase BuildModelForView(this Type omType,bool isEditor=false,string depth="",string rootName="")
		{
			// The model receives the rootName argument as passed, which may be empty, while the
			// root node below uses the type's display name in that case.
			DynamicPropertyListBase model = new DynamicPropertyListBase(omType.FullName,depth,rootName);
			PropertyMetaData pmdRoot = null;
			if (rootName == string.Empty)
			{
				rootName = omType.DisplayName();
			}
			
			// The root subhead node is keyed and titled by rootName; every property without a
			// ParentAttribute is later hung under it.
			pmdRoot = model.GetCreatePMD(rootName, rootName, "", ViewType.Subhead,0,null);
            model.GridViewInternal.Add(pmdRoot);

            // Only browsable properties become top-level metadata, whereas the subcategory scan
            // below looks at all runtime properties.
            IEnumerable<PropertyInfo> properties = omType.GetBrowsableProperties();
			// Parent and dependency links are collected here and resolved only after every node
			// exists, so a property may refer to one declared after it.
			var dependencyAttributesFound = new Dictionary<PropertyMetaData, IEnumerable<DependencyAttribute>>();
			var parentAttributesFound = new Dictionary<PropertyMetaData, IEnumerable<ParentAttribute>>();

			foreach (var prop in properties)
			{
				if (prop.DisplayToUser())
				{
					var attribute = prop.GetCustomAttribute<DisplayValueAttribute>();
					var propName = prop.Name;
					if (attribute != null)
					{
						// With a DisplayValueAttribute the key addresses a member of the
						// property's value, for example "Customer" with PropertyName "Name"
						// becomes "Customer.Name".
						propName = propName + "." + attribute.PropertyName;
					}
					InstancePropertyMetaData(prop, propName, model, dependencyAttributesFound, parentAttributesFound,pmdRoot,depth);
				}
			}
			var subCategoryProps = new Dictionary<PropertyInfo, SubCategoryModelAttribute>();
            // Nested subcategories are found recursively: each SubCategoryModelAttribute property
            // records its dotted parent path and then has its own property type scanned.
            IEnumerable<PropertyInfo> subCategoryPropsNotChecked = omType.GetRuntimeProperties();
            void checkForNested(IEnumerable<PropertyInfo> propertyInfos, string parent)
            {
                foreach (var prop in propertyInfos)
                {
                    var subCategoryAttribute = prop.GetCustomAttribute<SubCategoryModelAttribute>();
                    if (subCategoryAttribute != null && !subCategoryProps.ContainsKey(prop))
                    {
                        if (subCategoryAttribute.IsTabbed)
                        {
                            model.TabbedAttributes.Add(subCategoryAttribute);
                        }
                        subCategoryAttribute.ParentPath = parent;
                        // A PropertyInfo reached a second time, for example when the same type's
                        // property is found again through recursion, is skipped above.
                        subCategoryProps.Add(prop, subCategoryAttribute);

                        var nested = prop.PropertyType.GetRuntimeProperties();

                        // Example: "Address" at top level gets parent "" and passes "Address" on,
                        // so a nested "Geo" gets ParentPath "Address" and passes "Address.Geo".
                        string nextParent = parent.Length > 0 ? parent + "." + prop.Name : prop.Name;
                        checkForNested(nested, nextParent);
                    }
                }
            }
            checkForNested(subCategoryPropsNotChecked, "");
            
			foreach (var subCategory in subCategoryProps)
			{
				var prop = subCategory.Key;
				var attr = subCategory.Value;
				string path = attr.ParentPath.Length > 0 ? attr.ParentPath + "." + prop.Name : prop.Name;
				// Each subcategory becomes a TreeModel node under the root, keyed by its full
				// dotted path and ordered by the attribute's Order.
				var pmd = model.GetCreatePMD(path, prop.DisplayName(), "", ViewType.TreeModel, attr.Order, null);
				pmdRoot.ChildNodes.Add(pmd);
				// Collects sub-properties that carry a ParentAttribute, so they are attached to
				// their named parent instead of directly to the subcategory node.
				var dependencyAttributesSubFound = new Dictionary<PropertyMetaData, IEnumerable<ParentAttribute>>();
				foreach (var subProp in prop.PropertyType.GetBrowsableProperties())
				{
					path = attr.ParentPath.Length > 0 ? attr.ParentPath + "." : "";
					// Example: ParentPath "Address", property "Geo", sub-property "Lat" gives key
					// "Address.Geo.Lat"; passing false stops sub-properties from landing under the
					// root.
					string tweakedPropName = path + prop.Name + "." + subProp.Name;
					var pmdChild = InstancePropertyMetaData(subProp, tweakedPropName, model,
						dependencyAttributesFound, dependencyAttributesSubFound, pmdRoot, depth,false);
					if (!dependencyAttributesSubFound.ContainsKey(pmdChild))
					{
						pmd.ChildNodes.Add(pmdChild);
					}
				}

				foreach (var pmdChildDependancy in dependencyAttributesSubFound)
				{
					var child = pmdChildDependancy.Key;
					var dependencies = pmdChildDependancy.Value;
					//Parents are resolved within this subcategory's full path
					foreach (var dependant in dependencies)
					{
						// Sub-property parents are looked up as depth plus the subcategory's
						// parent path and property name plus the parent name. A missing key
						// throws rather than being skipped.
						string searchFor = depth + (attr.ParentPath.Length > 0 ? attr.ParentPath + "." : "") + prop.Name + "." + dependant.Parent;
						if (!model.PropDict.TryGetValue(searchFor, out PropertyMetaData parentPmd))
						{
							throw new Exception("Property meta data parent not found in property list: " +dependant.Parent);
						}
						parentPmd.ChildNodes.Add(child);
					}
				}
			}

			// Each DependencyAttribute becomes a row binding. When the named property is not a key
			// in the model, a standalone metadata node is built directly, not through
			// GetCreatePMD, whose path replaces the last segment of the dependent's path, so
			// "Address.City" depending on "Country" binds to "Address.Country".
			foreach (var dependencyAttribute in dependencyAttributesFound)
			{
				var pmd = dependencyAttribute.Key;
				foreach (var dependency in dependencyAttribute.Value)
				{
					if (!model.PropDict.TryGetValue(dependency.PropertyName, out PropertyMetaData dependantOn))
					{
						var pathParts = pmd.Property.Split('.');
						pathParts[pathParts.Length - 1] = dependency.PropertyName;
						var dependantOnPath = string.Join(".", pathParts);
						dependantOn = new PropertyMetaData(dependantOnPath, null, "",  ViewType.Text, 0);
					}
					pmd.RowPropertyBindings.Add(new DependencyBinding(dependantOn, dependency.DependencyType));
				}
			}

			foreach (var parentDependency in parentAttributesFound)
			{
				var child = parentDependency.Key;
				var parents = parentDependency.Value;
				//Assume structure being categorised is only 1 level deep
				foreach (var parentAttr in parents)
				{
					// Top-level parents are keyed as depth plus the parent name, with no separator
					// added.
					var parent = depth + parentAttr.Parent;
					if (!model.PropDict.TryGetValue(parent, out PropertyMetaData parentPmd))
					{
						// When no property has that key, a subcategory whose DisplayNameProperty
						// equals it may serve as parent; its node is then looked up by the
						// subcategory property's plain Name, without the depth prefix.
						if (!subCategoryProps.Values.Any(pro => pro.DisplayNameProperty == parent))
						{
							throw new Exception("Property meta data parent not found in property list: " +parentAttr.Parent);
						}
						// Subcategory exists and asked for its main property to be a parent: support that
						var subParentProp = subCategoryProps.First(pro => pro.Value.DisplayNameProperty == parent);
						if (!model.PropDict.TryGetValue(subParentProp.Key.Name, out parentPmd))
						{
							throw new Exception("Property meta data parent not found in property list: " + parentAttr.Parent);
						}
					}
					parentPmd.ChildNodes.Add(child);
				}
			}

		    // Each tabbed subcategory gets its own nested list created at depth plus its
		    // DisplayNameProperty and stored against the attribute.
		    foreach (var subCategory in model.TabbedAttributes)
		    {
		        string loc = depth + subCategory.DisplayNameProperty;
		        var list = model.CreateListAtNesting(loc, subCategory.DisplayNameProperty);
		        model.TabbedPropertyList.Add(subCategory,list);
		    }

            return model;
        }

        // Instantiate a property meta data and handle changes
        static PropertyMetaData InstancePropertyMetaData(
            PropertyInfo prop, 
            string propName, 
            DynamicPropertyListBase model, 
            Dictionary<PropertyMetaData, IEnumerable<DependencyAttribute>> dependencyAttributesFound,
            Dictionary<PropertyMetaData, IEnumerable<ParentAttribute>> parentAttributesFound,
            PropertyMetaData pmdRoot,
            string depth,
            bool defaultAddToRoot=true)
        {
            // Height multiplier defaults to 3 when the property has no ViewAttribute.
            double height = prop.GetCustomAttribute<ViewAttribute>()?.HeightMultiplier??3;

            // GetCreatePMD is keyed by propName, so the dotted key built by the caller is the
            // node's identity for later parent and dependency lookups.
            PropertyMetaData pmd = model.GetCreatePMD(propName, prop.DisplayName(), prop.Description(), prop.ViewType(), prop.Order(), prop.ValidationAttributes(),height);

            var required = prop.GetCustomAttribute<RequiredAttribute>();
            if (required != null)
            {
                pmd.IsRequired = true;
            }

            var boolStrings = prop.GetCustomAttribute<BooleanDisplayStrings>();
            if (boolStrings != null)
            {
                pmd.PositiveBoolean = boolStrings.True;
                pmd.NegativeBoolean = boolStrings.False;
            }
            
            LookupPropertyAttribute lookup;
            if (prop.IsLookupValueProperty(out lookup))
            {
                // Picker options and filter names are prefixed with depth by plain concatenation,
                // so depth must carry its own separator if it needs one.
                pmd.PickerOptions = depth + lookup.ValuesPropertyName;
                pmd.PickerEditable = lookup.Editable;
                if (!lookup.ViewFilterMethod.IsNullOrEmpty())
                {
                    pmd.PickerFilter = depth + lookup.ViewFilterMethod;
                }    
            }

            pmd.XAppendRule = prop.GetCustomAttribute<ViewAttribute>()?.XAppend  ?? PropertyGridAppendRule.Default;

            pmd.HeightMultiplier = height;

            pmd.ReadonlyDefault = prop.HasAttribute<ReadOnlyAttribute>(); 

            // Properties with DependencyAttribute or ParentAttribute are only recorded here; the
            // caller links them once all nodes exist. A property with parents is never added to
            // the root here, even when defaultAddToRoot is true.
            var dependencies = prop.GetCustomAttributes<DependencyAttribute>();
            if (dependencies.Any())
            {
                dependencyAttributesFound.Add(pmd, dependencies);
            }

            var parents = prop.GetCustomAttributes<ParentAttribute>();
            if (parents.Any())
            {
                parentAttributesFound.Add(pmd, parents);
            }
            else if(defaultAddToRoot)
            {
                pmdRoot.ChildNodes.Add(pmd);
            }

            var formatAttribute = prop.GetCustomAttribute<FormatAttribute>();
            if (formatAttribute != null)
            {
                pmd.ApplyFormatting = formatAttribute.ApplyFormatting;
            }

            var ratingAttr = prop.GetCustomAttribute<RatingViewAttribute>();
            if (ratingAttr != null)
            {
                pmd.RatingViewConfiguration = ratingAttr;
            }

            var editableListAttr = prop.GetCustomAttribute<EditableModelListAttribute>();
            if (editableListAttr != null)
            {
                // The add and delete command properties are looked up by name on the declaring
                // type and built through this same method so their attributes apply, then forced
                // to Button editors and removed from the model so they are reached through this
                // node.
                var deletePropInfo = prop.ReflectedType.GetProperty(editableListAttr.DeleteCommandPropertyName);
                var addPropInfo = prop.ReflectedType.GetProperty(editableListAttr.AddCommandPropertyName);
                pmd.ComplexTraitAddCommand = InstancePropertyMetaData(addPropInfo, editableListAttr.AddCommandPropertyName, model,dependencyAttributesFound, parentAttributesFound, pmdRoot, depth);
                pmd.ComplexTraitDeleteCommand = InstancePropertyMetaData(deletePropInfo, editableListAttr.DeleteCommandPropertyName, model, dependencyAttributesFound, parentAttributesFound, pmdRoot, depth);
                pmd.ComplexTraitAddCommand.Editor = ViewType.Button;
                pmd.ComplexTraitDeleteCommand.Editor = ViewType.Button;
                model.Remove(pmd.ComplexTraitAddCommand);
                model.Remove(pmd.ComplexTraitDeleteCommand);
            }

            // The first registered attribute type found on the property, in dictionary enumeration
            // order, supplies the custom builder; if none matches, building fails with the
            // exception below.
            if (pmd.Editor == ViewType.Custom)
            {
                foreach (var viewBuilder in _ViewBuilders)
                {
                    var attrType = viewBuilder.Key;
                    var attr = prop.GetCustomAttribute(attrType);
                    if (attr != null)
                    {
                        pmd.CustomViewBuilder = viewBuilder.Value;
                        pmd.CustomViewAttribute = attr;
                        break;
                    }
                }
                if (pmd.CustomViewBuilder == null)
                    throw new NotImplementedException(
                        "When using the custom view type you must specify a custom attribute and view builder in CommonPCLTypeExtensions using AddViewAttributeHandler");
            }

            return pmd;
        }
        

		internal class Node
		{
		    public string Name;
		    public string DisplayName;
		    public List<string> ChildNodes;
            
		    public Node()
		    {
		        ChildNodes = new List<string>();
		    }
            public Node(string name)
            : this()
            {
                Name = name;
                DisplayName = name;
            }
            public Node(string name, string displayName)
            : this(name)
            {
                DisplayName = displayName;
            }
        }

		static void DetermineParentage(Dictionary<string, Node> tree, PropertyInfo prop, string propNamePath)
		{
			if (!tree.ContainsKey(propNamePath))
			{
				tree.Add(propNamePath, new Node(propNamePath, prop.DisplayName()));
			}
			else
			{
				tree[propNamePath].DisplayName = prop.DisplayName();
			}

			bool hasParent = false;
			var propParents = prop.PropertyParents();
			if (propParents != null)
			{
				hasParent = true;
				if (!tree.ContainsKey(propParents))
				{
					tree.Add(propParents, new Node(propParents));
				}
				tree[propParents].ChildNodes.Add(propNamePath);
			}

			if (!hasParent && propNamePath.CompareTo("Root") != 0)
			{
				tree["Root"].ChildNodes.Add(propNamePath);
			}
		}
        #endregion

        #region Interpert OM for Validation

        /// <summary>
        /// Stops at the first failing validator and reports only its message; issue is empty only
        /// when every validator passes.
        /// </summary>
        public static bool ValidateProperties(this object model, IEnumerable<PropertyMetaData> properties, out string issue)
        {
            var propsWithValidation = properties.Where(p => p.Validators.Any());

            foreach (var prop in propsWithValidation)
            {
                foreach (var validator in prop.Validators)
                {
                    object sourceModel;
                    PropertyInfo propProp;
                    if (prop is PropertyInstanceBase)
                    {
                        // The metadata object itself is the validation target, and prop.Property
                        // names a property on that object rather than a path from model.
                        sourceModel = prop; // This is used for list validation where the property value is the whole model
                        propProp = sourceModel.GetType().GetRuntimeProperty(prop.Property);
                    }
                    else
                    {
                        sourceModel = GetPathOwner(model, prop.Property, out propProp);
                    }
                    // MemberName is the last path segment's property name, for example "City" for
                    // "Address.City".
                    var context = new ValidationContext(sourceModel) {MemberName = propProp.Name};
                    var result = validator.GetValidationResult(propProp.GetValue(sourceModel), context);
                    bool valid = ValidationResult.Success == result;
                    if (!valid)
                    {
                        issue = BuildErrorMessage(validator, propProp.DisplayName());
                        return false;
                    }
                }
            }
            issue = "";
            return true;
        }

        /// <summary>
        /// Matches the validator's exact type, so a subclass of a handled attribute, or any other
        /// validator, throws NotImplementedException. Each handled branch replaces the attribute's
        /// ErrorMessage, except InvalidLookupSelectionAttribute, which keeps a non-empty one.
        /// </summary>
        public static string BuildErrorMessage(this ValidationAttribute validAttr, string propertyDisplayName)
        {
            Type validatorType = validAttr.GetType();
            var error = validAttr.ErrorMessage;
             
            if (validatorType == typeof(RangeAttribute))
            {
                var rangeAttr = (RangeAttribute) validAttr;
                string typeStr;
                if (rangeAttr.OperandType == typeof(int))
                {
                    typeStr = "whole number";
                }
                else if (rangeAttr.OperandType == typeof(decimal))
                {
                    typeStr = "real number";
                }  
                else if (rangeAttr.OperandType == typeof(long))
                {
                    typeStr = "whole number";
                }
                else if (rangeAttr.OperandType == typeof(short))
                {
                    typeStr = "whole number";
                }
                else if (rangeAttr.OperandType == typeof(byte))
                {
                    typeStr = "whole number";
                }
                else if (rangeAttr.OperandType == typeof(double))
                {
                    typeStr = "real number";
                }
                else if (rangeAttr.OperandType == typeof(DateTime))
                {
                    typeStr = "date";
                }
                else
                {
                    throw new NotImplementedException("Operand Type: " + rangeAttr.OperandType);
                }
                // Example: an int Range of 1 to 10 on "Age" gives "Age must be a whole number
                // between 1 and 10."
                error = string.Format("{0} must be a {1} between {2} and {3}.", propertyDisplayName, typeStr, rangeAttr.Minimum, rangeAttr.Maximum);
            }
            else if (validatorType == typeof(RequiredAttribute))
            {
                var requiredAttr = (RequiredAttribute) validAttr;
                error = propertyDisplayName + " is required";
                // Example: "Name" with AllowEmptyStrings false gives "Name is required and must
                // have at least one character."
                if (requiredAttr.AllowEmptyStrings)
                {
                    error += ".";
                } else
                {
                    error += " and must have at least one character.";
                }
            }
            else if (validatorType == typeof(StringLengthAttribute))
            {
                var strLenAttr = (StringLengthAttribute) validAttr;
                error = string.Format("{0} must be between {1} and {2} characters.", propertyDisplayName, strLenAttr.MinimumLength, strLenAttr.MaximumLength);
            }
            else if (validatorType == typeof(InvalidLookupSelectionAttribute))
            {
                if (validAttr.ErrorMessage.IsNullOrEmpty())
                {
                    error = propertyDisplayName + " selection is invalid, please select another option.";
                } else
                {
                    error = validAttr.ErrorMessage;
                }
            }
            else if (validatorType == typeof (ListValidationAttribute))
            {
                var listValAttr = (ListValidationAttribute) validAttr;
                error = listValAttr.ErrorString;
            }
            else
            {
                throw new NotImplementedException();
            }
            
            return error;
        }

        /// <summary>
        /// Walks every segment but the last, returning the object that owns the final property and
        /// that property's info. Example: "Address.City" returns model.Address with info for City;
        /// a single segment returns source itself. A null intermediate value throws on GetType.
        /// </summary>
        private static object GetPathOwner(object source, string path, out PropertyInfo info)
        {
            var parts = path.Split('.');
            info = source.GetType().GetRuntimeProperty(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                source = info.GetValue(source);
                info = source.GetType().GetRuntimeProperty(parts[i]);
            }
            return source;
        }

        #endregion
	}

    /// <summary>
    /// Validates a collection property entry by entry, succeeding when all entries are valid or
    /// when at least one is, depending on the chosen ValidationType.
    /// </summary>
    public class ListValidationAttribute : ValidationAttribute
    {
        public enum ValidationType
        {
            AllValid,
            AnyValid
        }
        private ValidationType Type { get; }

        public ListValidationAttribute(ValidationType type)
        {
            Type = type;
        }

        public override string FormatErrorMessage(string name)
        {
            return base.FormatErrorMessage(name);
        }

        /// <summary>
        /// Each entry builds its own view model and runs every validator on every validated
        /// property. A single failing validator marks that property, and so its entry, invalid; an
        /// entry is valid when none fails. An empty collection leaves both flags false, so AllValid
        /// succeeds and AnyValid fails.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The value must be enumerable; the cast throws for anything else.
            var collection = (System.Collections.IEnumerable) value;
            bool anyValid = false;
            bool anyInvalid = false;
            foreach (var validForGridView in collection)
            {   
                // Every entry builds a fresh view model from its runtime type, so entries of
                // different types are checked against their own attributes.
                var model = validForGridView.GetType().BuildModelForView();
                var propsWithValidation = model.Where(p => p.Validators.Any());
                bool entryValid = true;

                foreach (var prop in propsWithValidation)
                {
                    bool propValid = true;
                    foreach (var validator in prop.Validators)
                    {
                        // The context wraps the whole entry, not the owning object, and sets no
                        // MemberName.
                        var context = new ValidationContext(validForGridView);
                        var owner = GetPathOwner(validForGridView, prop.Property, out PropertyInfo propProp);
                        var result = validator.GetValidationResult(propProp.GetValue(owner), context);
                        bool valid = ValidationResult.Success == result;
                        if (!valid)
                        {
                            propValid = false;
                        }
                    }
                    if (!propValid)
                    {
                        entryValid = false;
                    }
                }
                if (entryValid)
                {
                    anyValid = true;
                }
                else
                {
                    anyInvalid = true;
                }
            }
            return GetValidationResult(anyInvalid, anyValid);
        }

        /// <summary>
        /// Same path walk as the other GetPathOwner: returns the owner of the last segment and that
        /// segment's PropertyInfo.
        /// </summary>
        private static object GetPathOwner(object source, string path, out PropertyInfo info)
        {
            var parts = path.Split('.');
            info = source.GetType().GetRuntimeProperty(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                source = info.GetValue(source);
                info = source.GetType().GetRuntimeProperty(parts[i]);
            }
            return source;
        }

        /// <summary>
        /// AllValid succeeds when no entry failed; AnyValid succeeds when at least one entry
        /// passed.
        /// </summary>
        ValidationResult GetValidationResult(bool anyPropertyInvalid, bool anyPropertyValid)
        {
            switch (Type)
            {
                case ValidationType.AllValid:
                    return (!anyPropertyInvalid) ? ValidationResult.Success : new ValidationResult("All entries must be valid.");
                case ValidationType.AnyValid:
                    return anyPropertyValid ? ValidationResult.Success : new ValidationResult("No valid entries found.");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns the same text as the failing results in GetValidationResult, and
        /// BuildErrorMessage uses it as this attribute's user message.
        /// </summary>
        public string ErrorString
        {
            get
            {

                switch (Type)
                {
                    case ValidationType.AllValid:
                        return "All entries must be valid.";
                    case ValidationType.AnyValid:
                        return "No valid entries found.";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
