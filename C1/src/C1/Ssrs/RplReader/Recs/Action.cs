/*
 * Declares the child records an action may carry: five string values keyed by type byte. They are
 * held in one static table, and the container base class consults it through the overridden Table
 * property.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;
    using System;

    public class Action : RplContainerRec
    {
        //4       0x4       Label       String
        public const byte c_Label = 0x4;
        //6       0x6       Hyperlink       String
        public const byte c_Hyperlink = 0x6;
        //7       0x7       BookmarkLink        String
        public const byte c_BookmarkLink = 0x7;
        //8       0x8       DrillthroughId      String
        public const byte c_DrillthroughId = 0x8;
        //9       0x9       DrillthroughUrl     String
        public const byte c_DrillthroughUrl = 0x9;

        public static readonly RecTable ChildTable;

        /// <summary>
        /// The table is built once in the static constructor. Each lambda returns a new StringRec
        /// per call, so every occurrence of a child gets its own record.
        /// </summary>
        static Action()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_Label, () => new StringRec(), null);
            ChildTable.Add(c_Hyperlink, () => new StringRec(), null);
            ChildTable.Add(c_BookmarkLink, () => new StringRec(), null);
            ChildTable.Add(c_DrillthroughId, () => new StringRec(), null);
            ChildTable.Add(c_DrillthroughUrl, () => new StringRec(), null);
        }
        /// <summary>
        /// All Action instances share this one static table, so editing an entry changes parsing
        /// for every action.
        /// </summary>
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }
}
