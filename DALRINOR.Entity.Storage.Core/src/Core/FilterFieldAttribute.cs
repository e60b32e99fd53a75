/*
 * A property attribute that holds filter metadata. IsFilterable is set only by the bool
 * constructor and is false otherwise. The format, type, table, source, name and description come
 * from the constructors or from named arguments.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
	[AttributeUsage(AttributeTargets.Property)]
	public class FilterFieldAttribute : Attribute
	{
		public FilterFieldFormatPCL FieldFormat { get; set; }
		public FilterFieldTypePCL FilterType { get; set; }

		public bool IsFilterable { get; }

		public FilterFieldAttribute(bool isFilterable)
		{
			IsFilterable = isFilterable;
		}

		public FilterFieldAttribute()
		{
		}

		public FilterFieldAttribute(FilterFieldFormatPCL fieldFormat, FilterFieldTypePCL filterType)
		{
			FieldFormat = fieldFormat;
			FilterType = filterType;
		}

		public string FieldTable { get; set; }
		public string RecordSource { get; set; }
		public string FieldName { get; set; }
		public string FieldDescription { get; set; }
	}
}
