/*
 * Extends IValueConverter with a pair that works only on strings: Convert turns any object into
 * text, and ConvertBack parses text into an object of the requested target type.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DALRINOR.Common.Extensions.PCL
{
    public interface IStringValueConverter : IValueConverter
    {
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Convert", Justification = "We don't want to use the VB Convert for all the converters.  It is specific for each type")]
        string Convert(object value);
        object ConvertBack(string value, Type targetType);
    }
}
