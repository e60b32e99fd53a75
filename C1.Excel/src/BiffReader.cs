/*
 * Reads records, each a 16-bit type code and length followed by that many bytes, either from a raw
 * stream or from chunks returned by a ChunkSource. ReadRecord loads the next record into Current.
 * The typed readers take bytes from Current and call ReadRecord themselves when a value or string
 * runs past the record's end. Size, Position and Remaining refer to the current record, not the
 * underlying stream.
 */
using System;
using System.IO;
using System.Collections.Generic;
using C1.Excel;

internal class BiffReader
{
	#region fields

	internal Stream Source;
	internal Stream Current;
	internal ushort TypeCode;
	internal short Size;
	internal byte[] Buffer;
	internal ChunkSource Container;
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

	/// <summary>
	/// Current is the raw stream until the first ReadRecord replaces it; the default interval of -1
	/// turns progress reports off, since they need a positive interval.
	/// </summary>
	internal BiffReader(Stream s, long interval = -1L)
	{
		Source = Current = s;
		ProgressInterval = interval;
	}

	internal BiffReader(Stream data, RecordKind rid)
	{
		this.Current = data;
		this.TypeCode = (ushort)rid;
		this.Size = (short)data.Length;
	}

	internal BiffReader(Stream data, ChunkSource chunks)
	{
		this.Current = data;
		this.Container = chunks;
		this.TypeCode = (ushort)chunks.ak_.a;
		this.Size = (short)data.Length;
	}
	#endregion

	#region public

	internal void ReadRecord()
	{
		if (this.Container != null)
		{
			var chunk = this.Container.d();
			this.TypeCode = (ushort)chunk.a;
			// Chunks of type 0x866 lose their first 14 bytes: a 20-byte chunk gives Size 6, and a
			// chunk under 14 bytes gives an empty record.
			if (this.TypeCode == 0x866)
			{
				int length = Math.Max(0, chunk.b.Length - 14);
				if (length > short.MaxValue)
					throw new InvalidDataException("Invalid record length.");
				this.Size = (short)length;
				this.Buffer = new byte[this.Size];
				System.Array.Copy(chunk.b, 14, this.Buffer, 0, this.Size);
			}
			else
			{
				this.Buffer = chunk.b;
				if (this.Buffer.Length > short.MaxValue)
					throw new InvalidDataException("Invalid record length.");
				this.Size = (short)this.Buffer.Length;
			}
			this.Current = new MemoryStream(this.Buffer, 0, this.Size);
		}
		else if (this.Source != null)
		{
			// The header is two little-endian 16-bit values, type then length; a length above
			// 32767 would not fit Size and is rejected.
			this.TypeCode = (ushort)(this.Source.ReadByte() + (this.Source.ReadByte() << 8));
			int length = this.Source.ReadByte() + (this.Source.ReadByte() << 8);
			if (length > short.MaxValue)
				throw new InvalidDataException("Invalid record length.");
			this.Size = (short)length;
			if (this.Size > 0)
			{
				// Buffer is reused when it is big enough, so it can be longer than Size; only its
				// first Size bytes belong to the record.
				if (this.Buffer == null || this.Buffer.Length < this.Size)
					this.Buffer = new byte[this.Size];
				int read = 0;
				while (read < this.Size)
				{
					int count = this.Source.Read(this.Buffer, read, this.Size - read);
					if (count <= 0)
						break;
					read += count;
				}
				this.Size = (short)read;
				this.Current = new MemoryStream(this.Buffer, 0, this.Size);
				if (this.progressHandler != null && this.ProgressInterval > 0)
					this.progressHandler.Invoke(this,
						new StreamProgressEventArgs(this.Source.Position, this.ProgressInterval));
			}
		}
	}

	internal byte[] GetRecordBytes()
	{
		byte[] array = new byte[Size];
		System.Array.Copy(Buffer, array, array.Length);
		return array;
	}

	internal RecordKind PeekRecordType()
	{
		if (this.Container != null)
		{
			// d() runs with wh saved and put back, so the next ReadRecord sees the same wh; a null
			// chunk maps to RecordKind.b.
			var temp = this.Container.wh;
			var chunk = this.Container.d();
			this.Container.wh = temp;
			return chunk == null ? RecordKind.b : chunk.a;
		}
		var rid = (ushort)(this.Source.ReadByte() + (this.Source.ReadByte() << 8));
		this.Source.Position -= 2; // Rewind
		return (RecordKind)rid;
	}

