/*
 * Computes a SHA-256 digest of one byte array per ComputeHash call. HashData buffers bytes into
 * 64-byte blocks and runs ProcessBlock on each full one. EndHash then appends the padding and bit
 * length and writes the eight state words out as 32 big-endian bytes. buffer, count, state and
 * words are shared across these steps, so calls must not overlap on one instance. ComputeHash
 * resets them afterwards, so the instance can be reused.
 */
using System;
using System.Runtime.CompilerServices;

internal class Sha256Hasher
{
    /// <summary>
    /// Holds the bytes of a block that is not yet full; count &amp; 63 of them are valid.
    /// </summary>
    private byte[] buffer;

    /// <summary>
    /// Total bytes fed in since the last reset; its low six bits give the buffer fill, and EndHash
    /// derives the bit length from it.
    /// </summary>
    private long count;

    /// <summary>
    /// The eight running hash words, updated after each block and written out by EndHash.
    /// </summary>
    private uint[] state;

    /// <summary>
    /// Scratch space for the 64 expanded message words of the block being processed.
    /// </summary>
    private uint[] words;

    /// <summary>
    /// Round i of ProcessBlock adds entry i of this table.
    /// </summary>
    private static readonly uint[] roundConstants = new uint[64]
    {
            1116352408u, 1899447441u, 3049323471u, 3921009573u, 961987163u, 1508970993u, 2453635748u, 2870763221u, 3624381080u, 310598401u,
            607225278u, 1426881987u, 1925078388u, 2162078206u, 2614888103u, 3248222580u, 3835390401u, 4022224774u, 264347078u, 604807628u,
            770255983u, 1249150122u, 1555081692u, 1996064986u, 2554220882u, 2821834349u, 2952996808u, 3210313671u, 3336571891u, 3584528711u,
            113926993u, 338241895u, 666307205u, 773529912u, 1294757372u, 1396182291u, 1695183700u, 1986661051u, 2177026350u, 2456956037u,
            2730485921u, 2820302411u, 3259730800u, 3345764771u, 3516065817u, 3600352804u, 4094571909u, 275423344u, 430227734u, 506948616u,
            659060556u, 883997877u, 958139571u, 1322822218u, 1537002063u, 1747873779u, 1955562222u, 2024104815u, 2227730452u, 2361852424u,
            2428436474u, 2756734187u, 3204031479u, 3329325298u
    };

    public Sha256Hasher()
    {
        state = new uint[8];
        buffer = new byte[64];
        words = new uint[64];
        Initialize();
    }

    /// <summary>
    /// The null check throws before any state changes. An empty array still yields a digest, since
    /// EndHash pads it to one block.
    /// </summary>
    public byte[] ComputeHash(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException("buffer");
        }
        HashCore(data, 0, data.Length);

        var result = HashFinal();

        Reset();

