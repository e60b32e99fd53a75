/*
 * Checks an RSA signature in PKCS #1 v1.5 style. The signature is run through the public key,
 * left-padded to 128 bytes and compared byte for byte with an expected block built from a 32-byte
 * hash. BuildEncodedDigest assembles that expected block from an encoded object identifier, the
 * hash and 0xFF filler. EncodeOid and EncodeOidComponent produce the identifier bytes. The helpers
 * hold no state.
 */
using System;
using System.Security.Cryptography;

internal static class Pkcs1Padding
{
    /// <summary>
    /// Returns false at the first differing byte, and returns true only when the lengths match and
    /// every byte is the same.
    /// </summary>
    private static bool BytesEqual(byte[] first, byte[] second)
    {
        var equal = first.Length == second.Length;
        if (equal)
        {
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }
        }
        return equal;
    }

    //
    // Summary:
    //     Pad data with zeros at the beginning, if shorter than length.
    public static byte[] PadLeft(byte[] data, int length)
    {
        var array = new byte[length];
        // data must be no longer than length; zeros fill the front, so 3 bytes padded to 5 become
        // 00 00 b0 b1 b2.
        Buffer.BlockCopy(data, 0, array, array.Length - data.Length, data.Length);
        return array;
    }

    //
    // Summary:
    //     Remove leading zero bytes, if any.
    public static byte[] TrimLeadingZeros(byte[] data)
    {
        // data must hold at least one byte, because the first is always read. The loop stops at
        // the first nonzero byte or at the last byte, so an all-zero input keeps its final zero:
        // 00 00 05 becomes 05, and 00 00 becomes 00.
        int i = 0;
        byte[] array;
        int num;
        do
        {
            array = data;
            num = i;
            i = num + 1;
        }
        while (array[num] == 0 && i < data.Length);

        i--;
        byte[] array2;
        if (i > 0)
        {
            array2 = new byte[data.Length - i];
            Buffer.BlockCopy(data, i, array2, 0, array2.Length);
            return array2;
        }
        return data;
    }

    public static byte[] ApplyPublicKey(RsaPublicKey key, byte[] data)
    {
        return key.PublicOperation(data);
    }

    //
    // Summary:
    //     Verify the pkcs1 encoded signature.
    public static bool VerifySignature(RsaPublicKey key, byte[] hash, byte[] signature)
    {
        // The key size in bytes is fixed at 128, matching the 128-byte minimum output of
        // RsaPublicKey.PublicOperation.
        var keySize = 128;

        var unadjustedSignature = TrimLeadingZeros(signature);

        var decryptedString = ApplyPublicKey(key, unadjustedSignature);

        // Left-pads the recovered block to keySize bytes so it lines up with the expected block,
        // whose first byte is zero.
        var paddedSignature = PadLeft(decryptedString, keySize);

        return BytesEqual(BuildEncodedDigest(hash, keySize), paddedSignature);
    }

    //
    // Summary:
    //     Pad the SHA-256 hash using the pkcs1 standard.
    public static byte[] BuildEncodedDigest(byte[] hash, int length)
    {
        // Only 32-byte hashes are accepted; any other length throws.
        if (hash.Length != 32)
        {
            throw new Exception("bad hash length");
        }

        byte[] array = null;

        string str = "2.16.840.1.101.3.4.2.1";
        var algIdentifierSequence = new av(48);
        algIdentifierSequence.m_a(new av(EncodeOid(str)));
        algIdentifierSequence.m_a(new av(5));

        var digestInfoOctetHeader = new av(4, hash);

        var digestInfoSequence = new av(48);
        digestInfoSequence.m_a(algIdentifierSequence);
        digestInfoSequence.m_a(digestInfoOctetHeader);

        // After serialization the hash is copied over the last 32 bytes, so those bytes equal the
        // hash whatever m_b wrote there.
        array = digestInfoSequence.m_b();

        Buffer.BlockCopy(hash, 0, array, array.Length - hash.Length, hash.Length);

        // num is the count of 0xFF filler bytes, at least 8. The block is 00 01, then num bytes of
        // FF, then 00, then array. If array is 51 bytes and length is 128, num is 74 and the block
        // is 128 bytes. When array is longer than length - 11, the minimum of 8 makes the block
        // longer than length.
        int num = Math.Max(8, length - array.Length - 3);

        byte[] array2 = new byte[num + array.Length + 3];
        // array2[0] and the separator at index num + 2 stay zero from allocation.
        array2[1] = 1;

        for (int i = 2; i < num + 2; i++)
        {
            array2[i] = byte.MaxValue;
        }
        Buffer.BlockCopy(array, 0, array2, num + 3, array.Length);
        return array2;
    }

    /// <summary>
    /// Turns dotted text into a tag-6 element: byte 6, one length byte, then the components in
    /// base-128. The first two components share one value, first * 40 + second, so "2.16" begins
    /// with 96. Each component must parse as an int, there must be at least two, and the content
    /// must fit in 127 bytes, or the method throws.
    /// </summary>
    private static byte[] EncodeOid(string oid)
    {
        if (oid == null)
        {
            throw new ArgumentNullException("str");
        }
        char[] separator = new char[1] { '.' };

        string[] array = oid.Split(separator);

        var array2 = new uint[array.Length];

        for (int i = 0; i < array.Length; i++)
        {
            array2[i] = (uint)int.Parse(array[i], System.Globalization.CultureInfo.InvariantCulture);
        }

        // Five bytes per component is the longest EncodeOidComponent output, so array3 always has
        // room.
        var array3 = new byte[array2.Length * 5];

        int num = 0;

        if (array2.Length < 2)
        {
            throw new Exception("Cryptography_InvalidOID");
        }

        var array4 = EncodeOidComponent(array2[0] * 40 + array2[1]);
        Array.Copy(array4, 0, array3, num, array4.Length);
        num += array4.Length;
        for (int j = 2; j < array2.Length; j++)
        {
            array4 = EncodeOidComponent(array2[j]);
            Buffer.BlockCopy(array4, 0, array3, num, array4.Length);
            num += array4.Length;
        }
        if (num > 127)
        {
            throw new Exception("Cryptography_Config_EncodedOIDError");
        }
        array4 = new byte[num + 2];
        array4[0] = 6;
        array4[1] = (byte)num;
        Buffer.BlockCopy(array3, 0, array4, 2, num);
        return array4;
    }

    /// <summary>
    /// Writes value in base-128, high group first, with bit 7 set on every byte except the last;
    /// 840 becomes 0x86 0x48, since 6 * 128 + 72 = 840. The byte casts discard bits above the
    /// current group.
    /// </summary>
    private static byte[] EncodeOidComponent(uint value)
    {
        if (value < 128)
        {
            return new byte[1] { (byte)value };
        }

        if (value < 16384)
        {
            return new byte[2]
            {
                    (byte)((value >> 7) | 128u),
                    (byte)(value & 0x7F)
            };
        }

        if (value < 2097152)
        {
            return new byte[3]
            {
                    (byte)((value >> 14) | 128u),
                    (byte)((value >> 7) | 128u),
                    (byte)(value & 0x7F)
            };
        }

        if (value < 268435456)
        {
            return new byte[4]
            {
                    (byte)((value >> 21) | 128u),
                    (byte)((value >> 14) | 128u),
                    (byte)((value >> 7) | 128u),
                    (byte)(value & 0x7F)
            };
        }

        return new byte[5]
        {
                (byte)((value >> 28) | 128u),
                (byte)((value >> 21) | 128u),
                (byte)((value >> 14) | 128u),
                (byte)((value >> 7) | 128u),
                (byte)(value & 0x7F)
        };
    }
}
