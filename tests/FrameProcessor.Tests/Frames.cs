using System;
using System.Drawing;

namespace FrameProcessor.Tests
{
    internal static class Frames
    {
        internal static readonly Color Gray = Color.FromArgb(255, 100, 100, 100);

        internal static Image Create(int width, int height, Color color)
        {
            var frame = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(color);
            }

            return frame;
        }

        internal static Image Process(IFrameFilter filter, Image frame)
        {
            return Process(filter, frame, DateTime.Now);
        }

        internal static Image Process(IFrameFilter filter, Image frame, DateTime time)
        {
            filter.ProcessFrame(ref frame, time);
            return frame;
        }

        internal static Color At(Image frame, int x, int y)
        {
            return ((Bitmap)frame).GetPixel(x, y);
        }

        internal static int[] Pixels(Image frame)
        {
            var pixels = new int[frame.Width * frame.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = At(frame, i % frame.Width, i / frame.Width).ToArgb();
            }

            return pixels;
        }
    }
}
