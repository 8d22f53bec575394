// Stand-in for AForge.NET's AForge.Imaging.Filters.ResizeNearestNeighbor, which no registry serves:
// only the members that RotationFilter calls, written from its use.
using System.Drawing;
using Stubs;

namespace AForge.Imaging.Filters
{
    public class ResizeNearestNeighbor
    {
        public ResizeNearestNeighbor(int newWidth, int newHeight)
        {
            NewWidth = newWidth;
            NewHeight = newHeight;
        }

        public int NewWidth { get; set; }

        public int NewHeight { get; set; }

        // A new bitmap of NewWidth x NewHeight, sampled nearest-neighbour from the source.
        public Bitmap Apply(Bitmap image)
        {
            var source = Pixels.Read(image);
            var result = new int[NewWidth * NewHeight];
            for (int y = 0; y < NewHeight; y++)
            {
                int sourceY = y * image.Height / NewHeight;
                for (int x = 0; x < NewWidth; x++)
                {
                    result[y * NewWidth + x] = source[sourceY * image.Width + x * image.Width / NewWidth];
                }
            }

            return Pixels.Write(NewWidth, NewHeight, result);
        }
    }
}
