/*
 * Property attribute that carries filter metadata: source table, record source, field name,
 * description, format and filter type.
 */
using System;

namespace DALRINOR.Common.PCL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class FilterFieldAttribute : Attribute
    {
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
        public FilterFieldFormatPCL FieldFormat { get; set; }
        public FilterFieldTypePCL FilterType { get; set; }
        /// <summary>
        /// IsFilterable has no setter, so only the bool constructor can make it true; the other two
        /// constructors leave it false.
        /// </summary>
        public bool IsFilterable { get; }
    }
}
