// Stand-in for AForge.NET's AForge.Imaging.Filters.RotateNearestNeighbor, which no registry serves:
// only the members that RotationFilter calls, written from its use.
using System;
using System.Drawing;
using Stubs;

namespace AForge.Imaging.Filters
{
    public class RotateNearestNeighbor
    {
        private readonly bool keepSize;

        public RotateNearestNeighbor(double angle, bool keepSize)
        {
            Angle = angle;
            this.keepSize = keepSize;
        }

        // degrees, counter-clockwise
        public double Angle { get; set; }

        // A new bitmap of the source turned by Angle, sampled nearest-neighbour: the bounding box of the turned
        // source, its uncovered corners black, or the source's size when keepSize.
        public Bitmap Apply(Bitmap image)
        {
            int width = image.Width, height = image.Height;
            var radians = Angle * Math.PI / 180.0;
            double cos = Math.Cos(radians), sin = Math.Sin(radians);
            int newWidth = keepSize ? width : (int)Math.Round(width * Math.Abs(cos) + height * Math.Abs(sin));
            int newHeight = keepSize ? height : (int)Math.Round(width * Math.Abs(sin) + height * Math.Abs(cos));

            var source = Pixels.Read(image);
            var result = new int[newWidth * newHeight];
            double centerX = (width - 1) / 2.0, centerY = (height - 1) / 2.0;
            double newCenterX = (newWidth - 1) / 2.0, newCenterY = (newHeight - 1) / 2.0;
            for (int y = 0; y < newHeight; y++)
            {
                for (int x = 0; x < newWidth; x++)
                {
                    double dx = x - newCenterX, dy = y - newCenterY;
                    var sourceX = (int)Math.Round(centerX + dx * cos - dy * sin);
                    var sourceY = (int)Math.Round(centerY + dx * sin + dy * cos);
                    bool inside = sourceX >= 0 && sourceX < width && sourceY >= 0 && sourceY < height;
                    result[y * newWidth + x] = inside ? source[sourceY * width + sourceX] : Color.Black.ToArgb();
                }
            }

            return Pixels.Write(newWidth, newHeight, result);
        }
    }
}
