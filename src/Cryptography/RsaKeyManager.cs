/*
 * Creates one RSA key pair when the instance is built and keeps its public and private parameters
 * for the instance's lifetime. GetPublicKeyPem hand-builds the DER bytes of a SubjectPublicKeyInfo
 * structure from the public parameters, using EncodeLength and EncodeIntegerBigEndian for each
 * field, then caches the PEM text. Encrypt and Decrypt each create a fresh provider and import the
 * stored public or private parameters, both using OAEP padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GALVOVEL.Utils;

namespace Cryptography
{
    internal class RsaKeyManager:Singleton<RsaKeyManager>
    {
        /// <summary>
        /// Bit size given to every provider this class creates; in Encrypt and Decrypt the imported
        /// parameters decide the key actually used.
        /// </summary>
        int keySize;
        /// <summary>
        /// Empty until GetPublicKeyPem first builds the PEM text, then returned as is.
        /// </summary>
        string rsaPublicKeyString;
        RSAParameters _privateKey;
        RSAParameters _publicKey;
        public RsaKeyManager()
        {
            keySize = 2048; //기본 사이즈

            rsaPublicKeyString = string.Empty;
            RSAKeyGen(); // (0) 최초 생성
        }

        void RSAKeyGen()
        {
            using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize); // (1)

            //공개키, 개인키 갖고있기
            _privateKey = rsa.ExportParameters(true);
            _publicKey = rsa.ExportParameters(false);
        }

        public string GetPublicKeyPem()
        {
            //pem형식의 인증서 생성 및 셋팅
            if (!string.IsNullOrEmpty(rsaPublicKeyString))
            {
                return rsaPublicKeyString;
            }

            // Fields are built innermost first in nested memory streams, because each enclosing
            // tag needs the exact length of its contents before they are written. For a 2048-bit
            // key the RSAPublicKey contents come to 266 bytes, the BIT STRING to 271, the outer
            // contents to 290 and the whole structure to 294 bytes.
            StringWriter stringWriter = new StringWriter();

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter binaryWriter = new BinaryWriter(stream); // (4)

                //subjectPublicKeyInfo SEQUENCE
                binaryWriter.Write((byte)0x30);
                using (MemoryStream ms_obj = new MemoryStream())
                {
                    BinaryWriter bw_obj = new BinaryWriter(ms_obj);

                    //algorithm SEQUENCE
                    bw_obj.Write((byte)0x30);
                    // 13 counts what follows in this sequence: OID tag and length (2), nine OID
                    // bytes (9), NULL tag and length (2).
                    EncodeLength(bw_obj, 0x0D); // length of AlgorithmIdentifier
                    //OBJECT IDENTIFIER
                    bw_obj.Write((byte)0x06);
                    byte[] encodedOID = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };
                    EncodeLength(bw_obj, encodedOID.Length);
                    bw_obj.Write(encodedOID);
                    //parameters NULL
                    bw_obj.Write((byte)0x05);
                    EncodeLength(bw_obj, 0x00); // length

                    //subjectPublicKey BIT STRING
                    bw_obj.Write((byte)0x03);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        BinaryWriter bw = new BinaryWriter(ms);
                        // The first BIT STRING byte counts unused bits in the last byte, zero
                        // since the key fills whole bytes.
                        bw.Write((byte)0x00);
                        //RSAPublicKey SEQUENCE
                        bw.Write((byte)0x30);
                        using (MemoryStream ms2 = new MemoryStream())
                        {
                            BinaryWriter bw2 = new BinaryWriter(ms2);
                            EncodeIntegerBigEndian(bw2, _publicKey.Modulus, true); // (8) <-- public modulus (N)
                            EncodeIntegerBigEndian(bw2, _publicKey.Exponent, true); // (9) <-- publickey (E)
                            int length = (int)ms2.Length;
                            EncodeLength(bw, length);
                            bw.Write(ms2.GetBuffer(), 0, length);
                        }

                        int bitStringLength = (int)ms.Length;
                        EncodeLength(bw_obj, bitStringLength);
                        bw_obj.Write(ms.GetBuffer(), 0, bitStringLength);
                    }

                    int length_obj = (int)ms_obj.Length;
                    EncodeLength(binaryWriter, length_obj);
                    binaryWriter.Write(ms_obj.GetBuffer(), 0, length_obj);
                }

                // 294 bytes give 392 Base64 characters, split into six 64-character lines and a
                // last line of 8.
                char[] pemArray = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length).ToCharArray();
                stringWriter.Write("-----BEGIN PUBLIC KEY-----\n");
                for (int i = 0; i < pemArray.Length; i += 64)
                {
                    stringWriter.Write(pemArray, i, Math.Min(64, pemArray.Length - i));
                    stringWriter.Write("\n");
                }
                stringWriter.Write("-----END PUBLIC KEY-----");

            }
            rsaPublicKeyString = stringWriter.ToString();
            return rsaPublicKeyString;
        }

        /// <summary>
        /// Values below 128 take one byte; larger ones take a count byte with its top bit set, then
        /// the length big-endian. For 266 the loop shifts to 1 and then 0, so two bytes follow:
        /// 0x82, 0x01, 0x0A.
        /// </summary>
        void EncodeLength(BinaryWriter stream, int length)
        {//인코드 
            if (length < 0) throw new ArgumentOutOfRangeException("length", "Length must be non-negative");
            if (length < 0x80)
            {
                // Short form
                stream.Write((byte)length);
            }
            else
            {
                // Long form
                int temp = length;
                int bytesRequired = 0;
                while (temp > 0)
                {
                    temp >>= 8;
                    bytesRequired++;
                }
                stream.Write((byte)(bytesRequired | 0x80));
                for (int i = bytesRequired - 1; i >= 0; i--)
                {
                    stream.Write((byte)((length >> (8 * i)) & 0xff));
                }
            }
        }//end.. EncodeLength(BinaryWriter stream, int length)
        /// <summary>
        /// Leading zero bytes are skipped, and an empty or all-zero array becomes the single byte
        /// 0. When forceUnsigned is set and the first kept byte is 0x80 or above, a 0x00 is
        /// prepended so the value does not read as negative: a 256-byte modulus with its top bit
        /// set becomes 0x02, 0x82, 0x01, 0x01, 0x00 and the 256 bytes.
        /// </summary>
        void EncodeIntegerBigEndian(BinaryWriter stream, byte[] value, bool forceUnsigned = true)
        {
            stream.Write((byte)0x02); // INTEGER

            int prefixZeros = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] != 0) break;
                prefixZeros++;
            }

            if (value.Length - prefixZeros == 0)
            {
                EncodeLength(stream, 1);
                stream.Write((byte)0);
            }
            else
            {
                if (forceUnsigned && value[prefixZeros] > 0x7f)
                {
                    // Add a prefix zero to force unsigned if the MSB is 1
                    EncodeLength(stream, value.Length - prefixZeros + 1);
                    stream.Write((byte)0);
                }
                else
                {
                    EncodeLength(stream, value.Length - prefixZeros);
                }
                for (int i = prefixZeros; i < value.Length; i++)
                {
                    stream.Write(value[i]);
                }
            }
        }

        /// <summary>
        /// Input must already be Base64; its decoded bytes are encrypted with the public key and
        /// the ciphertext returned as Base64. With a 2048-bit key and this OAEP mode, more than 214
        /// decoded bytes make the provider throw.
        /// </summary>
        internal string Encrypt(string msg)
        {
            using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize);

            // Import public key 
            rsa.ImportParameters(_publicKey);
            byte[] cipher = Convert.FromBase64String(msg);
            byte[] encodedData = rsa.Encrypt(cipher, true);
            return Convert.ToBase64String(encodedData);
        }

        internal string Decrypt(string encodeMsg)
        {
            using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize);

            rsa.ImportParameters(_privateKey);

            byte[] cipher = Convert.FromBase64String(encodeMsg);
            byte[] decryptedData = rsa.Decrypt(cipher, true);


            // The recovered bytes are returned as text decoded with Encoding.Default rather than
            // re-encoded as Base64.
            return Encoding.Default.GetString(decryptedData);
        }
    }
}
