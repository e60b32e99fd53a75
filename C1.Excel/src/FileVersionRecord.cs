/// <summary>
/// Holds six version fields of a RecordKind.b record. One constructor fills fixed values for a
/// given application, the other reads them from a BiffReader, and Write emits all six as a 16-byte
/// record.
/// </summary>
internal class FileVersionRecord
{
	private short _version;
	private short _application;
	private short _build;
	private short _year;
	private uint _historyFlags;
	private uint _lowestVersion;

	internal FileVersionRecord(BuildApplication application)
	{
		this._version = 0x600;
		this._application = (short)application;
		this._build = 0xDBB;
		this._year = 0x7CC;
		this._historyFlags = 0x40C1;
		this._lowestVersion = 0x106;
	}
	#region c-tor

	internal FileVersionRecord(BiffReader reader)
	{
		this._version = reader.ReadInt16();
		this._application = reader.ReadInt16();
		// Later fields are read only when Size is large enough; shorter records leave them at
		// zero.
		if (reader.Size >= 4)
		{
			this._build = reader.ReadInt16();
			this._year = reader.ReadInt16();
		}
		if (reader.Size >= 16)
		{
			this._historyFlags = reader.ReadUInt32();
			this._lowestVersion = reader.ReadUInt32();
		}
	}
	#endregion

	#region public

	internal void Write(BiffWriter writer)
	{
		writer.BeginRecord(RecordKind.b);
		writer.WriteInt16(this._version);
		writer.WriteInt16(this._application);
		writer.WriteInt16(this._build);
		writer.WriteInt16(this._year);
		writer.WriteUInt32(this._historyFlags);
		writer.WriteUInt32(this._lowestVersion);
		writer.EndRecord();
	}

	internal BuildApplication Application {
		get
		{
			return (BuildApplication) this._application;
		}
	}

	internal bool IsBiff8 {
		get {
			// True only when the version field is 0x600, the value the first constructor writes.
			return this._version == 0x600;
		}
	}
	#endregion
}
