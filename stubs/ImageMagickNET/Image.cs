// Stand-in for the ImageMagickNET wrapper's Image, which no registry serves: only the members that
// ImageLabelFilter calls, written from its use on System.Drawing.
using System;
using System.Drawing;
using System.IO;
using Stubs;

namespace ImageMagickNET
{
    public class Image : IDisposable
    {
        private readonly int width;
        private readonly int height;
        private int[] pixels;

        // Decodes an encoded image (PNG, BMP, JPEG, ...).
        public Image(byte[] blob)
        {
            using (var stream = new MemoryStream(blob))
            using (var bitmap = new Bitmap(stream))
            {
                width = bitmap.Width;
                height = bitmap.Height;
                pixels = Pixels.Read(bitmap);
            }
        }

        // Atop: under the overlay each pixel becomes overlay * alpha + this * (1 - alpha), keeping its own alpha.
        public void Composite(Image overlay, int x, int y, CompositeOperator op)
        {
            // The op argument is never read in this stub; every call blends as Atop, whereas the
            // library follows the operator given.
            for (int oy = Math.Max(0, -y); oy < overlay.height && y + oy < height; oy++)
            {
                for (int ox = Math.Max(0, -x); ox < overlay.width && x + ox < width; ox++)
                {
                    var top = Color.FromArgb(overlay.pixels[oy * overlay.width + ox]);
                    int index = (y + oy) * width + x + ox;
                    var bottom = Color.FromArgb(pixels[index]);
                    pixels[index] = Color.FromArgb(bottom.A, Blend(top.R, bottom.R, top.A), Blend(top.G, bottom.G, top.A),
                        Blend(top.B, bottom.B, top.A)).ToArgb();
                }
            }
        }

        private static int Blend(int top, int bottom, int alpha)
        {
            return (top * alpha + bottom * (255 - alpha) + 127) / 255;
        }

        public Bitmap ToBitmap()
        {
            return Pixels.Write(width, height, pixels);
        }

        public void Dispose()
        {
            pixels = null;
        }
    }
}
