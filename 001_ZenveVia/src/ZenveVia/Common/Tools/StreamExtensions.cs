/*
 * Extension methods that read a whole stream into memory, either as text lines decoded with a
 * chosen encoding (UTF-8 by default) or as a byte array filled by repeated reads, sync or async.
 * The byte readers size their buffer from Length, so the stream must report its length.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ZenveVia.Common.Tools
{
    public static class StreamExtensions
    {
        public static IReadOnlyCollection<string> ReadAllLines(this Stream stream)
        {
            return ReadAllLines(stream, Encoding.UTF8);
        }

        public static IReadOnlyCollection<string> ReadAllLines(this Stream stream, Encoding encoding)
        {
            // Disposing the reader also disposes the stream, so the caller cannot use the stream
            // afterwards.
            using (var reader = new StreamReader(stream, encoding))
            {
                var lines = new List<string>();
                while (true)
                {
                    // ReadLine strips the line terminator and returns null only at end of stream,
                    // so an empty stream yields an empty list.
                    var line = reader.ReadLine();

                    if (line == null)
                        break;

                    lines.Add(line);
                }

                return lines;
            }
        }

        public static byte[] ReadAllBytes(this Stream stream)
        {
            int index = 0;
            long fileLength = stream.Length;
            // Lengths over int.MaxValue cannot fit in one array and are rejected up front.
            if (fileLength > int.MaxValue)
                throw new IOException("The stream is too long");
            int contentLength = (int)fileLength;
            byte[] bytes = new byte[contentLength];
            // Read may return fewer bytes than asked, so the loop advances. For Length 10, a read
            // of 6 leaves index 6 and 4 to go, and a read of 4 ends the loop. Reading starts at
            // the current position, so a stream not at its start reaches end of stream early and
            // throws.
            while (contentLength > 0)
            {
                int bytesRead = stream.Read(bytes, index, contentLength);
                if (bytesRead == 0)
                    throw new EndOfStreamException();
                index += bytesRead;
                contentLength -= bytesRead;
            }
            return bytes;
        }

        /// <summary>
        /// This runs the same loop as ReadAllBytes using ReadAsync; a zero-length read before the
        /// buffer is full throws EndOfStreamException.
        /// </summary>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
        {
            int index = 0;
            long fileLength = stream.Length;
            if (fileLength > int.MaxValue)
                throw new IOException("The stream is too long");
            int contentLength = (int)fileLength;
            var bytes = new byte[contentLength];
            while (contentLength > 0)
            {
                int bytesRead = await stream.ReadAsync(bytes, index, contentLength);

                if (bytesRead == 0)
                    throw new EndOfStreamException();

                index += bytesRead;
                contentLength -= bytesRead;
            }

            return bytes;
        }
    }
}
