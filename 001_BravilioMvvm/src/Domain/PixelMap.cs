using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// A grey image in the binary PGM format: "P5", width, height and the largest grey value, with
    /// comment lines starting with '#' between them, then one byte a sample.
    /// </summary>
    public class PixelMap
    {
        /// <summary>
        /// Reads the image from the stream.
        /// </summary>
        /// <exception cref="InvalidDataException">The data is no PGM image.</exception>
        public PixelMap(Stream stream)
        {
            var comment = new StringBuilder();
            if (ReadToken(stream, comment) != "P5")
            {
                throw new InvalidDataException("The data is no PGM image.");
            }

            Width = int.Parse(ReadToken(stream, comment));
            Height = int.Parse(ReadToken(stream, comment));
            int maxValue = int.Parse(ReadToken(stream, comment));
            Comment = comment.ToString();
            Pixels = new byte[Width * Height];
            for (int i = 0; i < Pixels.Length; i++)
            {
                int value = stream.ReadByte();
                if (value == -1)
                {
                    throw new InvalidDataException("The PGM image ends too soon.");
                }

                Pixels[i] = (byte)(value * 255 / maxValue);
            }
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The grey values, row by row, scaled to 0..255.
        /// </summary>
        public byte[] Pixels { get; }

        /// <summary>
        /// The comment lines of the header, each with its '#', joined by new lines.
        /// </summary>
        public string Comment { get; }

        /// <summary>
        /// The image as a bitmap.
        /// </summary>
        public Bitmap GreyMap
        {
            get
            {
                var bitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                var row = new byte[data.Stride];
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        row[3 * x] = row[(3 * x) + 1] = row[(3 * x) + 2] = Pixels[(y * Width) + x];
                    }

                    Marshal.Copy(row, 0, data.Scan0 + (y * data.Stride), row.Length);
                }

                bitmap.UnlockBits(data);
                return bitmap;
            }
        }

        /// <summary>
        /// Reads the next header word, adding comment lines to the comment on the way. After the
        /// last header word one white space character ends the header.
        /// </summary>
        private static string ReadToken(Stream stream, StringBuilder comment)
        {
            var token = new StringBuilder();
            int c;
            while ((c = stream.ReadByte()) != -1)
            {
                if (c == '#' && token.Length == 0)
                {
                    comment.Append(comment.Length > 0 ? "\n#" : "#");
                    while ((c = stream.ReadByte()) != -1 && c != '\n' && c != '\r')
                    {
                        comment.Append((char)c);
                    }
                }
                else if (char.IsWhiteSpace((char)c))
                {
                    if (token.Length > 0)
                    {
                        return token.ToString();
                    }
                }
                else
                {
                    token.Append((char)c);
                }
            }

            if (token.Length == 0)
            {
                throw new InvalidDataException("The PGM image ends too soon.");
            }

            return token.ToString();
        }
    }
}
