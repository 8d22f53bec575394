using System.Drawing;

namespace Camera.Settings2
{
    // The members that the text label and the date/time label both read; X and Y are in percent of the frame.
    public interface IGenericTextLabelSettings
    {
        bool Enabled { get; }

        string RtfString { get; }

        double FontSizeScalingFactor { get; }

        /// <summary>
        /// Opacity of BackColor, 0 to 255; outside that range Color.FromArgb throws.
        /// </summary>
        int AlphaValue { get; }

        Color BackColor { get; }

        double X { get; }

        double Y { get; }
    }
}
