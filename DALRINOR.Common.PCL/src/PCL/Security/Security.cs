/*
 * Provides SHA-1 hashing of strings, byte arrays and files into lower-case hex text, a two-stage
 * hash of a username and password, and reversible Rijndael encryption of text. Encryption and
 * decryption both go through Prepare, which derives the key and the IV from the trimmed,
 * lower-cased username alone, so the same username must be supplied to decrypt. Encrypted output
 * is the Base64 text of the cipher bytes. The instance methods ending in COM forward to the static
 * ones.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace DALRINOR.Common.PCL.Security
{
    // ********************************************************************************
    public class Security
    {
        // ********************************************************************************
        public Security()
        {
        }

        #region Security Methods
        // ********************************************************************************
        public string ReversableEncryptCOM(string username, string password)
        {
            return ReversableEncrypt(username, password);
        }

        // ********************************************************************************
        public string ReversableDecryptCOM(string username, string encryptedPassword)
        {
            return ReversableDecrypt(username, encryptedPassword);
        }

        // ********************************************************************************
        public string CreateHashStringCOM(string username, string password)
        {
            return CreateHashString (username.Trim().ToLower(), password.Trim().ToLower());
        }

        // ********************************************************************************
        private static byte[] CreateHash(string value)
        {
            // Encoding.ASCII turns characters outside ASCII into '?' before hashing, so strings
            // that differ only in such characters hash alike.
            return CreateHash(System.Text.Encoding.ASCII.GetBytes(value));
        }

        // ********************************************************************************
        private static byte[] CreateHash(byte[] bytes) 
        {
            byte[] retval = null;
            SHA1 sha1 = null;

            try 
            {
                sha1 = SHA1.Create();
                retval = sha1.ComputeHash(bytes);
            }
            finally 
            {
                if( sha1 != null )
                {
                    // Clear releases the algorithm's resources in finally, whether or not hashing
                    // threw.
                    sha1.Clear();
                }
            }

            return retval;
        }

        // ********************************************************************************
        private static byte[] CreateHash(Stream stream) 
        {
            byte[] retval = null;
            SHA1 sha1 = null;

            try 
            {
                sha1 = SHA1.Create();
                // ComputeHash reads from the stream's current position to its end.
                retval = sha1.ComputeHash(stream);
            }
            finally 
            {
                if( sha1 != null )
                {
                    sha1.Clear();
                }
            }

            return retval;
        }

        // ********************************************************************************
        public static string CreateHashString(string username, string password)
        {
            // Both parts are trimmed and lower-cased, so " Bob " and "bob" give the same hash, and
            // the password is compared without regard to case.
            username = username.Trim().ToLower();
            password = password.Trim().ToLower();

            byte[] bytes = CreateHash(username.Trim().ToLower());

            StringBuilder builder = new StringBuilder( bytes.Length );

            foreach( byte theByte in bytes )
            {
                // Format "x" writes a byte below 0x10 as a single digit, unlike the "x2" of
                // CreateHexString, so this intermediate text varies in length; changing the format
                // would change every hash this method returns.
                builder.Append( theByte.ToString( "x" ) );
            }

            // The second hash covers the hex text of the username hash followed by the password,
            // and its own hex text, in the same "x" format, is the result.
            byte[] secondBytes = CreateHash(builder.ToString() + password.Trim().ToLower());

            StringBuilder secondBuilder = new StringBuilder( secondBytes.Length );

            foreach( byte theByte in secondBytes )
            {
                secondBuilder.Append( theByte.ToString( "x" ) );
            }

            return secondBuilder.ToString();
        }
        #endregion

        #region Hashing
        // ********************************************************************************
        /// <summary>
        /// Creates a cryptographic key to be used for comparison
        /// </summary>
        /// <param name="value">A string to be hashed</param>
        /// <returns>A SHA1 hash string</returns>
        public static string CreateHashString(string value)
        {
            return CreateHashString( System.Text.Encoding.ASCII.GetBytes( value ) );
        }

        // ********************************************************************************
        /// <summary>
        /// Creates a cryptographic key to be used for comparison
        /// </summary>
        /// <param name="bytes">A byte array to be hashed</param>
        /// <returns>A SHA1 hash string</returns>
        public static string CreateHashString(byte[] bytes)
        {
	        byte[] hash = CreateHash(bytes); 
	        return CreateHexString( hash );
        }

        // ********************************************************************************
        /// <summary>
        /// Creates a cryptographic key to be used for comparison
        /// </summary>
        /// <param name="file">A file to be hashed</param>
        /// <returns>A SHA1 hash string</returns>
        public static string CreateHashString(FileInfo file)
        {
            string retval = string.Empty;
            byte[] hash = null;

            // The using block closes the file stream once the hash has been read.
            using( FileStream stream = file.OpenRead() )
            {
                hash = CreateHash( stream );
                retval = CreateHexString( hash );
            }

            return retval;
        }

        // *******************************************************************************
        private static string CreateHexString(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder( bytes.Length );

            foreach( byte theByte in bytes )
            {
                // "x2" keeps two digits per byte, so a SHA-1 hash always becomes 40 lower-case hex
                // characters.
                builder.Append( theByte.ToString( "x2" ) );
            }

            return builder.ToString();
        }
        #endregion

        #region Encryption/Decryption

        private static Rijndael Prepare(string username)
        {
            username = username.Trim().ToLower();
            string key = username;

            // make sure the key is 32-chars long
            while (key.Length < 32)
            {
                key += username;
            }
            // After the loop the key has at least 32 characters, and it is cut to exactly 32, so
            // "bob" becomes ten copies of "bob" followed by "bo". Encoding.ASCII then gives one
            // byte per character, which yields the 32 bytes a 256-bit key needs.
            key = key.Substring(0, 32);

            // create 256-bit IV from user name hash
            byte[] usernameBytes = CreateHash(username);
            byte[] usernameIV = new byte[32];

            {
                int cursor = 0;
                while (cursor < 32)
                {
                    // The loop tiles the 20-byte SHA-1 hash across the 32-byte buffer. The first
                    // pass copies 20 bytes; because 20 + 20 exceeds 32, the second pass copies
                    // only the remaining 12, leaving cursor at 32.
                    int paddingLength = cursor + usernameBytes.Length > usernameIV.Length ? usernameIV.Length - cursor : usernameBytes.Length;
                    System.Array.Copy(usernameBytes, 0, usernameIV, cursor, paddingLength);
                    cursor += paddingLength;
                }
            }

            Rijndael rijndael = Rijndael.Create ();
            // The block size is 256 bits, which the Rijndael class allows, so the 32-byte IV built
            // above matches the block length.
            rijndael.BlockSize = 256;
            rijndael.KeySize = 256;
            rijndael.Key = System.Text.Encoding.ASCII.GetBytes(key);
            rijndael.IV = usernameIV;

            return rijndael;
        }

        // ********************************************************************************
        public static string ReversableDecrypt (string username, string encryptedPassword)
        {
            // Only the empty string returns early. Any exception from decoding or decrypting,
            // including a null input or invalid Base64, is caught below and also yields an empty
            // string, so callers cannot tell a failed decryption from an empty payload.
            if (encryptedPassword == string.Empty)
            {
                return string.Empty;
            }

            try
            {
                byte[] fileIo = Convert.FromBase64String(encryptedPassword);
                return ReversableDecrypt (username, fileIo);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // ********************************************************************************
        public static string ReversableDecrypt (string key, byte[] cipher)
        {
            // Unlike the string overload, this overload lets exceptions from a wrong key or from
            // corrupt cipher bytes reach the caller.
            Rijndael rijndael = Prepare(key);
            string payload = string.Empty;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(cipher, 0, cipher.Length);
                memoryStream.Seek(0, SeekOrigin.Begin);

                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(rijndael.Key, rijndael.IV), CryptoStreamMode.Read))
                {
                    // StreamReader decodes as UTF-8 by default, and the encrypt side writes ASCII
                    // bytes, which are valid UTF-8, so the text round-trips.
                    using (StreamReader streamReader = new StreamReader(cryptoStream))
                    {
                        payload = streamReader.ReadToEnd();
                    }
                }
            }
            return payload;
        }

        // ********************************************************************************
        public static string ReversableEncrypt (string username, string password)
        {
            byte[] cryptedBytes;
            return ReversableEncrypt (username, password, out cryptedBytes);
        }

        // ********************************************************************************
        public static string ReversableEncrypt (string key, string payload, out byte[] cryptedBytes)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("username");
            }

            Rijndael rijndael = Prepare(key);
            cryptedBytes = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(rijndael.Key, rijndael.IV), CryptoStreamMode.Write))
                {
                    // Encoding.ASCII turns each non-ASCII character of the payload into '?', so
                    // such characters do not survive a round trip.
                    byte[] passwordBytes = System.Text.Encoding.ASCII.GetBytes(payload);

                    cryptoStream.Write(passwordBytes, 0, passwordBytes.Length);
                    // FlushFinalBlock writes the padded last block before ToArray reads the memory
                    // stream; the CryptoStream is only disposed afterwards, so without this call
                    // the final block would be missing from the bytes.
                    cryptoStream.FlushFinalBlock();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    cryptedBytes = memoryStream.ToArray();
                }
            }
            return System.Convert.ToBase64String(cryptedBytes);
        }
        #endregion
    }
}
