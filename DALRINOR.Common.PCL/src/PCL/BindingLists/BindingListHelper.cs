/*
 * Builds BindingList collections of key/value pairs for data binding. It either reads two named
 * properties from each object of a list through reflection, or pairs the description text of
 * enumeration members with the members themselves. Both kinds of list follow the order of their
 * input and keep duplicates. The property version checks every argument and both properties before
 * it reads any object, so a bad name or type fails before any pair is built.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;


namespace DALRINOR.Common.PCL.BindingLists
{
	public static class BindingListHelper
    {
		/// <summary>
		/// Each property is looked up with GetRuntimeProperty, which also finds inherited public
		/// properties. Its declared type must equal TK or TV exactly, so a property of type int? is
		/// rejected with ArgumentException when TK is int, and so is a property of a derived type.
		/// An empty source list gives an empty BindingList.
		/// </summary>
		public static BindingList<KeyValuePair<TK, TV>> GenerateBindableList<T, TK, TV>(List<T> sourceObjects, string kPropertyName, string vPropertyName)
		{
			if (sourceObjects == null)
			{
				throw new ArgumentNullException("sourceObjects");
			}

			if (string.IsNullOrEmpty(kPropertyName))
			{
				throw new ArgumentNullException("kPropertyName");
			}

			if (string.IsNullOrEmpty(vPropertyName))
			{
				throw new ArgumentNullException("vPropertyName");
			}

			Type objType = typeof(T);

			PropertyInfo kProperty = objType.GetRuntimeProperty(kPropertyName);
			if (kProperty == null)
			{
				string message = string.Format("There is no '{0}' property found in the '{1}' Type", kPropertyName, objType.Name);
				throw new ArgumentException(message, "kPropertyName");
			}

			Type kType = typeof(TK);
			if (kProperty.PropertyType != kType)
			{
				string message = string.Format("The property '{0}' of the key-type '{1}' is of type '{2}', not '{1}'", kPropertyName, kType.Name, kProperty.PropertyType.Name);
				throw new ArgumentException(message, "kPropertyName");
			}
			
			PropertyInfo vProperty = objType.GetRuntimeProperty(vPropertyName);
			if (vProperty == null)
			{
				string message = string.Format("There is no '{0}' property found in the '{1}' Type", vPropertyName, objType.Name);
				throw new ArgumentException(message, "vPropertyName");
			}
			
			Type vType = typeof(TV);
			if (vProperty.PropertyType != vType)
			{
				string message = string.Format("The property '{0}' of the value-type '{1}' is of type '{2}', not '{1}'", vPropertyName, vType.Name, vProperty.PropertyType.Name);
				throw new ArgumentException(message, "vPropertyName");
			}

			BindingList<KeyValuePair<TK, TV>> KeyValuePairs = new BindingList<KeyValuePair<TK, TV>>();

			// Pairs are added in source order, and a null element makes GetValue throw for an
			// instance property.
			foreach (T obj in sourceObjects)
			{
				TK k = (TK)kProperty.GetValue(obj, null);
				TV value = (TV)vProperty.GetValue(obj, null);
				KeyValuePair<TK, TV> KeyValuePair = new KeyValuePair<TK, TV>(k, value);
				KeyValuePairs.Add(KeyValuePair);
			}

			return KeyValuePairs;
		}

		/// <summary>
		/// Generates a bindable 'enumeration' list of the descriptions and values of all members of the given enumeration.
		/// </summary>
		/// <returns></returns>
		/// <typeparam name="T">The type of the enumeration</typeparam>
		public static BindingList<KeyValuePair<string, T>> GenerateEnumerationDescriptionBindingList<T>() where T: struct //, enum constraint is not currently available!
		{
			Type enumType = typeof(T);

			// The struct constraint still admits types such as int, so the enumeration check is
			// made at run time and fails with InvalidEnumArgumentException.
			if (!enumType.GetTypeInfo().IsEnum)
			{
				throw new InvalidEnumArgumentException(string.Format("Type {0} is not an enumeration!", enumType.Name));
			}

			// Enum.GetValues returns every declared member ordered by value, and the overload
			// below turns each one into a description/value pair.
			T[] FlagsEnumerationList = (T[])Enum.GetValues(enumType);
			return GenerateEnumerationDescriptionBindingList<T>(FlagsEnumerationList);
		}
		
		/// <summary>
		/// The key of each pair is the text PortableUtils.GetEnumDescription gives for the member,
		/// and the value is the member itself. The list follows customList's order, so callers can
		/// choose a subset or an order of members. A null customList makes the foreach throw.
		/// </summary>
		public static BindingList<KeyValuePair<string, T>> GenerateEnumerationDescriptionBindingList<T>(T[] customList) where T : struct //, enum constraint is not currently available!
		{
			Type enumType = typeof(T);

			if (!enumType.GetTypeInfo().IsEnum)
			{
				throw new InvalidEnumArgumentException(string.Format("Type {0} is not an enumeration!", enumType.Name));
			}

			BindingList<KeyValuePair<string, T>> enumItems = new BindingList<KeyValuePair<string, T>>();
			foreach (T curr in customList)
			{
				string displayName = PortableUtils.GetEnumDescription<T>(curr);
				KeyValuePair<string, T> enumItem = new KeyValuePair<string, T>(displayName, curr);

				enumItems.Add(enumItem);
			}

			return enumItems;
		}
	}
}
