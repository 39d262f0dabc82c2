using System;
using System.IO;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides support for console handling
    /// </summary>
    public static class Console
    {
        /// <summary>
        /// Read the required number of bytes from the console
        /// </summary>
        /// <param name="byteCount"></param>
        public static byte[] ReadBytes(int byteCount)
        {
            byte[] bytes = new byte[byteCount];
            try
            {
                using (Stream inputStream = System.Console.OpenStandardInput())
                {
                    int totalRead = 0;
                    while (totalRead < byteCount)
                    {
                        int read = inputStream.Read(bytes, totalRead, byteCount - totalRead);
                        if (read <= 0)
                            break;
                        totalRead += read;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read content", ex);
            }
            return bytes;
        }

        /// <summary>
        /// Write a stream to the console
        /// </summary>
        /// <param name="stream"></param>
        public static void WriteStream(MemoryStream stream)
        {
            stream.WriteTo(System.Console.OpenStandardOutput());
        }
    }
}
