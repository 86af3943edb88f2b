using System.IO;

namespace Util
{
    /// <summary>
    /// Stream copy helper with a fixed read buffer.
    /// </summary>
    internal static class Streams
    {
        /// <summary>
        /// Copies all bytes from one stream to the other.
        /// </summary>
        /// <param name="source">The source stream to copy from.</param>
        /// <param name="destination">The destination stream to copy to.</param>
        /// <param name="bufferSize">The size of the buffer to use. The default is 80 KB.</param>
        public static void CopyTo(this Stream source, Stream destination, int bufferSize = 80 * 1024)
        {
            var buffer = new byte[bufferSize];
            int read;

            // Read returns 0 only at the end of the stream, so partial reads are written out and
            // the loop continues.
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
    }
}
