using System;

namespace FrameProcessor;

/// <summary>
/// Marked not CLS-compliant, so languages limited to CLS rules may not consume this interface.
/// </summary>
[System.CLSCompliant(false)]
public interface IFrameFilterFactory
{
    /// <summary>
    /// Creates an instance of a particular frame filter for rotating a frame.
    /// </summary>
    /// <param name="rotationSettings">An instance of <see cref="Camera.Settings2.IRotationSettings"/> that defines the
    /// settings to be used by this <see cref="IFrameFilter"/>.</param>
    /// <returns>Returns a valid instance of an <see cref="IFrameFilter"/>.</returns>
    IFrameFilter CreateRotationFilter(Camera.Settings2.IRotationSettings rotationSettings);

    IFrameFilter CreateTextOverlayFilter(Camera.Settings2.ITextLabelSettings textLabel);

    /// <summary>
    /// Both image overlay methods take the same settings; the caller chooses the drawing approach
    /// by method.
    /// </summary>
    IFrameFilter CreateImageOverlayFilterUsingImageMagick(Camera.Settings2.IImageLabelSettings IImageLabelSettings);

    IFrameFilter CreateImageOverlayFilterUsingDrawImage(Camera.Settings2.IImageLabelSettings IImageLabelSettings);

    IFrameFilter CreateDateTimeOverlayFilter(Camera.Settings2.IDateTimeLabelSettings dateTimeLabel);

    IFrameFilter CreateMaskAreaFilter(Camera.Settings2.IMotionDetectionSettings motionSettings, float scaleFactorX, float scaleFactorY);
}
