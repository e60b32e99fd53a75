/// <summary>
/// Checks RSA signatures over UTF-8 text against a fixed embedded public key, with the key parts
/// and signatures written as base64 without trailing '=' padding. VerifySignature creates a new
/// provider on each call, imports the key from PublicKey, hashes the text with SHA-256 and compares
/// it with the decoded signature. The two helpers undo each other: one strips padding and the other
/// restores it before decoding.
/// </summary>
internal static class RsaSignature
{
    private static System.Security.Cryptography.RSAParameters PublicKey
    {
        get
        {
            // A new parameters value is built on every access, so no key state is shared between
            // calls.
            return new System.Security.Cryptography.RSAParameters()
            {
                Modulus = RsaSignature.FromUnpaddedBase64("taRCQ2OoCG7U+ORxBrlULXOfXBJTwvOoiXQvGgCpycIRv6jBsG2f63f1Myj+O6X2XG9jo8QaU0yOtW/EgNCEKHpCOf+cYzchFmVknkzldwWhGPs9FChzzjmxafaO8dqxJDv2zY1ik+/CTHOOVY7FNadL6+mfy3MOg16QnhOc3/IkgyZUZdDdziqR3L3M/0H35sNoOJpS6SJMmKEtOxROVs3ZuvavX9jfwi9ojbVUxvCgX+DD75opKCdESoWRNQ1w+J2CZaItPvmb3X/L0+XuIaphd8fdLQvJxPoAzv1IK8R71Z5rZ2EJta0BgR1ZIWU7/mOJ7lgWdQfFbXP/8jj/HmPyDUYwm3MgF4wezAOAG6wl74vMJWSuIyJ6R/+SCyozhnrCqgzRi3kAZk+boNxf2+kgFHg4nwCcVfwuF3FNTbJnYzC+qyQwMObTv9gVhfciV/shthqeFQ7nuf8ri5ATp4KXel/+AJnmAoCCaG/5i2IlIheecHOVL8underivyyFveu3rN1MzU4juyMiRSw2VTzyluke71HpaPgAsxLypgjvq6FwTb6NsTTRlBExaGnESNo5OffAEHhmpEVVMu0NJBhrSUxW9N4PTyxFInnX7Irz6COE66GGIlR7pmLWu+1Vy76lQq2jYKlhyEscX36Ij26Vg4949rCcpvM1aDPzxCwcoXxYKEs="),
                Exponent = RsaSignature.FromUnpaddedBase64("AQAB")
            };
        }
    }

    public static bool VerifySignature(string data, string signature)
    {
        using (System.Security.Cryptography.RSACryptoServiceProvider rSACryptoServiceProvider = new System.Security.Cryptography.RSACryptoServiceProvider())
        {
            rSACryptoServiceProvider.ImportParameters(RsaSignature.PublicKey);
            // Returns false when the signature does not match, while a signature that is not valid
            // base64 throws a FormatException instead.
            return rSACryptoServiceProvider.VerifyData(System.Text.Encoding.UTF8.GetBytes(data), "SHA256", RsaSignature.FromUnpaddedBase64(signature));
        }
    }

    public static string ToUnpaddedBase64(byte[] bytes)
    {
        return System.Convert.ToBase64String(bytes).TrimEnd(new char[]
        {
            '='
        });
    }

    public static byte[] FromUnpaddedBase64(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            // Null or empty input returns an empty array instead of throwing.
            return new byte[0];
        }
        if (text.Length % 4 != 0)
        {
            // For example, a 6-character string gives 6 % 4 = 2, so two '=' are appended. A
            // remainder of 1 gets three, which FromBase64String rejects.
            int length = 4 - text.Length % 4;
            text += new string('=', length);
        }
        return System.Convert.FromBase64String(text);
    }
}
