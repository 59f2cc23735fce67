/*
 * Copies every remaining byte from the source stream into the target in 64 KB chunks, stopping
 * when Read returns zero, and leaves both streams open.
 */
using System;
using System.IO;

namespace TestPlanWordWriter.Common
{
    public class StreamUtil
    {
        private const int BUFFER_LENGTH = 64 * 1024;

        public static void CopyStream(Stream sourceStream, Stream targetStream)
        {
            var buf = new Byte[BUFFER_LENGTH];
            var bytesRead = sourceStream.Read(buf, 0, buf.Length);

            while (bytesRead > 0)
            {
                targetStream.Write(buf, 0, bytesRead);
                bytesRead = sourceStream.Read(buf, 0, buf.Length);
            }
        }
    }
}
