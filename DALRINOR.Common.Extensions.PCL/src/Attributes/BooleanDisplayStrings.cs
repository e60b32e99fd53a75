using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// The words shown for true and false of a boolean property, and whether it is shown as a
    /// check box.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BooleanDisplayStrings : Attribute
    {
        public BooleanDisplayStrings(string trueString, string falseString, bool isCheckBox = false)
        {
            True = trueString;
            False = falseString;
            IsCheckBox = isCheckBox;
        }

        public string True { get; }
        public string False { get; }
        public bool IsCheckBox { get; }
    }
}
