using System;
using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace FrameProcessor.Tests
{
    public class ChainTests
    {
        private static readonly IFrameFilterFactory Factory = FrameFilterFactory.Instance;

        private static List<PointF[]> LeftBottomQuarter()
        {
            return new List<PointF[]> { new[] { new PointF(0, 50), new PointF(50, 50), new PointF(50, 100), new PointF(0, 100) } };
        }

        // the caller's own end of the chain: what it got, and whether it was disposed
        private sealed class LastFilter : IFrameFilter
        {
            public Image Frame;
            public bool Disposed;

            public void ProcessFrame(ref Image frame, DateTime frameArrivedTime) => Frame = frame;

            public void SetSuccessor(IFrameFilter nextFrameFilter)
            {
            }

            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void EachFilterWorksOnWhatThePreviousLeftAndDisposeFreesTheChain()
        {
            var head = Factory.CreateRotationFilter(new RotationSettings { RotationAngle = 90 });
            var mask = Factory.CreateMaskAreaFilter(new MotionSettings { MaskAreaList = LeftBottomQuarter() }, 1f, 1f);
            var last = new LastFilter();
            head.SetSuccessor(mask);
            mask.SetSuccessor(last);

            var frame = Frames.Process(head, RotationTests.MarkedFrame());

            Assert.Same(frame, last.Frame);
            Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 38, 0).ToArgb());
            Assert.True(Frames.At(frame, 5, 15).R > Frames.Gray.R);
            head.Dispose();
            Assert.True(last.Disposed);
        }

        [Fact]
        public void DisabledSettingsLeaveTheFrameAsItWas()
        {
            var filters = new[]
            {
                Factory.CreateRotationFilter(new RotationSettings { EnableRotation = false, RotationAngle = 90 }),
                Factory.CreateTextOverlayFilter(new LabelSettings { Enabled = false }),
                Factory.CreateDateTimeOverlayFilter(new LabelSettings { Enabled = false }),
                Factory.CreateImageOverlayFilterUsingImageMagick(new ImageSettings { Enabled = false, Image = Frames.Create(4, 4, Color.Blue) }),
                Factory.CreateImageOverlayFilterUsingImageMagick(new ImageSettings()),
                Factory.CreateImageOverlayFilterUsingDrawImage(new ImageSettings { Enabled = false, Image = Frames.Create(4, 4, Color.Blue), Width = 50, Height = 50 }),
                Factory.CreateMaskAreaFilter(new MotionSettings { EnableMaskArea = false, MaskAreaList = LeftBottomQuarter() }, 1f, 1f),
                Factory.CreateMaskAreaFilter(new MotionSettings { ShowMaskAreaOnCameraPreview = false, MaskAreaList = LeftBottomQuarter() }, 1f, 1f),
            };

            foreach (var filter in filters)
            {
                var frame = RotationTests.MarkedFrame();
                var expected = Frames.Pixels(frame);

                Assert.Equal(expected, Frames.Pixels(Frames.Process(filter, frame)));
                filter.Dispose();
            }
        }
    }
}
