using System.Drawing;
using Xunit;

namespace FrameProcessor.Tests
{
    public class ImageLabelTests
    {
        private static readonly IFrameFilterFactory Factory = FrameFilterFactory.Instance;

        [Fact]
        public void DrawImageDrawsTheLabelIntoItsRectangle()
        {
            var settings = new ImageSettings { Image = Frames.Create(10, 10, Color.Red), X = 20, Y = 30, Width = 40, Height = 20 };
            var filter = Factory.CreateImageOverlayFilterUsingDrawImage(settings);

            var frame = Frames.Process(filter, Frames.Create(100, 100, Frames.Gray));

            Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 25, 35).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 55, 45).ToArgb());
            Assert.Equal(Frames.Gray, Frames.At(frame, 18, 40));
            Assert.Equal(Frames.Gray, Frames.At(frame, 40, 52));
            Assert.Equal(Frames.Gray, Frames.At(frame, 62, 40));
        }

        [Fact]
        public void DrawImageBlendsTheLabelWhenTransparencyIsEnabled()
        {
            var settings = new ImageSettings
            {
                Image = Frames.Create(10, 10, Color.Red), Width = 50, Height = 50, EnableTransparency = true, AlfaValue = 128
            };
            var filter = Factory.CreateImageOverlayFilterUsingDrawImage(settings);

            var pixel = Frames.At(Frames.Process(filter, Frames.Create(100, 100, Frames.Gray)), 20, 20);

            Assert.InRange(pixel.R, 175, 181);
            Assert.InRange(pixel.G, 47, 53);
        }

        [Fact]
        public void ImageMagickCompositesTheLabelAtTheTopLeft()
        {
            var label = new Bitmap(4, 4);
            label.SetPixel(0, 0, Color.Red);
            label.SetPixel(1, 0, Color.FromArgb(128, 255, 0, 0));
            var filter = Factory.CreateImageOverlayFilterUsingImageMagick(new ImageSettings { Image = label });

            var frame = Frames.Process(filter, Frames.Create(20, 20, Frames.Gray));

            Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 0, 0).ToArgb());
            var blended = Frames.At(frame, 1, 0);
            Assert.Equal(255, blended.A);
            Assert.InRange(blended.R, 175, 181);
            Assert.InRange(blended.G, 47, 53);
            Assert.Equal(Frames.Gray, Frames.At(frame, 2, 0));
            Assert.Equal(Frames.Gray, Frames.At(frame, 10, 10));
        }

        [Fact]
        public void SettingsGivenAgainTurnTheLabelImageByTheNewAngle()
        {
            // A 20x10 label, red on the left, blue on the right, turned by 90 and then by 270: blue on top.
            // The DrawImage label also moves down to the new Y.
            var label = new Bitmap(20, 10);
            label.SetResolution(96, 96);
            using (var graphics = Graphics.FromImage(label))
            {
                graphics.Clear(Color.Red);
                graphics.FillRectangle(Brushes.Blue, 10, 0, 10, 10);
            }

            var settings = new ImageSettings { Image = label, EnableRotation = true, RotationAngle = 90, Width = 50, Height = 50 };
            var magick = Factory.CreateImageOverlayFilterUsingImageMagick(settings);
            var draw = Factory.CreateImageOverlayFilterUsingDrawImage(settings);
            Frames.Process(magick, Frames.Create(40, 40, Frames.Gray));
            Frames.Process(draw, Frames.Create(40, 40, Frames.Gray));

            settings.RotationAngle = 270;
            settings.Y = 50;
            ((ImageLabelOverlay.ImageLabelFilter)magick).SetSettings(settings);
            ((ImageOverlay.ImageOverlayFilter)draw).Configure(settings);

            foreach (var (filter, top) in new[] { (magick, 0), (draw, 20) })
            {
                var frame = Frames.Process(filter, Frames.Create(40, 40, Frames.Gray));
                Assert.Equal(Color.Blue.ToArgb(), Frames.At(frame, 2, top + 2).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), Frames.At(frame, 2, top + 15).ToArgb());
            }
        }
    }
}
