/*
 * Adds two header flags, print on first page and print between sections, to the section-properties
 * table as EnumRec<ByteBool> paired with ByteBool.False. SharedTable returns this combined table,
 * and the inherited NonSharedTable reuses it.
 */
using System;
using System.Collections.Generic;

namespace C1.Ssrs.RplReader.Recs
{
    // RPL Reference 09/26/2007 
    // List of immediate child records of PageHeaderElement 
    //  Record Type     Description 
    //  1       ElementID   String 
    //  6       Style       RplRec 
    //  44      PrintOnFirstPage    ByteBool 
    //  47      PrintBetweenSections    ByteBool 

    public class PageHeaderElementProperties : SectionElementProperties
    {
        public const byte c_PrintOnFirstPage = 44;
        public const byte c_PrintBetweenSections = 47;
        public static readonly RecTable ChildTable;
        /// <summary>
        /// Accessing the base class's static m_Table triggers its static constructor before the
        /// merge, so the shared entries are filled when they are added here.
        /// </summary>
        static PageHeaderElementProperties()
        {
            ChildTable = new RecTable();
            ChildTable.Add(SectionElementProperties.m_Table);
            ChildTable.Add(c_PrintOnFirstPage, () => new EnumRec<ByteBool>(), ByteBool.False);
            ChildTable.Add(c_PrintBetweenSections, () => new EnumRec<ByteBool>(), ByteBool.False);
        }

        protected override ElementProperties CreateSame()
        {
            return new PageHeaderElementProperties();
        }
        protected override RecTable SharedTable
        {
            get { return ChildTable; }
        }
    }
}
