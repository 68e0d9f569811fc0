using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CompressionLib.Codec
{
    /// <summary>
    /// 압축 컬럼 값을 GZip + Base64 문자열로 변환합니다.
    /// </summary>
    internal static class ColumnCodec
    {
        internal static string CompressStringToBase64(string text)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        internal static string DecompressStringFromBase64(string base64)
        {
            using (GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
