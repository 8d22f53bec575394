using System.Drawing;

namespace Camera.Settings2
{
    public interface IDateTimeLabelSettings : IGenericTextLabelSettings
    {
        string DateTimeFormatString { get; }

        Color ForeColor { get; }

        FrameCorner Location { get; }
    }
}
