using System.IO;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>Stream reading helpers.</summary>
    public static class StreamHelper
    {
        /// <summary>Reads the stream from its current position to its end.</summary>
        public static byte[] ReadBytesToEnd(Stream stream)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
