using System.Collections.Generic;
using System.Drawing;

namespace Camera.Settings2
{
    public interface IMotionDetectionSettings
    {
        bool EnableMaskArea { get; }

        bool ShowMaskAreaOnCameraPreview { get; }

        /// <summary>
        /// When set, the shaded area is the frame outside the polygons.
        /// </summary>
        bool IsToInvertMask { get; }

        // polygons, their points in percent of the frame
        IList<PointF[]> MaskAreaList { get; }
    }
}
