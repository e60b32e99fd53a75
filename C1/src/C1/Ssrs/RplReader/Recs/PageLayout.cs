/*
 * Declares the children of a page layout record: page height and width and four margins as floats,
 * a Style record and a page name string. They are gathered in one static table that the container
 * base reads through Table.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;
    using System;

    public class PageLayout : RplContainerRec
    {
        //900     0x10    PageHeight  Float
        public const byte c_PageHeight = 0x10;
        //901     0x11    PageWidth   Float
        public const byte c_PageWidth = 0x11;
        //902     0x12    MarginTop   Float
        public const byte c_MarginTop = 0x12;
        //903     0x13    MarginLeft  Float
        public const byte c_MarginLeft = 0x13;
        /// <summary>
        /// Bottom margin is 0x14 and right margin 0x15, the same values PageProperties uses for
        /// these two margins.
        /// </summary>
        public const byte c_MarginRight = 0x15;
        public const byte c_MarginBottom = 0x14;
		//Only child
		//10      0x6	    Style
		public const byte c_Style = 0x06;
        //2209    0x30	PageName	String
        public const byte c_PageName= 0x30;

        public static readonly RecTable ChildTable;

        /// <summary>
        /// Float entries are paired with 0, the page name with an empty string and the style with
        /// null.
        /// </summary>
        static PageLayout()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_PageHeight, () => new FloatRec(), 0);
            ChildTable.Add(c_PageWidth, () => new FloatRec(), 0);
            ChildTable.Add(c_MarginTop, () => new FloatRec(), 0);
            ChildTable.Add(c_MarginLeft, () => new FloatRec(), 0);
            ChildTable.Add(c_MarginRight, () => new FloatRec(), 0);
            ChildTable.Add(c_MarginBottom, () => new FloatRec(), 0);
            ChildTable.Add(c_Style, () => new Style(), null);
            ChildTable.Add(c_PageName, () => new StringRec(), string.Empty);
        }
        protected override RecTable Table
        {
            get { return ChildTable; }
        }

    }
}
