using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TelraNix
{
    /// <summary>
    /// Symmetric string encryption with a key derived from a passphrase; Encrypt and Decrypt must
    /// be called with identical passphrase, salt, hash name, iteration count, IV and key size or
    /// decryption yields nothing usable.
    /// </summary>
    public class AES
    {
        /// <summary>
        /// Returns Base64 of the CBC ciphertext. The IV string must encode to exactly 16 ASCII
        /// bytes (the Rijndael default block size) and keySize must be 128, 192 or 256, otherwise
        /// CreateEncryptor throws.
        /// </summary>
        public string Encrypt(string plainText,
                              string passPhrase,
                              string saltValue,
                              string hashAlgorithm,
                              int passwordIterations,
                              string initVector,
                              int keySize)
    {
            // Convert strings into byte arrays.
            // Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
            // encoding.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            // ASCII turns each non-ASCII character into '?', so two salts that differ only in such
            // characters derive the same key.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our plaintext into a byte array.
            // Let us assume that plaintext contains UTF8-encoded characters.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // First, we must create a password, from which the key will be derived.
            // This password will be generated from the specified passphrase and 
            // salt value. The password will be created using the specified hash 
            // algorithm. Password creation can be done in several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, 
                                                                   saltValueBytes, 
                                                                   hashAlgorithm, 
                                                                   passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate encryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes,
                                                                      initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream();

            // Define cryptographic stream (always use Write mode for encryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, 
                                                         encryptor,
                                                         CryptoStreamMode.Write);
            // Start encrypting.
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

            // Finish encrypting.
            cryptoStream.FlushFinalBlock();

            // Convert our encrypted data from a memory stream into a byte array.
            byte[] cipherTextBytes = memoryStream.ToArray();

            // Close both streams.
            memoryStream.Close();
            // Closing the CryptoStream after the MemoryStream still works because ToArray already
            // copied the ciphertext and the final block was flushed.
            cryptoStream.Close();

            // Convert encrypted data into a base64-encoded string.
            string cipherText = Convert.ToBase64String(cipherTextBytes);

            // Return encrypted string.
            return cipherText;
    }

        /// <summary>
        /// Any failure (bad Base64, wrong key, padding error) is swallowed and reported as an empty
        /// string, so callers cannot tell a failed decrypt from an empty plaintext.
        /// </summary>
        public string Decrypt(string cipherText,
                              string passPhrase,
                              string saltValue,
                              string hashAlgorithm,
                              int passwordIterations,
                              string initVector,
                              int keySize)
    {
        // A single Read call is relied on to return the whole plaintext; it is sized to the
        // ciphertext length, which is always at least as long as the padded plaintext.
        try
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            // Must match the encoding used in Encrypt exactly, or the derived key differs.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // First, we must create a password, from which the key will be 
            // derived. This password will be generated from the specified 
            // passphrase and salt value. The password will be created using
            // the specified hash algorithm. Password creation can be done in
            // several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                                saltValueBytes,
                                                                hashAlgorithm,
                                                                passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate decryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(
                                                             keyBytes,
                                                             initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for decryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                      decryptor,
                                                      CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 
                                                       0, 
                                                       plainTextBytes.Length);

            // Close both streams.
            memoryStream.Close();
            // Only decryptedByteCount bytes are meaningful; the rest of the buffer is zero-filled
            // slack.
            cryptoStream.Close();

            // Convert decrypted data into a string. 
            // Let us assume that the original plaintext string was UTF8-encoded.
            string plainText = Encoding.UTF8.GetString(plainTextBytes, 
                                                       0, 
                                                       decryptedByteCount);
            // Example: a 20-byte plaintext pads to 32 bytes of ciphertext, and decryptedByteCount
            // is 20.
            return plainText;		
        }
        catch
        {
            return string.Empty;
        }
    }
}
}
