using System.IO;
using System.IO.Compression;

namespace Check.R.Shared.Utils
{
    /// <summary>
    /// GZip compression of whole buffers, for the compressed requests, replies and files exchanged
    /// with the console.
    /// </summary>
    public static class ZipHelper
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                    gzip.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }

        /// <summary>
        /// Throws InvalidDataException when data is not GZip.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
