using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Turns the data attached to traces and error reports into bytes and back.
    /// </summary>
    public static class ByteConversions
    {
        public static byte[] ConvertStringToBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? "");
        }

        public static string ConvertBytesToString(byte[] data)
        {
            return data == null ? "" : Encoding.UTF8.GetString(data);
        }

        /// <summary>The bytes read in the encoding given, e.g. an X12 file in ASCII or Unicode.</summary>
        public static string ConvertBytesToString(byte[] data, EncodingType encoding)
        {
            Encoding enc = encoding == EncodingType.ASCII ? Encoding.ASCII
                : encoding == EncodingType.Unicode ? Encoding.Unicode
                : encoding == EncodingType.UTF7 ? Encoding.UTF7 : Encoding.UTF8;
            return data == null ? "" : enc.GetString(data);
        }

        /// <summary>A serializable object in binary form, gzip-compressed unless compress is false.</summary>
        public static byte[] ConvertObjectToBytes(object obj, bool compress = true)
        {
            using (var stream = new MemoryStream())
            {
                if (compress)
                {
                    using (var zip = new GZipStream(stream, CompressionMode.Compress, true))
                        new BinaryFormatter().Serialize(zip, obj);
                }
                else
                {
                    new BinaryFormatter().Serialize(stream, obj);
                }
                return stream.ToArray();
            }
        }
    }
}
