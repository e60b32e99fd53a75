/*
 * Carries a stream position and a limit to the Progress handlers of BiffReader and BiffWriter.
 */
using System;

internal class StreamProgressEventArgs : EventArgs
{
	#region properties

	private long _limit;
	public long Limit
	{
		get { return _limit; }
		private set { _limit = value; }
	}

	private long _position;
	public long Position
	{
		get { return _position; }
		private set { _position = value; }
	}

	#endregion

	/// <summary>
	/// fileOffset becomes Position and dataLength becomes Limit.
	/// </summary>
	internal StreamProgressEventArgs(long fileOffset, long dataLength)
	{
		this.Limit = dataLength;
		this.Position = fileOffset;
	}
}
