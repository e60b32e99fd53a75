/*
 * Holds an index, a level and a flags byte, read from a BiffReader or given directly, and writes
 * them as a four-byte RecordKind.f record: a UInt16, then two bytes.
 */
using System;

internal class SheetEntry
{
	#region fields

	internal ushort Index;
	internal byte Level;
	internal byte Flags;
	#endregion

	#region cntr

	internal SheetEntry(BiffReader reader)
	{
		this.Index = reader.ReadFlags();
		this.Level = reader.ReadByte();
		this.Flags = reader.ReadByte();
	}

	/// <summary>
	/// Values are truncated to 16 and 8 bits.
	/// </summary>
	internal SheetEntry(uint index, int level, int flags)
	{
		this.Index = (ushort)index;
		this.Level = (byte)level;
		this.Flags = (byte)flags;
	}
	#endregion

	#region public
	internal void Write(BiffWriter writer)
	{
		writer.BeginRecord(RecordKind.f);
		writer.WriteUInt16(this.Index);
		writer.WriteByte(this.Level);
		writer.WriteByte(this.Flags);
		writer.EndRecord();
	}
	#endregion
}
