using System.Drawing;

namespace Camera.Settings2
{
    public interface ITransparentColor
    {
        Color Color { get; }

        int Intensity { get; }
    }
}
