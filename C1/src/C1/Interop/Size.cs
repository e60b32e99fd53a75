using System;

namespace C1.Interop
{
    /// <summary>
    /// Double-precision size, as C1Shared.cs's Point adds and subtracts it and converts to it.
    /// Only the members Point uses.
    /// </summary>
    public struct Size
    {
        double widthValue;

        double heightValue;

        public double Width
        {
            get
            {
                return this.widthValue;
            }
            set
            {
                this.widthValue = value;
            }
        }

        public double Height
        {
            get
            {
                return this.heightValue;
            }
            set
            {
                this.heightValue = value;
            }
        }

        public Size(double width, double height)
        {
            this.widthValue = width;
            this.heightValue = height;
        }
    }
}
