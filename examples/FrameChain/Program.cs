using System;
using System.Drawing;
using System.Drawing.Imaging;
using Camera.Settings2;
using FrameProcessor;

namespace FrameChain
{
    // Plays the camera server's part: settings, a chain of filters, one frame.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: FrameChain.exe <input image> <output png> <label text>");
                return 1;
            }

            var factory = FrameFilterFactory.Instance;
            IFrameFilter chain = factory.CreateRotationFilter(new RotationSettings());
            IFrameFilter textLabel = factory.CreateTextOverlayFilter(new TextLabelSettings { RtfString = ToRtf(args[2]) });
            IFrameFilter dateTimeLabel = factory.CreateDateTimeOverlayFilter(new DateTimeLabelSettings());
            chain.SetSuccessor(textLabel);
            textLabel.SetSuccessor(dateTimeLabel);

            Image frame;
            using (var input = Image.FromFile(args[0]))
            {
                // Copying lets the input file close at once, because Image.FromFile keeps the file
                // locked while its image lives.
                frame = new Bitmap(input);
            }

            // The frame is passed by ref because filters may swap in a new image, so only frame as
            // left here is saved and disposed.
            chain.ProcessFrame(ref frame, DateTime.Now);
            frame.Save(args[1], ImageFormat.Png);
            frame.Dispose();
            chain.Dispose();
            return 0;
        }

        private static string ToRtf(string text)
        {
            // Backslashes are doubled first; if this ran later, the ones added before braces would
            // be doubled too.
            var escaped = text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
            // Colour table entry 1 is yellow; \cf1 selects it and \b makes it bold.
            return @"{\rtf1\ansi{\fonttbl{\f0 DejaVu Sans;}}{\colortbl;\red255\green255\blue0;}\f0\cf1\b " + escaped + "}";
        }

        private sealed class RotationSettings : IRotationSettings
        {
            public bool EnableRotation => true;
            public int RotationAngle => 90;
        }

        private class LabelSettings : IGenericTextLabelSettings
        {
            public bool Enabled => true;
            public string RtfString { get; set; } = @"{\rtf1\ansi{\fonttbl{\f0 DejaVu Sans;}}\f0 x}";
            /// <summary>
            /// 0.04 times a 1920-pixel-wide frame gives a 76.8 point font.
            /// </summary>
            public double FontSizeScalingFactor => 0.04;
            public int AlphaValue => 160;
            public Color BackColor => Color.Black;
            public double X => 5;
            public double Y => 5;
        }

        private sealed class TextLabelSettings : LabelSettings, ITextLabelSettings
        {
            public bool IsTrialMessage => false;
        }

        private sealed class DateTimeLabelSettings : LabelSettings, IDateTimeLabelSettings
        {
            public string DateTimeFormatString => "G";
            public Color ForeColor => Color.White;
            public FrameCorner Location => FrameCorner.BottomRight;
        }
    }
}
