using System.Collections.Generic;
using System.Drawing;
using Camera.Settings2;

namespace FrameProcessor.Tests
{
    // The caller's part: the settings that the camera server hands in.
    internal class LabelSettings : ITextLabelSettings, IDateTimeLabelSettings
    {
        public bool Enabled { get; set; } = true;
        public string RtfString { get; set; } = @"{\rtf1\ansi{\fonttbl{\f0 DejaVu Sans;}}{\colortbl ;\red255\green255\blue0;}\f0\cf1\b Label\par}";
        public double FontSizeScalingFactor { get; set; } = 0.08;
        public int AlphaValue { get; set; } = 255;
        public Color BackColor { get; set; } = Color.Blue;
        public double X { get; set; }
        public double Y { get; set; }
        public bool IsTrialMessage { get; set; }
        public string DateTimeFormatString { get; set; } = "HH:mm";
        public Color ForeColor { get; set; } = Color.White;
        public FrameCorner Location { get; set; } = FrameCorner.Custom;
    }

    internal class ImageSettings : IImageLabelSettings
    {
        public bool Enabled { get; set; } = true;
        public Image Image { get; set; }
        public bool EnableRotation { get; set; }
        public int RotationAngle { get; set; }
        public bool EnableTransparency { get; set; }
        public int AlfaValue { get; set; }
        public IList<ITransparentColor> TransparentColors { get; set; } = new List<ITransparentColor>();
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    internal class RotationSettings : IRotationSettings
    {
        public bool EnableRotation { get; set; } = true;
        public int RotationAngle { get; set; }
    }

    internal class MotionSettings : IMotionDetectionSettings
    {
        public bool EnableMaskArea { get; set; } = true;
        public bool ShowMaskAreaOnCameraPreview { get; set; } = true;
        public bool IsToInvertMask { get; set; }
        public IList<PointF[]> MaskAreaList { get; set; } = new List<PointF[]>();
    }
}
