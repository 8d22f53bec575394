using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using Camera.Settings2;
using Xunit;

namespace FrameProcessor.Tests
{
    public class TextLabelTests
    {
        private static readonly IFrameFilterFactory Factory = FrameFilterFactory.Instance;
        private static readonly int Blue = Color.Blue.ToArgb();
        private static readonly int Gray = Frames.Gray.ToArgb();

        [Fact]
        public void TextLabelDrawsTheRtfTextOverItsBackgroundAtXY()
        {
            var filter = Factory.CreateTextOverlayFilter(new LabelSettings { X = 25, Y = 50 });

            var frame = Frames.Process(filter, Frames.Create(200, 100, Frames.Gray));

            Assert.Equal(Blue, Frames.At(frame, 51, 51).ToArgb());
            Assert.Equal(Gray, Frames.At(frame, 48, 51).ToArgb());
            Assert.Equal(Gray, Frames.At(frame, 51, 48).ToArgb());
            Assert.Contains(Color.Yellow.ToArgb(), Frames.Pixels(frame));
        }

        [Fact]
        public void TrialMessageIsCentredAcrossTheFrame()
        {
            var filter = Factory.CreateTextOverlayFilter(new LabelSettings { Y = 10, IsTrialMessage = true });

            var frame = Frames.Process(filter, Frames.Create(200, 100, Frames.Gray));

            int left = 0, right = 199;
            while (left < 200 && Frames.At(frame, left, 11).ToArgb() != Blue) left++;
            while (right >= 0 && Frames.At(frame, right, 11).ToArgb() != Blue) right--;
            Assert.InRange(left, 1, 99);
            Assert.InRange(left - (199 - right), -1, 1);
        }

        [Fact]
        public void DateTimeLabelStandsInItsCorner()
        {
            var filter = Factory.CreateDateTimeOverlayFilter(new LabelSettings { Location = FrameCorner.BottomRight, X = 10, Y = 10 });

            var frame = Frames.Process(filter, Frames.Create(200, 100, Frames.Gray));

            Assert.Equal(Blue, Frames.At(frame, 199, 99).ToArgb());
            Assert.Equal(Gray, Frames.At(frame, 21, 11).ToArgb());
        }

        [Fact]
        public void DateTimeLabelStandsAtXYAndWithinTheFrame()
        {
            var atXY = Factory.CreateDateTimeOverlayFilter(new LabelSettings { X = 10, Y = 50 });
            var tooFarRight = Factory.CreateDateTimeOverlayFilter(new LabelSettings { X = 95, Y = 50 });

            var frame = Frames.Process(atXY, Frames.Create(200, 100, Frames.Gray));
            var clamped = Frames.Process(tooFarRight, Frames.Create(200, 100, Frames.Gray));

            Assert.Equal(Blue, Frames.At(frame, 21, 51).ToArgb());
            Assert.Equal(Gray, Frames.At(frame, 18, 51).ToArgb());
            Assert.Equal(Gray, Frames.At(frame, 199, 99).ToArgb());
            Assert.Equal(Blue, Frames.At(clamped, 199, 51).ToArgb());
        }

        [Fact]
        public void DateTimeLabelFormatsTheTimeInTheCurrentUiCulture()
        {
            var wednesday = new DateTime(2026, 12, 9);
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                var weekday = Factory.CreateDateTimeOverlayFilter(new LabelSettings { DateTimeFormatString = "dddd" });
                var literal = Factory.CreateDateTimeOverlayFilter(new LabelSettings { DateTimeFormatString = "'Mittwoch'" });

                var frame = Frames.Process(weekday, Frames.Create(200, 100, Frames.Gray), wednesday);
                var expected = Frames.Process(literal, Frames.Create(200, 100, Frames.Gray), wednesday);

                Assert.Equal(Frames.Pixels(expected), Frames.Pixels(frame));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
