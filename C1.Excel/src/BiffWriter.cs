/*
 * Assembles records: BeginRecord opens a fresh in-memory buffer, and the Write methods append
 * little-endian values to it. EndRecord sends the type code, the 16-bit body length and the body
 * to Output, then drops the buffer. Write calls therefore belong between BeginRecord and
 * EndRecord. Long arrays and strings are split, ending the record and continuing in RecordKind.i
 * records.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using C1.Excel;

internal class BiffWriter
{
	#region fields

	internal Stream Output;

	/// <summary>
	/// Writes to a cached memory stream containing output of the current record
	/// </summary>
	internal BinaryWriter Writer;
	internal ushort TypeCode;
	internal long ProgressInterval;
	private ProgressEventHandler progressHandler;
	internal event ProgressEventHandler Progress
	{
		add
		{
			ProgressEventHandler eq, tmp;
			eq = progressHandler;
			do
			{
				tmp = eq;
				var combined = (ProgressEventHandler)System.Delegate.Combine(tmp, value);
				eq = System.Threading.Interlocked.CompareExchange(ref progressHandler, combined, tmp);
			} while (eq != tmp);
		}
		remove
		{
			ProgressEventHandler eq, tmp;
			eq = progressHandler;
			do
			{
				tmp = eq;
				var removed = (ProgressEventHandler)System.Delegate.Remove(tmp, value);
				eq = System.Threading.Interlocked.CompareExchange(ref progressHandler, removed, tmp);
			} while (eq != tmp);
		}
	}
	#endregion

	#region ctor

	internal BiffWriter(Stream s, long interval = -1)
	{
		this.ProgressInterval = interval;
		this.Output = s;
	}
	#endregion

	#region public

	internal void BeginRecord(RecordKind rid)
	{
		MemoryStream ms = new MemoryStream();
		this.Writer = new BinaryWriter(ms);
		this.TypeCode = (ushort)rid;
	}

	internal void EndRecord()
	{
		var ms = Writer.BaseStream as MemoryStream;
		var array = ms.ToArray();
		this.Output.WriteByte((byte)(this.TypeCode & 0xFF));
		this.Output.WriteByte((byte)(this.TypeCode >> 8));
		this.Output.WriteByte((byte)(array.Length & 0xFF));
		this.Output.WriteByte((byte)(array.Length >> 8));
		this.Output.Write(array, 0, array.Length);
		this.Writer = null;
		ms.Dispose();
		if(this.progressHandler != null)
		{
			// With no positive interval the limit is set 16384 bytes past the current position, so
			// handlers always get a limit ahead of Position.
			var h = this.ProgressInterval;
			if (h <= 0)
				h = this.Output.Position + 16384;
			this.progressHandler(this, new StreamProgressEventArgs(this.Output.Position, h));
		}
	}

	internal void WriteByte(byte v)
	{
		this.Writer.Write(v);
	}

	internal void WriteBytes(byte[] bytes)
	{
		this.Writer.Write(bytes);
	}
	internal void WriteBytesRange(byte[] array, int offset, int count)
	{
		this.Writer.Write(array, offset, count);
	}

	internal void WriteInt16(short v)
	{
		this.Writer.Write(v);
	}

	internal void WriteInt32(int v)
	{
		this.Writer.Write(v);
	}

	internal void WriteUInt16(ushort v)
	{
		this.Writer.Write(v);
	}

	internal void WriteUInt32(uint v)
	{
		this.Writer.Write(v);
	}

	internal void WriteDouble(double v)
	{
		this.Writer.Write(v);
	}

	internal void WriteString(string s)
	{
		this.WriteStringCore(null, s, false);
	}

	internal void WriteUnicodeString(string s)
	{
		this.WriteStringCore(null, s, true);
	}

	internal void WriteFormattedText(C1XLBook book, object s)
	{
		this.WriteStringCore(book, s, false);
	}

	/// <summary>
	/// Fills records with up to 8224 - offset bytes each, continuing in RecordKind.i records; the
	/// first piece is adjusted by 8 minus the bytes already buffered. Example: 20000 bytes, offset
	/// 8 and 8 buffered give pieces of 8216, 8216 and 3568.
	/// </summary>
	internal void WriteContinued(byte[] array, int offset)
	{
		int num = 8224 - offset;
		int num2 = 0;
		while (num2 < array.Length)
		{
			int num3 = Math.Min(array.Length - num2, num);
			if (num2 > 0)
			{
				this.EndRecord();
				this.BeginRecord(RecordKind.i);
			}
			else
				num3 += 8 - (int)this.Writer.BaseStream.Position;
			this.Writer.Write(array, num2, num3);
			num2 += num3;
		}
	}

	/// <summary>
	/// Accepts FormattedText (text from o, runs from m) or a plain string, capped at 32767
	/// characters.
	/// </summary>
	private void WriteStringCore(C1XLBook book, object s, bool byteLength)
	{
		string value;
		var dictFormatRuns = new Dictionary<int, int>();
		FormattedText flds = s as FormattedText;
		if (flds != null)
		{
			value = flds.o;
			dictFormatRuns = flds.m;
			if (value.Length == 0)
				s = " ";
		}
		else
			value = s as string;
		if (value.Length > 32767)
			value = value.Substring(0, 32767);
		bool flag;
		byte[] array = GetStringBytes(value, false, out flag);
		int num = array.Length + 1 + ((array.Length > 0)
			? ((!byteLength) ? 2 : 1)
			: 0);
		// If the count, flags byte and characters would take the buffered record past 8214 bytes,
		// a new record is started first. For example, at 8205 bytes a 10-character single-byte
		// string needs 13 more and moves on.
		if ((int)this.Writer.BaseStream.Length + num > 8214)
		{
			this.EndRecord();
			this.BeginRecord(RecordKind.i);
		}
		if (byteLength)
			this.Writer.Write((byte)value.Length);
		else
			this.Writer.Write((short)value.Length);
		int num2 = 8214;
		int num3 = 0;
		// Slices of up to 8214 bytes; each slice after the first opens a RecordKind.i record and
		// repeats the flags byte and run count. Bit 0 marks two-byte characters, bit 3 runs.
		while (num3 < array.Length)
		{
			if (num3 > 0)
			{
				this.EndRecord();
				this.BeginRecord(RecordKind.i);
			}

			int num4 = Math.Min(num2, array.Length - num3);
			var flags = (byte)(flag ? 0 : 1);
			if (dictFormatRuns.Count > 0) flags |= 0x8;
			this.Writer.Write(flags);
			if (dictFormatRuns.Count > 0)
				Writer.Write((ushort)dictFormatRuns.Count);
			Writer.Write(array, num3, num4);
			num3 += num2;
		}
		if (dictFormatRuns.Count > 0)
			foreach(int i in dictFormatRuns.Keys)
			{
				Writer.Write((ushort)i);
				Writer.Write((ushort)dictFormatRuns[i]);
			}
	}

	/// <summary>
	/// Returns one byte per character when every UTF-16 unit is 0 to 255, setting singleByte;
	/// otherwise, or with forceUnicode, the UTF-16LE bytes. "é" stays one byte, "€" forces UTF-16.
	/// </summary>
	private static byte[] GetStringBytes(string text, bool forceUnicode, out bool singleByte)
	{
		byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
		byte[] array = new byte[text.Length];
		for (int i = 0; i < text.Length; i++)
			array[i] = (byte)text[i];
		singleByte = false;
		if (!forceUnicode && bytes.Length == 2 * array.Length)
		{
			singleByte = true;
			for (int j = 0; j < array.Length; j++)
			{
				if (bytes[2 * j] != array[j] || bytes[2 * j + 1] != 0)
				{
					singleByte = false;
					break;
				}
			}
		}
		return singleByte ? array : bytes;
	}

	/// <summary>
	/// Returns true when GetStringBytes falls back to UTF-16, that is when some character is above
	/// 255.
	/// </summary>
	internal static bool IsSingleByteString(string text)
	{
		GetStringBytes(text, false, out var flag);
		return !flag;
	}

	/// <summary>
	/// Writes only the character bytes, with no count or flags.
	/// </summary>
	internal void WriteRawString(string s, bool forceUnicode)
	{
		byte[] bytes = GetStringBytes(s, forceUnicode, out var flag);
		this.Writer.Write(bytes, 0, bytes.Length);
	}
	#endregion
}
