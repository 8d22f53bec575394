using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace FrameProcessor.Tests
{
    public class MaskAreaTests
    {
        private static readonly IFrameFilterFactory Factory = FrameFilterFactory.Instance;

        private static List<PointF[]> Square(float from, float to)
        {
            return new List<PointF[]> { new[] { new PointF(from, from), new PointF(to, from), new PointF(to, to), new PointF(from, to) } };
        }

        [Fact]
        public void FillsTheScaledPolygonsWithTranslucentWhite()
        {
            var filter = Factory.CreateMaskAreaFilter(new MotionSettings { MaskAreaList = Square(10, 20) }, 2f, 1f);

            var frame = Frames.Process(filter, Frames.Create(100, 100, Color.Black));

            Assert.InRange(Frames.At(frame, 30, 15).R, 130, 140);
            Assert.Equal(Color.Black.ToArgb(), Frames.At(frame, 15, 15).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), Frames.At(frame, 30, 25).ToArgb());
        }

        [Fact]
        public void InvertedMaskFillsAllButThePolygons()
        {
            var filter = Factory.CreateMaskAreaFilter(new MotionSettings { MaskAreaList = Square(10, 20), IsToInvertMask = true }, 1f, 1f);

            var frame = Frames.Process(filter, Frames.Create(100, 100, Color.Black));

            Assert.Equal(Color.Black.ToArgb(), Frames.At(frame, 15, 15).ToArgb());
            Assert.InRange(Frames.At(frame, 50, 50).R, 130, 140);
        }
    }
}
