namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Page-level properties. Every float defaults to 0 and each ID defaults to null.
    /// </summary>
    public class PageProperties : RplContainerRec
	{
		//3       0x3       PageProperties  RplRec  List of child records: 
		//1       0x1       ID      String
		//0       0x0       UniqueName      String
		//900     0x10      PageHeight      Float
		//901     0x11      PageWidth       Float
		//902     0x12      MarginTop       Float
		//903     0x13      MarginLeft      Float
		//905     0x14      MarginBottom    Float
		//904     0x15      MarginRight     Float
		//2201    0x17      Columns     Int32
		//2200    0x16      ColumnSpacing       Float
		//10      0x6       Style       RplRec       
		public const byte c_ID = 1;
		public const byte c_UniqueName = 0;
		public const byte c_PageHeight = 0x10;
		public const byte c_PageWidth = 0x11;
		public const byte c_MarginTop = 0x12;
		public const byte c_MarginLeft = 0x13;
		public const byte c_MarginBottom = 0x14;
		public const byte c_MarginRight = 0x15;
		/// <summary>
		/// Columns is 0x17 and ColumnSpacing is 0x16, the reverse of the order their names suggest.
		/// </summary>
		public const byte c_Columns = 0x17;
		public const byte c_ColumnSpacing = 0x16;
		public const byte c_Style = 0x06;

		public static readonly RecTable ChildTable;
		static PageProperties()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_ID, () => new StringRec(), null);
			ChildTable.Add(c_UniqueName, () => new StringRec(), null);
			ChildTable.Add(c_PageHeight, () => new FloatRec(), 0f);
			ChildTable.Add(c_PageWidth, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginTop, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginLeft, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginBottom, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginRight, () => new FloatRec(), 0f);
			ChildTable.Add(c_Columns, () => new Int32Rec(), 0);
			ChildTable.Add(c_ColumnSpacing, () => new FloatRec(), 0f);
			ChildTable.Add(c_Style, () => new Style(), null);
		}
		protected override RecTable Table
		{
			get { return ChildTable; }
		}
	}
}
