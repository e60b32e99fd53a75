/*
 * Reads reflection metadata, mostly from attributes on properties, enum fields and types, and
 * turns it into display and behaviour settings: descriptions, names, abbreviations, ordering, view
 * kinds, visibility, lookup links and validation. Most lookups use the same two-step search: ask
 * for attributes declared directly on the member, and if none are found, repeat with inherit set
 * to true. The first element found wins, and a fixed default applies when neither search finds
 * anything. Several helpers build on each other: Description falls back to DisplayName, the
 * property-collection iterators filter with IsBrowsable and IsSetting, and the unit-property
 * finders rely on IsLookupValueProperty together with ParentAttribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DALRINOR.Common.Extensions.PCL
{
	public static class PropertyInfoExtensionMethods
	{
		public static string PropertyParents(this PropertyInfo propInfo)
		{
			// Stays null when neither lookup finds a ParentAttribute with a non-null Parent.
			string str = null;
			ParentAttribute[] attributeInfo = Attribute.GetCustomAttributes(propInfo, typeof(ParentAttribute), false) as ParentAttribute[];
			if (attributeInfo != null && attributeInfo.Count() != 0 && attributeInfo[0].Parent != null)
			{
				str = attributeInfo[0].Parent;
			}
			// This inherited lookup runs even when the direct one already found a value, and a
			// non-null Parent from it replaces that value.
			ParentAttribute[] parentAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(ParentAttribute), true) as ParentAttribute[];
			if (parentAttributeArray != null && parentAttributeArray.Count() != 0 && parentAttributeArray[0].Parent != null)
			{
				str = parentAttributeArray[0].Parent;
			}
			return str;
		}

		public static bool DisplayToUser(this PropertyInfo propInfo)
		{
			BrowsableAttribute[] browsableAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(BrowsableAttribute), false) as BrowsableAttribute[];
			if (browsableAttributeArray != null && browsableAttributeArray.Count() != 0)
			{
				return browsableAttributeArray[0].Browsable;
			}
			BrowsableAttribute[] browsableAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(BrowsableAttribute), true) as BrowsableAttribute[];
			if (browsableAttributeArray1 != null && browsableAttributeArray1.Count() != 0)
			{
				return browsableAttributeArray1[0].Browsable;
			}
			// Only reached when no BrowsableAttribute exists. A tabbed property is hidden here,
			// and a property without a TabbedAttribute is shown.
			TabbedAttribute[] tabbedAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(TabbedAttribute), false) as TabbedAttribute[];
			if (tabbedAttributeArray == null || tabbedAttributeArray.Count() == 0)
			{
				return true;
			}
			return !tabbedAttributeArray[0].IsTabbed;
		}

        public static string Description(this Enum enumValue, Type enumType)
        {
            // ToString yields the field name for a single defined value. An undefined or combined
            // value yields text that matches no field, so that text is returned as is.
            var enumString = enumValue.ToString();
            var fieldInfo = enumType.GetRuntimeField(enumString);
            if (fieldInfo == null)
                return enumString;

            // Resolves to the MemberInfo overload, which returns the field name when there is no
            // DescriptionAttribute. The result then equals enumString anyway.
            var descr =Description(fieldInfo);
            if (!descr.IsNullOrEmpty())
                return descr;

            return enumString;
        }

		public static string Description(this MemberInfo info)
		{
			DescriptionAttribute[] descriptionAttributeArray = Attribute.GetCustomAttributes(info, typeof(DescriptionAttribute), false) as DescriptionAttribute[];
			if (descriptionAttributeArray != null && descriptionAttributeArray.Count() != 0)
			{
				return descriptionAttributeArray[0].Description;
			}
			DescriptionAttribute[] descriptionAttributeArray1 = Attribute.GetCustomAttributes(info, typeof(DescriptionAttribute), true) as DescriptionAttribute[];
			if (descriptionAttributeArray1 != null && descriptionAttributeArray1.Count() != 0)
			{
				return descriptionAttributeArray1[0].Description;
			}
			return info.Name;
		}

		public static string Description(this PropertyInfo propInfo)
		{
			var info = propInfo as MemberInfo;
			var descr = info.Description();
			// A result equal to the name means no usable description was found, so the display
			// name is used instead. A DescriptionAttribute whose text is exactly the property name
			// takes the same route.
			if (descr == info.Name)
				descr = propInfo.DisplayName();
			return descr;
		}

		public static ViewType ViewType(this PropertyInfo propInfo)
		{
			ViewAttribute[] viewAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(ViewAttribute), false) as ViewAttribute[];
			if (viewAttributeArray != null && viewAttributeArray.Count() != 0)
			{
				return viewAttributeArray[0].View;
			}
			ViewAttribute[] viewAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(ViewAttribute), true) as ViewAttribute[];
			if (viewAttributeArray1 != null && viewAttributeArray1.Count() != 0)
			{
				return viewAttributeArray1[0].View;
			}
			return DALRINOR.Common.Extensions.PCL.ViewType.Entry;
		}

		public static ViewAttribute GetViewType(this PropertyInfo propInfo)
		{
			ViewAttribute[] viewAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(ViewAttribute), false) as ViewAttribute[];
			if (viewAttributeArray != null && viewAttributeArray.Count() != 0)
			{
				return viewAttributeArray[0];
			}
			ViewAttribute[] viewAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(ViewAttribute), true) as ViewAttribute[];
			if (viewAttributeArray1 != null && viewAttributeArray1.Count() != 0)
			{
				return viewAttributeArray1[0];
			}
			// A new default attribute is built on each call. Callers that change it do not affect
			// other properties.
			return new ViewAttribute(DALRINOR.Common.Extensions.PCL.ViewType.Entry, PropertyGridAppendRule.Vertical, 3d);
		}

		public static bool ShowCollectionForm(this PropertyInfo propInfo)
		{
			ViewFormAttribute[] viewFormAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(ViewFormAttribute), false) as ViewFormAttribute[];
			if (viewFormAttributeArray != null && viewFormAttributeArray.Length != 0)
			{
				return viewFormAttributeArray[0].Show;
			}
			ViewFormAttribute[] viewFormAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(ViewFormAttribute), true) as ViewFormAttribute[];
			if (viewFormAttributeArray1 != null && viewFormAttributeArray1.Length != 0)
			{
				return viewFormAttributeArray1[0].Show;
			}
			return true;
		}

		public static int Order(this PropertyInfo propInfo)
		{
			DisplayAttribute[] displayAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(DisplayAttribute), false) as DisplayAttribute[];
			if (displayAttributeArray != null && displayAttributeArray.Length != 0)
			{
				return displayAttributeArray[0].Order;
			}
			DisplayAttribute[] displayAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(DisplayAttribute), true) as DisplayAttribute[];
			if (displayAttributeArray1 != null && displayAttributeArray1.Length != 0)
			{
				return displayAttributeArray1[0].Order;
			}
			// Properties without a DisplayAttribute get int.MaxValue, so an ascending sort on
			// Order puts them after every ordered property.
			return int.MaxValue;
		}

		public static UniqueAttribute UniqueAttribute(this PropertyInfo propInfo)
		{
			// A single inherited lookup. It returns null when the attribute is absent.
			return Attribute.GetCustomAttribute(propInfo, typeof(UniqueAttribute), true) as UniqueAttribute;
		}

		public static string DisplayName(this PropertyInfo propInfo)
		{
			DisplayNameAttribute[] displayNameAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(DisplayNameAttribute), false) as DisplayNameAttribute[];
			if (displayNameAttributeArray != null && displayNameAttributeArray.Count() != 0)
			{
				return displayNameAttributeArray[0].DisplayName;
			}
			DisplayNameAttribute[] displayNameAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
			if (displayNameAttributeArray1 != null && displayNameAttributeArray1.Count() != 0)
			{
				return displayNameAttributeArray1[0].DisplayName;
			}
			// The fallback is the property name with its camel case split, not the raw name.
			return propInfo.Name.SplitCamelCase();
		}

		public static string Abbreviation(this PropertyInfo propInfo)
		{
			AbbreviationAttribute[] abbreviationAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(AbbreviationAttribute), false) as AbbreviationAttribute[];
			if (abbreviationAttributeArray != null && abbreviationAttributeArray.Count() != 0)
			{
				return abbreviationAttributeArray[0].Abbreviation;
			}
			AbbreviationAttribute[] abbreviationAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(AbbreviationAttribute), true) as AbbreviationAttribute[];
			if (abbreviationAttributeArray1 != null && abbreviationAttributeArray1.Count() != 0)
			{
				return abbreviationAttributeArray1[0].Abbreviation;
			}
			// Names of up to four characters are kept whole. Longer names become their first three
			// characters plus a dot, e.g. "Speed" gives "Spe." and "Rate" stays "Rate".
			if (propInfo.Name.Length <= 4)
			{
				return propInfo.Name;
			}
			return propInfo.Name.Substring(0, 3) + ".";
		}

		public static bool HasUnitsProperty(this PropertyInfo propInfo, Type type, out PropertyInfo lookupProperty)
		{
			// GetRuntimeProperties includes inherited and non-public properties, so any of them
			// can be matched.
			PropertyInfo[] runtimeProperty = type.GetRuntimeProperties().ToArray<PropertyInfo>();
			for (int i = 0; i < runtimeProperty.Length; i++)
			{
				PropertyInfo propertyInfo = runtimeProperty[i];
				LookupPropertyAttribute lookupPropertyAttribute = null;
				if (propertyInfo.IsLookupValueProperty(out lookupPropertyAttribute))
				{
					ParentAttribute customAttribute = propertyInfo.GetCustomAttribute<ParentAttribute>();
					// This is a substring test, so a Parent of "MaxSpeed" also matches a property
					// named "Speed". The first match in enumeration order is returned.
					if (customAttribute != null && customAttribute.Parent.Contains(propInfo.Name))
					{
						lookupProperty = propertyInfo;
						return true;
					}
				}
			}
			lookupProperty = null;
			return false;
		}

		public static bool HasUnitProperties(this PropertyInfo propInfo, Type type, out List<PropertyInfo> lookupProperties)
		{
			lookupProperties = new List<PropertyInfo>();
			// Keys use Attribute's value-based equality. A second lookup property whose
			// ParentAttribute has identical field values is traced and dropped rather than added.
			Dictionary<ParentAttribute, PropertyInfo> parentAttributes = new Dictionary<ParentAttribute, PropertyInfo>();
			foreach (PropertyInfo runtimeProperty in type.GetRuntimeProperties())
			{
				LookupPropertyAttribute lookupPropertyAttribute = null;
				if (runtimeProperty.IsLookupValueProperty(out lookupPropertyAttribute))
				{
					ParentAttribute parentAttribute = runtimeProperty.GetCustomAttribute<ParentAttribute>();
					// Unlike HasUnitsProperty, the Parent must equal the property name exactly.
					if (parentAttribute != null && parentAttribute.Parent == propInfo.Name)
					{
						if (!parentAttributes.ContainsKey(parentAttribute))
						{
							parentAttributes.Add(parentAttribute, runtimeProperty);
						}
						else
						{
							Trace.WriteLine("Found second parent attribute ");
						}
					}
				}
			}
			// The matches are returned in ascending ParentAttribute.Index order, so Index decides
			// unit order regardless of declaration order.
			lookupProperties.AddRange(
				from kv in 
				from kvp in parentAttributes
				orderby kvp.Key.Index
				select kvp
				select kv.Value);
			return lookupProperties.Any<PropertyInfo>();
		}

		public static bool IncludeInBriefList(this PropertyInfo propInfo)
		{
			// Only attributes declared directly are read. A missing attribute means false.
			IncludeInBriefListAttribute[] includeInBriefListAttributeArray = propInfo.GetCustomAttributes(typeof(IncludeInBriefListAttribute), false) as IncludeInBriefListAttribute[];
			return 

				(includeInBriefListAttributeArray != null && includeInBriefListAttributeArray.Count() != 0 && includeInBriefListAttributeArray[0].IncludeInBriefList);
		}

		public static bool IsLookupValueProperty(this PropertyInfo propInfo, out LookupPropertyAttribute attribute)
		{
			LookupPropertyAttribute[] attributeInfo = Attribute.GetCustomAttributes(propInfo, typeof(LookupPropertyAttribute), false) as LookupPropertyAttribute[];
			if (attributeInfo != null && attributeInfo.Count() != 0)
			{
				attribute = attributeInfo[0];
				return true;
			}
			LookupPropertyAttribute[] lookupPropertyAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(LookupPropertyAttribute), true) as LookupPropertyAttribute[];
			if (lookupPropertyAttributeArray != null && lookupPropertyAttributeArray.Count() != 0)
			{
				attribute = lookupPropertyAttributeArray[0];
				return true;
			}
			// The out value is null whenever false is returned, so callers must test the result
			// before using it.
			attribute = null;
			return false;
		}

		public static bool IsPropertyWithSubProperties(this PropertyInfo propInfo, out List<DisplaySubPropertyAttribute> attributes)
		{
			DisplaySubPropertyAttribute[] attributeInfo = Attribute.GetCustomAttributes(propInfo, typeof(DisplaySubPropertyAttribute), false) as DisplaySubPropertyAttribute[];
			if (attributeInfo != null && attributeInfo.Count() != 0)
			{
				// Every matching attribute is returned, not just the first, because a property can
				// carry several sub-property declarations.
				attributes = attributeInfo.ToList<DisplaySubPropertyAttribute>();
				return true;
			}
			DisplaySubPropertyAttribute[] displaySubPropertyAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(DisplaySubPropertyAttribute), true) as DisplaySubPropertyAttribute[];
			if (displaySubPropertyAttributeArray != null && displaySubPropertyAttributeArray.Count() != 0)
			{
				attributes = displaySubPropertyAttributeArray.ToList<DisplaySubPropertyAttribute>();
				return true;
			}
			// The list is null rather than empty when nothing is found.
			attributes = null;
			return false;
		}

		public static bool IsSelectableTableColumnProperty(
            this PropertyInfo propInfo, 
            out List<SelectableTableColumnsAttribute> attributes)
		{
            // Follows the same direct-then-inherited search as IsPropertyWithSubProperties. Each
            // attribute found at the winning level is returned as a list.
            var attributeInfo = Attribute.GetCustomAttributes(
                propInfo, 
                typeof(SelectableTableColumnsAttribute), false) 
                as SelectableTableColumnsAttribute[];
			if (attributeInfo != null && attributeInfo.Count() != 0)
			{
				attributes = attributeInfo.ToList<SelectableTableColumnsAttribute>();
				return true;
			}
			var itemAttributes = Attribute.GetCustomAttributes(
                propInfo, 
                typeof(SelectableTableColumnsAttribute), true) 
                as SelectableTableColumnsAttribute[];
			if (itemAttributes != null && itemAttributes.Count() != 0)
			{
				attributes = itemAttributes.ToList<SelectableTableColumnsAttribute>();
                return true;
			}
			attributes = null;
			return false;
		}

		public static string Filter(this PropertyInfo propInfo)
		{
			FilterAttribute[] filterAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(FilterAttribute), false) as FilterAttribute[];
			if (filterAttributeArray != null && filterAttributeArray.Count() != 0)
			{
				return filterAttributeArray[0].CustomFilter;
			}
			FilterAttribute[] filterAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(FilterAttribute), true) as FilterAttribute[];
			if (filterAttributeArray1 != null && filterAttributeArray1.Count() != 0)
			{
				return filterAttributeArray1[0].CustomFilter;
			}
			// Returns an empty string rather than null, so callers can use the result without a
			// null check.
			return "";
		}

		public static MattersAttribute Matters(this PropertyInfo propInfo)
		{
			MattersAttribute[] mattersAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(MattersAttribute), false) as MattersAttribute[];
			if (mattersAttributeArray != null && mattersAttributeArray.Count() != 0)
			{
				return mattersAttributeArray[0];
			}
			MattersAttribute[] mattersAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(MattersAttribute), true) as MattersAttribute[];
			if (mattersAttributeArray1 != null && mattersAttributeArray1.Count() != 0)
			{
				return mattersAttributeArray1[0];
			}
			// Callers receive the whole attribute, or null when it is absent.
			return null;
		}

		public static string TypeInformationLabel(this Type typeInfo)
		{
			string str = typeInfo.DisplayName();
			// A substring check, e.g. "Vehicle" becomes "Vehicle Information", while "Vehicle
			// Information" is left unchanged.
			if (!str.Contains("Information"))
			{
				str = str + " Information";
			}
			return str;
		}

		public static string TypeDefaultsLabel(this Type typeInfo)
		{
			string str = typeInfo.DisplayName();
			// Works like TypeInformationLabel: the suffix is added only when "Defaults" does not
			// already appear in the name.
			if (!str.Contains("Defaults"))
			{
				str = str + " Defaults";
			}
			return str;
		}

		public static string DisplayName(this Type typeInfo)
		{
			// GetTypeInfo picks the more specific TypeInfo overload below.
			return typeInfo.GetTypeInfo().DisplayName();
		}

		public static string DisplayName(this TypeInfo typeInfo)
		{
			// TypeInfo derives from Type, so without the cast this call would bind back to the
			// TypeInfo overload and recurse. The cast forces the MemberInfo version.
			return ((MemberInfo)typeInfo).DisplayName();
		}

		public static string DisplayName(this MemberInfo type)
		{
			DisplayNameAttribute[] displayNameAttributeArray = type.GetCustomAttributes(typeof(DisplayNameAttribute), false) as DisplayNameAttribute[];
			if (displayNameAttributeArray != null && displayNameAttributeArray.Count() != 0)
			{
				return displayNameAttributeArray[0].DisplayName;
			}
			DisplayNameAttribute[] displayNameAttributeArray1 = type.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
			if (displayNameAttributeArray1 != null && displayNameAttributeArray1.Count() != 0)
			{
				return displayNameAttributeArray1[0].DisplayName;
			}
			// For types and other members the fallback is the plain name, without the camel-case
			// split used for properties.
			return type.Name;
		}

		public static IEnumerable<PropertyInfo> GetSettingProperties(this Type type)
		{
			// The iterator is lazy: properties are filtered only as the caller enumerates them.
			foreach (PropertyInfo runtimeProperty in type.GetRuntimeProperties())
			{
				if (runtimeProperty.IsSetting())
				{
					yield return runtimeProperty;
				}
			}
		}

		public static bool IsSetting(this PropertyInfo propInfo, out SettingAttribute attribute)
		{
			attribute = null;
			SettingAttribute[] attributeInfo = Attribute.GetCustomAttributes(propInfo, typeof(SettingAttribute), false) as SettingAttribute[];
			if (attributeInfo != null && attributeInfo.Count() != 0)
			{
				attribute = attributeInfo[0];
				// An attribute can be present with IsSetting false. The attribute is still
				// returned through the out parameter, but the result is false.
				return attribute.IsSetting;
			}
			SettingAttribute[] settingAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(SettingAttribute), true) as SettingAttribute[];
			if (settingAttributeArray != null && settingAttributeArray.Count() != 0)
			{
				attribute = settingAttributeArray[0];
				return attribute.IsSetting;
			}
			return false;
		}

		public static bool IsSetting(this PropertyInfo propInfo)
		{
			SettingAttribute settingAttribute;
			return propInfo.IsSetting(out settingAttribute);
		}

		public static IEnumerable<PropertyInfo> GetBrowsableProperties(this Type type)
		{
			// Only properties whose getter is public are considered.
			foreach (PropertyInfo runtimeProperty in 
				from pi in type.GetRuntimeProperties()
				where pi.GetMethod.IsPublic
				select pi)
			{
				// Indexers are excluded because they have index parameters and cannot be read as
				// plain values.
				if (runtimeProperty.IsBrowsable() && runtimeProperty.GetIndexParameters().Length == 0)
				{
					yield return runtimeProperty;
				}
			}
		}

		public static bool IsBrowsable(this PropertyInfo propInfo)
		{
			// These two names are rejected before any attribute is read, so even [Browsable(true)]
			// cannot make them browsable.
			if (propInfo.Name == "IsSelected" || propInfo.Name == "IsSelectedOnMap")
			{
				return false;
			}
			BrowsableAttribute[] browsableAttributeArray = Attribute.GetCustomAttributes(propInfo, typeof(BrowsableAttribute), false) as BrowsableAttribute[];
			if (browsableAttributeArray != null && browsableAttributeArray.Count() != 0)
			{
				return browsableAttributeArray[0].Browsable;
			}
			BrowsableAttribute[] browsableAttributeArray1 = Attribute.GetCustomAttributes(propInfo, typeof(BrowsableAttribute), true) as BrowsableAttribute[];
			if (browsableAttributeArray1 != null && browsableAttributeArray1.Count() != 0)
			{
				return browsableAttributeArray1[0].Browsable;
			}
			// Without a BrowsableAttribute, visibility follows the getter's accessibility.
			if (propInfo.GetMethod.IsPrivate)
			{
				return false;
			}
			return true;
		}

		public static bool IsReadOnly(this PropertyInfo propInfo)
		{
			ReadOnlyAttribute readOnlyAttribute = null;
			ReadOnlyAttribute[] attributeInfo = Attribute.GetCustomAttributes(propInfo, typeof(ReadOnlyAttribute), false) as ReadOnlyAttribute[];
			// Only attributes declared directly are read. A missing attribute means the property
			// is editable.
			if (attributeInfo == null || attributeInfo.Count() == 0)
			{
				return false;
			}
			readOnlyAttribute = attributeInfo[0];
			return readOnlyAttribute.ReadOnly;
		}

		public static ValidationAttribute[] ValidationAttributes(this PropertyInfo propInfo)
		{
			// The lookup also matches subclasses of ValidationAttribute, so every concrete
			// validation attribute declared directly on the property is returned.
			return Attribute.GetCustomAttributes(propInfo, typeof(ValidationAttribute), false) as ValidationAttribute[];
		}

		public static bool HasAttribute<T>(this PropertyInfo propInfo)
		{
			T[] tArrays = Attribute.GetCustomAttributes(propInfo, typeof(T), false) as T[];
			// Only attributes declared directly count. Inherited ones are ignored here.
			return tArrays.Any<T>();
		}

		public static bool Is<T>(this PropertyInfo propInfo, Expression<Func<T, bool>> lambda, bool defaultReturn)
		{
			// A bool shortcut for AttributeValue, e.g. Is<ViewFormAttribute>(a => a.Show, true).
			return propInfo.AttributeValue<T, bool>(lambda, defaultReturn);
		}

		public static TRet AttributeValue<T, TRet>(this PropertyInfo propInfo, Expression<Func<T, TRet>> lambda, TRet defaultReturn)
		{
			// The lambda body must be a plain property access on the attribute, such as a =>
			// a.Show. The accessed property is then read from the found attribute by reflection.
			MemberExpression body = lambda.Body as MemberExpression;
			PropertyInfo member = body.Member as PropertyInfo;
			T[] tArrays = Attribute.GetCustomAttributes(propInfo, typeof(T), false) as T[];
			if (tArrays != null && tArrays.Count() != 0)
			{
				T t = tArrays[0];
				return (TRet)member.GetValue(t);
			}
			T[] tArrays1 = Attribute.GetCustomAttributes(propInfo, typeof(T), true) as T[];
			if (tArrays1 == null || tArrays1.Count() == 0)
			{
				// The default is used only when neither the direct nor the inherited lookup finds
				// an attribute of type T.
				return defaultReturn;
			}
			T t1 = tArrays1[0];
			return (TRet)member.GetValue(t1);
		}

		public static PropertyInfo PropertyInfo<T>(this Type type, Expression<Func<T, object>> lambda)
		{
			// The body must be a bare member access. A value-typed property converted to object is
			// wrapped in a conversion node, so it does not appear here as a MemberExpression.
			MemberExpression body = lambda.Body as MemberExpression;
			return body.Member as PropertyInfo;
		}

		public static T GetEnumAttribute<T, TArg>(this TArg arg) 
			where T : System.Attribute where TArg : struct
		{
			Type argType = arg.GetType();
			// The enum value's name locates its field. Undefined or combined values match no
			// field, and default(T) is returned.
			FieldInfo fieldInfo = argType.GetRuntimeField(arg.ToString());
			if (fieldInfo != default(FieldInfo))
            {
                // GetCustomAttribute gives null when the field lacks an attribute of type T.
                return (T)fieldInfo.GetCustomAttribute(typeof(T));
            }
			return default(T);
		}
	}
}
