/*
 * Holds one Rijndael instance, set up either with a random key and IV or with a key taken from a
 * string, and uses it to encrypt text into bytes and decrypt bytes back into text. Encrypt,
 * Decrypt and the two transform getters all share that key, IV, mode and padding, so bytes decrypt
 * only through an instance configured with the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using GALVOVEL.Utils;

namespace Encryption
{
    internal class AesCipher:Singleton<AesCipher>
    {
        RijndaelManaged rijndael;
        public AesCipher()
        {
            rijndael = null;
            KeyGen();
        }
        public AesCipher(string key)
        {        
            rijndael = null;
            KeyIVGen(key);
        }

        private void KeyGen()
        {
            //Key, IV 자동 생성

            rijndael = new RijndaelManaged();
            rijndael.KeySize = 256;
            rijndael.BlockSize = 128;
            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.GenerateIV();
            // Key and IV are random per instance, and no member here returns them.
            rijndael.GenerateKey();

        }

        private void KeyIVGen(string key)
        {
            //key 문자열로 입력

           
            byte[] temp = UTF8Encoding.UTF8.GetBytes(key);
            // The key's UTF-8 bytes fill this 16-byte buffer: longer input is cut to its first 16
            // bytes and shorter input is followed by zeros, so "abc" gives 0x61, 0x62, 0x63 and
            // thirteen zero bytes. The same buffer serves as key and IV.
            byte[] _key = new byte[16];

            int keylen = temp.Length;
            if (keylen > _key.Length)
            {
                keylen = _key.Length;
            }//end.. if store key length is bigger than used length


            System.Array.Copy(temp, _key, keylen);

            rijndael = new RijndaelManaged();
            rijndael.KeySize = 128;
            rijndael.BlockSize = 128;
            rijndael.Key = _key;
            rijndael.IV = _key;
            rijndael.Mode = CipherMode.CBC;
            // Zeros padding fills the last block with 0x00 bytes, which Decrypt removes with
            // TrimEnd.
            rijndael.Padding = PaddingMode.Zeros;

        }

        internal byte[] Encrypt(string text)
        {
            //Encryption
            if (text == null || text.Length <= 0)
                throw new ArgumentNullException("origin data");
            if (rijndael.Key == null || rijndael.Key.Length == 0)
                throw new Exception("fail to load");
            if (rijndael.IV == null || rijndael.IV.Length == 0)
                throw new Exception("fail to loaded");

            byte[] result = null;
            ICryptoTransform encryptor = rijndael.CreateEncryptor();

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(text);
                    }
                    // Read only after the StreamWriter is disposed, since that closes the
                    // CryptoStream and writes the final padded block into ms.
                    result = ms.ToArray();
                }
            }

            return result;
        }

        internal string Decrypt(byte[] encryptedReceive)
        {
            //Decryption
            if (encryptedReceive == null || encryptedReceive.Length == 0)
                throw new ArgumentNullException("origin data");
            if (rijndael.Key == null || rijndael.Key.Length == 0)
                throw new Exception("fail to load");
            if (rijndael.IV == null || rijndael.IV.Length == 0)
                throw new Exception("fail to loaded");

            string plain = string.Empty;
            ICryptoTransform decryptor = rijndael.CreateDecryptor();

            using (MemoryStream ms = new MemoryStream(encryptedReceive))
            {
                using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader sr = new StreamReader(cs))
                    {
                        // Trimming also drops any NUL characters that really ended the original
                        // text.
                        plain = sr.ReadToEnd().TrimEnd('\0'); // a string key pads with Zeros
                    }
                }
            }
            return plain;
        }

        /// <summary>
        /// Give callers transforms with this instance's key and IV for their own streams.
        /// </summary>
        internal ICryptoTransform GetEncryptor()
        {
            return rijndael.CreateEncryptor();
        }

        internal ICryptoTransform GetDecryptor()
        {
            return rijndael.CreateDecryptor();
        }
    }
}
