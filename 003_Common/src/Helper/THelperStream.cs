/*
 * Copies a stream in 4096-byte chunks up to a size cap, and reads a whole stream into a byte array
 * that is null when the cap is exceeded.
 */
using System.IO;

namespace Common.Helper
{
    public class THelperStream
    {
        public static bool CopyStream(Stream inputStream, Stream outputStream, int limitSize)
        {
            byte[] buffer = TSuper.AllocByteArray(4096);
            int downloadedSize = 0;

            do
            {
                // End of input (Read returning 0 or less) is the only path that returns true.
                int localDownloadedSize = inputStream.Read(buffer, 0, buffer.Length);
                if (localDownloadedSize <= 0)
                {
                    return true;
                }

                // The cap is checked only after each chunk is written. With limitSize 5000, the
                // first read brings the total to 4096 and the loop continues; a second full read
                // brings it to 8192, the loop stops, and false is returned with those bytes
                // already in outputStream.
                downloadedSize = downloadedSize + localDownloadedSize;
                outputStream.Write(buffer, 0, localDownloadedSize);
            }
            while (limitSize != 0 && downloadedSize <= limitSize);

            return false;
        }

        public static byte[] ReadAllStream_IFP(Stream inputStream, int limitSize)
        {
            using (MemoryStream pixelData = new MemoryStream())
            {
                // On false, the partial copy in the memory stream is discarded and null is
                // returned.
                bool ok = CopyStream(inputStream, pixelData, limitSize);
                if (ok)
                {
                    return pixelData.ToArray();
                }
                return null;
            }
        }
    }
}
