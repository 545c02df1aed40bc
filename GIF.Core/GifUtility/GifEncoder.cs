using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace GIF.Core.GifUtility
{
    /// <summary>
    /// Writes an animated GIF89a to a stream, one frame at a time. Each frame is quantised by
    /// System.Drawing's own GIF encoder; its colour table and image data are copied under this
    /// encoder's headers.
    /// </summary>
    public class GifEncoder : IDisposable
    {
        private readonly Stream stream;
        private readonly int? width;
        private readonly int? height;
        private readonly int repeatCount;
        private bool headerWritten;

        /// <summary>
        /// Without a width or height the first frame's size is used. A repeatCount of 0 loops
        /// forever.
        /// </summary>
        public GifEncoder(Stream stream, int? width, int? height, int repeatCount)
        {
            this.stream = stream;
            this.width = width;
            this.height = height;
            this.repeatCount = repeatCount;
        }

        /// <summary>
        /// Adds a frame placed at x, y that shows for delay (kept in hundredths of a second).
        /// </summary>
        public void AddFrame(Image image, int x, int y, TimeSpan delay)
        {
            byte[] gif;
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Gif);
                gif = ms.ToArray();
            }
            if (!headerWritten)
            {
                WriteHeader(width ?? image.Width, height ?? image.Height);
            }

            // Header and logical screen descriptor take 13 bytes; the global table follows.
            int pos = 13, tableStart = 0, tableFlags = gif[10];
            if ((gif[10] & 0x80) != 0)
            {
                tableStart = 13;
                pos += 3 << ((gif[10] & 7) + 1);
            }
            int transparent = -1;
            while (gif[pos] == 0x21)
            {
                // A graphic control extension may carry the transparent colour index.
                if (gif[pos + 1] == 0xF9 && (gif[pos + 3] & 1) != 0)
                {
                    transparent = gif[pos + 6];
                }
                pos = SkipBlocks(gif, pos + 2);
            }
            if (gif[pos] != 0x2C)
            {
                throw new InvalidDataException("No image in the frame's GIF data.");
            }
            int descriptor = pos;
            int interlace = gif[pos + 9] & 0x40;
            pos += 10;
            if ((gif[descriptor + 9] & 0x80) != 0)
            {
                tableStart = pos;
                tableFlags = gif[descriptor + 9];
                pos += 3 << ((tableFlags & 7) + 1);
            }
            int dataEnd = SkipBlocks(gif, pos + 1);

            // Graphic control extension: restore to background after the frame, then the delay.
            int hundredths = (int)Math.Round(delay.TotalMilliseconds / 10);
            stream.Write(new byte[] { 0x21, 0xF9, 4, (byte)(8 | (transparent >= 0 ? 1 : 0)) }, 0, 4);
            WriteShort(hundredths);
            stream.Write(new byte[] { (byte)Math.Max(transparent, 0), 0 }, 0, 2);

            // Image descriptor with the frame's colours as its local table.
            stream.WriteByte(0x2C);
            WriteShort(x + BitConverter.ToUInt16(gif, descriptor + 1));
            WriteShort(y + BitConverter.ToUInt16(gif, descriptor + 3));
            stream.Write(gif, descriptor + 5, 4);
            if (tableStart > 0)
            {
                stream.WriteByte((byte)(0x80 | interlace | (tableFlags & 7)));
                stream.Write(gif, tableStart, 3 << ((tableFlags & 7) + 1));
            }
            else
            {
                stream.WriteByte((byte)interlace);
            }
            stream.Write(gif, pos, dataEnd - pos);
        }

        /// <summary>
        /// Writes the trailer. The stream stays open.
        /// </summary>
        public void Dispose()
        {
            if (headerWritten)
            {
                stream.WriteByte(0x3B);
                stream.Flush();
                headerWritten = false;
            }
        }

        private void WriteHeader(int screenWidth, int screenHeight)
        {
            var signature = Encoding.ASCII.GetBytes("GIF89a");
            stream.Write(signature, 0, signature.Length);
            WriteShort(screenWidth);
            WriteShort(screenHeight);
            // No global colour table, background 0, no aspect ratio.
            stream.Write(new byte[] { 0, 0, 0 }, 0, 3);

            // NETSCAPE2.0 application extension holding the loop count.
            stream.Write(new byte[] { 0x21, 0xFF, 11 }, 0, 3);
            var app = Encoding.ASCII.GetBytes("NETSCAPE2.0");
            stream.Write(app, 0, app.Length);
            stream.Write(new byte[] { 3, 1 }, 0, 2);
            WriteShort(repeatCount);
            stream.WriteByte(0);
            headerWritten = true;
        }

        private void WriteShort(int value)
        {
            stream.WriteByte((byte)(value & 0xFF));
            stream.WriteByte((byte)((value >> 8) & 0xFF));
        }

        /// <summary>
        /// Returns the position after the data sub-blocks starting at pos and their terminator.
        /// </summary>
        private static int SkipBlocks(byte[] data, int pos)
        {
            while (data[pos] != 0)
            {
                pos += data[pos] + 1;
            }
            return pos + 1;
        }
    }
}
