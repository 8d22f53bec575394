using System.Drawing;
using Xunit;

namespace FrameProcessor.Tests
{
    public class RotationTests
    {
        private static readonly IFrameFilterFactory Factory = FrameFilterFactory.Instance;

        // 40 x 20, gray, with a red mark at the top left
        internal static Image MarkedFrame()
        {
            var frame = Frames.Create(40, 20, Frames.Gray);
            using (var graphics = Graphics.FromImage(frame))
            {
                graphics.FillRectangle(Brushes.Red, 0, 0, 4, 4);
            }

            return frame;
        }

        [Fact]
        public void TurnsNinetyDegreesClockwiseAndKeepsTheSize()
        {
            var filter = Factory.CreateRotationFilter(new RotationSettings { RotationAngle = 90 });

            var frame = Frames.Process(filter, MarkedFrame());

            Assert.Equal(new Size(40, 20), frame.Size);
            Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 38, 0).ToArgb());
            Assert.Equal(Frames.Gray.ToArgb(), Frames.At(frame, 1, 0).ToArgb());
            Assert.Equal(Frames.Gray.ToArgb(), Frames.At(frame, 1, 19).ToArgb());
        }

        [Fact]
        public void TurnsOneHundredEightyDegrees()
        {
            var filter = Factory.CreateRotationFilter(new RotationSettings { RotationAngle = 180 });

            var frame = Frames.Process(filter, MarkedFrame());

            Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 38, 18).ToArgb());
            Assert.Equal(Frames.Gray.ToArgb(), Frames.At(frame, 1, 1).ToArgb());
        }
    }
}
