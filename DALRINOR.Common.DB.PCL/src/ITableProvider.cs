/*
 * Builds the table metadata for a property defined on a given type.
 */
using System;
using System.Reflection;

namespace DALRINOR.Common.DB.PCL
{
	public interface ITableProvider
	{
		TableAttribute BuildTable(Type typeWherePropertyIsDefined, PropertyInfo propertyInfo);
	}
}