	internal RecordKind RecordType
	{
		get { return (RecordKind)this.TypeCode; }
	}

	internal short RecordLength
	{
		get { return Size; }
	}

	internal long Position
	{
		get { return Current.Position; }
		set { Current.Position = value; }
	}

	internal short Remaining
	{
		get { return (short)Math.Max(0, Size - Current.Position); }
	}

	internal byte ReadByte()
	{
		// A used-up record is replaced by the next one first, so single bytes flow across record
		// boundaries.
		if ((RecordLength - Position) < 1)
			this.ReadRecord();
		return (byte)Current.ReadByte();
	}

	internal byte[] ReadBytes(int n)
	{
		return this.ReadBytesAcrossRecords(n, true);
	}

	/// <summary>
	/// Copies Math.Min(n, Remaining) bytes at a time. With acrossRecords true, 10 wanted with 4
	/// left takes 4, then 6 from the next record. With false it returns only what is left.
	/// </summary>
	internal byte[] ReadBytesAcrossRecords(int n, bool acrossRecords)
	{
		using (MemoryStream ms = new MemoryStream(n))
		{
			byte[] array = new byte[Math.Min(n, 8224)];
			while (true)
			{
				int num = Math.Min(n, this.Remaining);
				Current.Read(array, 0, num);
				ms.Write(array, 0, num);
				n -= num;
				if (n <= 0 || !acrossRecords)
					break;
				this.ReadRecord();
				if (this.Size < 0)
					break;
			}
			return ms.ToArray();
		}
	}

	internal short ReadInt16()
	{
		using (MemoryStream ms = new MemoryStream(this.ReadBytes(2)))
		{
			using (BinaryReader reader = new BinaryReader(ms))
				return reader.ReadInt16();
		}
	}

	internal int ReadInt32()
	{
		using (MemoryStream ms = new MemoryStream(this.ReadBytes(4)))
			using (BinaryReader binaryReader = new BinaryReader(ms))
				return binaryReader.ReadInt32();
	}

	internal ushort ReadUInt16()
	{
		using (MemoryStream ms = new MemoryStream(this.ReadBytes(2)))
		{
			using (BinaryReader reader = new BinaryReader(ms))
				return reader.ReadUInt16();
		}
	}

	internal uint ReadUInt32()
	{
		using (MemoryStream ms = new MemoryStream(this.ReadBytes(4)))
		{
			using (BinaryReader reader = new BinaryReader(ms))
				return reader.ReadUInt32();
		}
	}

	internal double ReadDouble2()
	{
		using (MemoryStream ms = new MemoryStream(this.ReadBytes(8)))
		{
			using (BinaryReader reader = new BinaryReader(ms))
				return reader.ReadDouble();
		}
	}

	internal double ReadRkNumber()
	{
		return DecodeRkValue(this.ReadInt32());
	}

	internal string ReadString()
	{
		return this.ReadStringCore(null, false, -1);
	}

	internal string ReadByteLengthString(bool flag)
	{
		return this.ReadStringCore(null, true, -1);
	}

	internal string ReadStringOfLength(int v)
	{
		return this.ReadStringCore(null, false, v);
	}

	internal string ReadFormattedString(C1XLBook book)
	{
		return this.ReadStringCore(book, false, -1);
	}

	internal ushort ReadFlags()
	{
		return this.ReadUInt16();
	}

	/// <summary>
	/// Layout: a character count (a byte or an Int16, unless num is given) and a flags byte. In the
	/// flags, bit 0 means two bytes per character, bit 3 adds an Int16 run count and bit 2 an Int32
	/// extra-data length. Then come the characters, 4 bytes per run and the extra data.
	/// </summary>
	private string ReadStringCore(C1XLBook book, bool byteLength, int num)
	{
		if (this.Size == 0)
			return string.Empty;
		if (num < 0)
		{
			num = byteLength ? (int)this.ReadByte() : (int)this.ReadInt16();
			if (num == 0 && this.RecordLength == this.Position)
				return string.Empty;
		}
		byte flags = this.ReadByte();
		bool isUnicode = (flags & 1) != 0;
		bool hasExtData = (flags & 4) != 0;
		int runCount = (flags & 8) == 0
			? 0
			: (int)this.ReadInt16();
		int extLength = hasExtData ? (int)this.ReadInt32() : 0;
		string text = this.ReadChars(isUnicode, num);
		// Characters come only from the current record. If some are missing, the next record is
		// loaded and the rest read recursively with num set, so that record's own flags byte is
		// read but no count.
		if (text.Length < num)
		{
			this.ReadRecord();
			text = text + this.ReadStringCore(book, byteLength, num - text.Length);
		}

		// With a book, each run's two UInt16 values go into flds.m and the result is read back
		// from flds.n; without one the runs are skipped.
		if (runCount > 0 && book != null)
		{
			FormattedText flds = new FormattedText(book);
			for (int i = 0; i < runCount; i++)
			{
				flds.m.Add(this.ReadUInt16(), this.ReadUInt16());
			}
			flds.o = text;
			text = flds.n;
		}
		else if (runCount > 0)
			this.ReadBytes(4 * runCount);
		if (extLength > 0)
			this.ReadBytes(extLength);
		return text;
	}

