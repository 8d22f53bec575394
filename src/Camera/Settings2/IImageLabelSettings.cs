using System.Collections.Generic;
using System.Drawing;

namespace Camera.Settings2
{
    // X, Y, Width and Height are in percent of the frame.
    public interface IImageLabelSettings
    {
        bool Enabled { get; }

        Image Image { get; }

        bool EnableRotation { get; }

        int RotationAngle { get; }

        bool EnableTransparency { get; }

        /// <summary>
        /// Opacity from 0 to 255, read only when EnableTransparency is set; 255 is fully opaque.
        /// </summary>
        int AlfaValue { get; }

        IList<ITransparentColor> TransparentColors { get; }

        double X { get; }

        double Y { get; }

        double Width { get; }

        double Height { get; }
    }
}