        return result;
    }

    private void Reset()
    {
        Initialize();
        Array.Clear(this.buffer, 0, this.buffer.Length);
        Array.Clear(this.words, 0, this.words.Length);
    }

    /// <summary>
    /// Sets count to zero and loads the starting state words; Reset clears buffer and words
    /// separately.
    /// </summary>
    private void Initialize()
    {
        this.count = 0L;
        this.state[0] = 1779033703u;
        this.state[1] = 3144134277u;
        this.state[2] = 1013904242u;
        this.state[3] = 2773480762u;
        this.state[4] = 1359893119u;
        this.state[5] = 2600822924u;
        this.state[6] = 528734635u;
        this.state[7] = 1541459225u;
    }

    private void HashCore(byte[] data, int offset, int length)
    {
        HashData(data, offset, length);
    }

    private byte[] HashFinal()
    {
        return EndHash();
    }

    /// <summary>
    /// Trace with 10 bytes already buffered and 100 new: 54 bytes fill the buffer and a block is
    /// processed, no full block remains, and the last 46 are stored at index 0, matching the new
    /// count 110 &amp; 63 = 46.
    /// </summary>
    private void HashData(byte[] data, int offset, int length)
    {
        int sourceIndex = offset;
        int num = length;
        int num2 = (int)(this.count & 0x3F);
        this.count += num;
        var array = this.state;
        var array2 = this.buffer;
        var x = this.words;
        // Completes a partly filled buffer only when the new data reaches 64 bytes; otherwise the
        // data is just appended below at offset num2.
        if (num2 > 0 && num2 + num >= 64)
        {
            Buffer.BlockCopy(data, sourceIndex, array2, num2, 64 - num2);
            sourceIndex += 64 - num2;
            num -= 64 - num2;
            ProcessBlock(x, array, array2);
            num2 = 0;
        }
        while (num >= 64)
        {
            Buffer.BlockCopy(data, sourceIndex, array2, 0, 64);
            sourceIndex += 64;
            num -= 64;
            ProcessBlock(x, array, array2);
        }
        if (num > 0)
        {
            Buffer.BlockCopy(data, sourceIndex, array2, num2, num);
        }
    }

    private byte[] EndHash()
    {
        var array = new byte[32];
        // The padding length num makes count + num a multiple of 64, with room for the 0x80 marker
        // and an 8-byte bit length. Three bytes give num 61; 56 bytes give num 8, too small for
        // marker plus length, so 72 is used and the message ends at 128.
        int num = 64 - (int)(count & 0x3F);
        if (num <= 8)
        {
            num += 64;
        }

        var array2 = new byte[num];
        array2[0] = 128;
        // The bit count is taken before HashData adds the padding to count, and it is written
        // big-endian into the last eight padding bytes.
        long num2 = count * 8;
        array2[num - 8] = (byte)((num2 >> 56) & 0xFF);
        array2[num - 7] = (byte)((num2 >> 48) & 0xFF);
        array2[num - 6] = (byte)((num2 >> 40) & 0xFF);
        array2[num - 5] = (byte)((num2 >> 32) & 0xFF);
        array2[num - 4] = (byte)((num2 >> 24) & 0xFF);
        array2[num - 3] = (byte)((num2 >> 16) & 0xFF);
        array2[num - 2] = (byte)((num2 >> 8) & 0xFF);
        array2[num - 1] = (byte)(num2 & 0xFF);
        HashData(array2, 0, array2.Length);
        StoreWords(array, this.state, 8);
        return array;
    }

    /// <summary>
    /// Loads 16 big-endian words, expands them to 64, then runs 64 rounds. The loop body is
    /// unrolled eight times and advances i inside, so it makes eight passes. Instead of shifting
    /// the working values each round, the variables rotate roles, and after eight rounds num
    /// through num8 line up again with state words 0 to 7.
    /// </summary>
    private static void ProcessBlock(uint[] w, uint[] hashState, byte[] block)
    {
        uint num = hashState[0];
        uint num2 = hashState[1];
        uint num3 = hashState[2];
        uint num4 = hashState[3];
        uint num5 = hashState[4];
        uint num6 = hashState[5];
        uint num8;
        uint num7 = hashState[6];
        num8 = hashState[7];
        LoadWords(w, 16, block);
        ExpandMessage(w);
        for (int i = 0; i < 64; i++)
        {
            uint num9 = num8 + BigSigma1(num5) + Ch(num5, num6, num7) + roundConstants[i] + w[i];
            uint num10 = num4 + num9;
            uint num11 = num9 + BigSigma0(num) + Maj(num, num2, num3);
            i++;
            num9 = num7 + BigSigma1(num10) + Ch(num10, num5, num6) + roundConstants[i] + w[i];
            uint num12 = num3 + num9;
            uint num13 = num9 + BigSigma0(num11) + Maj(num11, num, num2);
            i++;
            num9 = num6 + BigSigma1(num12) + Ch(num12, num10, num5) + roundConstants[i] + w[i];
            uint num14 = num2 + num9;
            uint num15 = num9 + BigSigma0(num13) + Maj(num13, num11, num);
            i++;
            num9 = num5 + BigSigma1(num14) + Ch(num14, num12, num10) + roundConstants[i] + w[i];
            uint num16 = num + num9;
            uint num17 = num9 + BigSigma0(num15) + Maj(num15, num13, num11);
            i++;
            num9 = num10 + BigSigma1(num16) + Ch(num16, num14, num12) + roundConstants[i] + w[i];
            num8 = num11 + num9;
            num4 = num9 + BigSigma0(num17) + Maj(num17, num15, num13);
            i++;
            num9 = num12 + BigSigma1(num8) + Ch(num8, num16, num14) + roundConstants[i] + w[i];
            num7 = num13 + num9;
            num3 = num9 + BigSigma0(num4) + Maj(num4, num17, num15);
            i++;
            num9 = num14 + BigSigma1(num7) + Ch(num7, num8, num16) + roundConstants[i] + w[i];
            num6 = num15 + num9;
            num2 = num9 + BigSigma0(num3) + Maj(num3, num4, num17);
            i++;
            num9 = num16 + BigSigma1(num6) + Ch(num6, num7, num8) + roundConstants[i] + w[i];
            num5 = num17 + num9;
            num = num9 + BigSigma0(num2) + Maj(num2, num3, num4);
        }
        // Adds the block result into the running state; uint additions here and in the rounds wrap
        // modulo 2^32 in an unchecked context.
        hashState[0] += num;
        hashState[1] += num2;
        hashState[2] += num3;
        hashState[3] += num4;
        hashState[4] += num5;
        hashState[5] += num6;
        hashState[6] += num7;
        hashState[7] += num8;
    }

    /// <summary>
    /// bits must be between 1 and 31; every caller passes a fixed value in that range.
    /// </summary>
    private static uint RotateRight(uint value, int bits)
    {
        return (value >> bits) | (value << (32 - bits));
    }

    private static uint Ch(uint x, uint y, uint z)
    {
        // x ^ uint.MaxValue is the bitwise complement of x, so each result bit comes from y where
        // x is 1 and from z where x is 0.
        return (x & y) ^ ((x ^ uint.MaxValue) & z);
    }

    private static uint Maj(uint x, uint y, uint z)
    {
        // Each result bit is the majority of the three input bits.
        return (x & y) ^ (x & z) ^ (y & z);
    }

    private static uint SmallSigma0(uint x)
    {
        return RotateRight(x, 7) ^ RotateRight(x, 18) ^ (x >> 3);
    }

    private static uint SmallSigma1(uint x)
    {
        return RotateRight(x, 17) ^ RotateRight(x, 19) ^ (x >> 10);
    }

    private static uint BigSigma0(uint x)
    {
        return RotateRight(x, 2) ^ RotateRight(x, 13) ^ RotateRight(x, 22);
    }

    private static uint BigSigma1(uint x)
    {
        return RotateRight(x, 6) ^ RotateRight(x, 11) ^ RotateRight(x, 25);
    }

    /// <summary>
    /// Fills words 16 to 63 from earlier words; LoadWords must have set words 0 to 15 first.
    /// </summary>
    private static void ExpandMessage(uint[] w)
    {
        for (int i = 16; i < 64; i++)
        {
            w[i] = SmallSigma1(w[i - 2]) + w[i - 7] + SmallSigma0(w[i - 15]) + w[i - 16];
        }
    }

    /// <summary>
    /// Reads big-endian: bytes 00 00 01 02 become the word 0x00000102.
    /// </summary>
    private static void LoadWords(uint[] w, int wordCount, byte[] block)
    {
        int num = 0;
        int num2 = 0;
        while (num < wordCount)
        {
            w[num] = (uint)(block[num2] << 24 | (block[num2 + 1] << 16) | (block[num2 + 2] << 8) | block[num2 + 3]);
            num++;
            num2 += 4;
        }
    }

    /// <summary>
    /// Writes each word big-endian, four bytes per word, so the eight state words fill the 32-byte
    /// digest.
    /// </summary>
    private void StoreWords(byte[] output, uint[] source, int wordCount)
    {
        int num = 0;
        int num2 = 0;
        while (num < wordCount)
        {
            output[num2] = (byte)((source[num] >> 24) & 0xFF);
            output[num2 + 1] = (byte)((source[num] >> 16) & 0xFF);
            output[num2 + 2] = (byte)((source[num] >> 8) & 0xFF);
            output[num2 + 3] = (byte)(source[num] & 0xFF);
            num++;
            num2 += 4;
        }
    }
}