	/// <summary>
	/// Reads 2*num bytes as UTF-16LE when isUnicode, else num bytes mapped to characters 0 to 255;
	/// it stops at the record's end, so the result can be short.
	/// </summary>
	internal string ReadChars(bool isUnicode, int num)
	{
		int num2 = isUnicode ? (2 * num) : num;
		byte[] array = this.ReadBytesAcrossRecords(num2, false);
		if (isUnicode)
			return System.Text.Encoding.Unicode.GetString(array);
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(array.Length);
		for (int num3 = 0; num3 < array.Length; num3++)
			stringBuilder.Append((char)array[num3]);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// A length of 2 or less or a first byte above 1 gives an empty string. A first byte of 1 means
	/// Unicode, and then a padding byte is skipped after each marker byte.
	/// </summary>
	internal string ReadFileLink(int length)
	{
		if (length <= 2)
			return string.Empty;
		byte b1 = ReadByte();
		if (b1 > 1)
			return string.Empty;
		byte b2 = ReadByte();
		var s = string.Empty;
		bool isUnicode = b1 == 1;
		if (isUnicode)
			ReadByte();
		if (b2 != 1)
			length++;
		else
		{
			b2 = ReadByte();
			if (isUnicode)
				ReadByte();
		}
		if (b2 > 9)
		{
			this.Position--;
			s = this.ReadChars(isUnicode, length - (isUnicode ? 2 : 1));
		}
		else
		{
			// \x003 stands for a separator and becomes a backslash at the end; markers not listed
			// leave the result empty.
			switch (b2)
			{
				case 0x01:
					s = this.ReadChars(isUnicode, length - 2);
					// "@srv" becomes "\\srv" and "Cfoo" becomes "C:\foo".
					if (s.StartsWith("@"))
						s = "\x003\x003" + s.Substring(1);
					else
						s = $"{s[0]}:\x003{s.Substring(1)}";
					break;
				case 0x02:
					s = "\x003" + this.ReadChars(isUnicode, length - 2);
					break;
				case 0x04:
					s = "..\x003" + this.ReadChars(isUnicode, length - 2);
					break;
				case 0x05:
					var l = ReadByte();
					s = this.ReadChars(isUnicode, l)??"";
					break;
				case 0x06:
					s = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\x003" + this.ReadChars(isUnicode, length - 2);
					break;
				case 0x08:
					s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\u0003Custom Office Templates\u0003" + this.ReadChars(isUnicode, length - 2);
					break;
			}
		}
		return s.Replace("\x003", "\\");
	}
	#endregion

	#region static methods

	/// <summary>
	/// Bit 1 set means the value shifted right by 2 is a signed integer. Otherwise the value with
	/// its low two bits cleared forms the high 32 bits of a double whose low 32 bits are zero. Bit
	/// 0 set then divides by 100, so 403 gives 403 &gt;&gt; 2 = 100, then 1.0.
	/// </summary>
	internal static double DecodeRkValue(int x)
	{
		double result = 0.0;
		if ((x & 2) != 0)
			result = (x >> 2);
		else
		{
			using (MemoryStream ms = new MemoryStream())
			{
				var writer = new BinaryWriter(ms);
				// BinaryWriter is little-endian, so writing 0 and then the masked value fills the
				// high word; 0x3FF00000 reads back as 1.0.
				writer.Write(0);
				writer.Write((int)(x & ~3L));
				ms.Position = 0;
				result = new BinaryReader(ms).ReadDouble();
			}
		}
		if ((x & 1) != 0)
			result /= 100;
		return result;
	}
	#endregion
}
