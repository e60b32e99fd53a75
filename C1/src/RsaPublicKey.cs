/*
 * Holds an RSA public key as a modulus and exponent and verifies signatures against it.
 * VerifySignature hashes the data with Sha256Hasher and passes the hash to Pkcs1Padding, which
 * calls back into PublicOperation. ImportParameters must run first; until then the modulus and
 * exponent are zero. The helpers convert between big-endian byte arrays and the little-endian
 * signed form BigInteger uses.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;

internal class RsaPublicKey
{
    /// <summary>
    /// 1024 bits equals the 128 bytes that PublicOperation and Pkcs1Padding use as fixed lengths.
    /// </summary>
    public const int DefaultKeySize = 1024;

    private BigInteger modulus;

    private BigInteger exponent;

    public RsaPublicKey()
    {
    }

    /// <summary>
    /// Computes data^exponent mod modulus, reading data as an unsigned big-endian number, and
    /// returns big-endian bytes zero-padded at the front to at least 128.
    /// </summary>
    public byte[] PublicOperation(byte[] data)
    {
        var result = BigInteger.ModPow(new BigInteger(ToLittleEndianUnsigned(data)), exponent, modulus);
        return ToFixedLength(result, 128);
    }

    //
    // Summary:
    //     Import RSA public key stored as modulus and exponent.
    public void ImportParameters(RSAParameters parameters)
    {
        this.exponent = new BigInteger(ToLittleEndianUnsigned(parameters.Exponent));
        this.modulus = new BigInteger(ToLittleEndianUnsigned(parameters.Modulus));
    }

    /// <summary>
    /// Values longer than length are returned unshortened; shorter ones are copied right-aligned
    /// into a new zeroed array, and the intermediate array is cleared.
    /// </summary>
    private byte[] ToFixedLength(BigInteger value, int length)
    {
        var array = ToBigEndian(value.ToByteArray());
        if (array.Length >= length)
        {
            return array;
        }

        var array2 = new byte[length];
        Buffer.BlockCopy(array, 0, array2, length - array.Length, array.Length);
        Array.Clear(array, 0, array.Length);
        return array2;
    }

    /// <summary>
    /// ToByteArray is little-endian and appends a zero sign byte when the top bit is set. That byte
    /// is dropped before reversing, so 0x80 arrives as {80 00} and becomes {80}.
    /// </summary>
    private byte[] ToBigEndian(byte[] data)
    {
        if (data[data.Length - 1] == 0)
        {
            return data.Take(data.Length - 1).Reverse().ToArray();
        }

        return data.Reverse().ToArray();
    }

    /// <summary>
    /// Reverses to little-endian and appends a zero byte, so BigInteger reads the value as
    /// non-negative even when its top bit is set.
    /// </summary>
    private byte[] ToLittleEndianUnsigned(byte[] data)
    {
        return data.Reverse().Concat(new byte[1]).ToArray();
    }

    //
    // Summary:
    //     Verify the signature of the given data using its SHA-256 hash.
    public bool VerifySignature(byte[] data, byte[] signature)
    {
        var sha256 = new Sha256Hasher();

        var array = sha256.ComputeHash(data);
        return Pkcs1Padding.VerifySignature(this, array, signature);
    }
}
