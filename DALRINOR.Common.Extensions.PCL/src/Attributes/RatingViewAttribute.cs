using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// The range and step of a rating editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RatingViewAttribute : Attribute
    {
        public RatingViewAttribute(double minimum, double maximum, double step)
        {
            Minimum = minimum;
            Maximum = maximum;
            Step = step;
        }

        public double Minimum { get; }
        public double Maximum { get; }
        public double Step { get; }
    }
}
