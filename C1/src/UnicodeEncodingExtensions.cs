using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Helpers that read UTF-16 text straight from unmanaged memory.
/// </summary>
internal static class UnicodeEncodingExtensions
{
    /// <summary>
    /// The count is in bytes, not characters. For example, 10 bytes give 5 UTF-16 code units. The
    /// caller must make sure bytes points to at least count readable bytes.
    /// </summary>
    public static unsafe string GetStringFromPointer(this UnicodeEncoding encoding, byte* bytes, int count)
    {
        // Zero or a negative count returns an empty string and never reads the pointer, so a null
        // pointer is allowed in that case.
        if (count <= 0)
        {
            return string.Empty;
        }
        // The bytes are copied into a managed array first, so decoding never reads unmanaged
        // memory directly.
        var buffer = new byte[count];
        Marshal.Copy((IntPtr)bytes, buffer, 0, count);
        return encoding.GetString(buffer);
    }
}
