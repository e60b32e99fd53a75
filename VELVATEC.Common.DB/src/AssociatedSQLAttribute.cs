using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VELVATEC.Common.DB
{
	/// <summary>
	/// Custom attribute to specify that a class property or ENUM field has an "associated SQL" string
	/// </summary>
	public class AssociatedSQLAttribute : Attribute
	{
		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="sql">Sets the SQL property</param>
		public AssociatedSQLAttribute(string sql)
		{
			this.SQL = sql;
		}

		/// <summary>
		/// Gets or sets the 'SQL' string which is an arbitrary SQL snippet
		/// </summary>
		public string SQL
		{
			get;
			set;
		}

		/// <summary>
		/// Returns any "Associated SQL" string for a class Property or ENUM field.
		/// </summary>
		/// <param name="fi">A <see cref="System.Reflection.MemberInfo"/> instance (e.g. from a PropertyInfo).</param>
		/// <returns>Returns the 'associated sql' string or null</returns>
		public static string GetAssociatedSQL(MemberInfo fi)
		{
			// Looks only at attributes declared directly on the member (inherit is false); a
			// member without the attribute yields null rather than an exception.
			AssociatedSQLAttribute attr = (AssociatedSQLAttribute)Attribute.GetCustomAttribute(fi, typeof(AssociatedSQLAttribute), false);
			if (attr != null)
			{
				return attr.SQL;
			}

			return null;
		}

		/// <summary>
		/// Returns a Dictionary of <see cref="System.Reflection.PropertyInfo"/> and their associated ('annotated') SQL Text values.
		/// </summary>
		/// <param name="obj">Specify an object instance to retrieve a type with (e.g. obj.GetType()</param>
		/// <returns>Returns a Dictionary where each Key is an instance of <see cref="System.Reflection.PropertyInfo"/> and associated Value is an instance of <see cref="System.String"/>.</returns>
		public static Dictionary<PropertyInfo, string> GetPropertyAssociatedSQL(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj", "Parameter 'obj' can not be null.");
			}
			Type objType = obj.GetType();
			// Every public property becomes a key, including those without the attribute, which
			// map to a null value.
			return objType.GetProperties().Select(x => new { Prop = x, SqlText = AssociatedSQLAttribute.GetAssociatedSQL(x) }).ToDictionary(k => k.Prop, v => v.SqlText);
		}

		/// <summary>
		/// Returns a Dictionary of <c>ENUM field</c> as Keys and their associated ('annotated') SQL Text values.
		/// </summary>
		/// <typeparam name="T">An Enum Type</typeparam>
		/// <returns>Returns a Dictionary where each Key is an 'ENUM field' and associated Value is an instance of <see cref="System.String"/>.</returns>
		public static Dictionary<T, string> GetEnumAssociatedSQL<T>() where T : struct
		{				
			var t = typeof(T);
			// The struct constraint cannot restrict T to enums, so a non-enum struct is rejected
			// at run time here.
			if (!t.IsEnum)
			{
				throw new InvalidOperationException("'" + t.Name + "' is not an enum type.");
			}

			// Public static fields of an enum are exactly its named members; two names sharing one
			// value would give duplicate keys and ToDictionary would throw.
			return t.GetFields(BindingFlags.Public | BindingFlags.Static)
					.Select(fi => new { EnumValue = (T)fi.GetValue(null), SqlText = AssociatedSQLAttribute.GetAssociatedSQL(fi) })
					.ToDictionary(k => k.EnumValue, v => v.SqlText);
		}
	}
}
