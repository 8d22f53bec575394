/*
 * A single shared factory builds each kind of frame filter and hands it its settings before
 * returning it, so callers receive a filter ready to process frames. Each call returns a new
 * filter instance, and linking filters into a chain is left to the caller.
 */
using Camera.Settings2;

namespace FrameProcessor
{
    [System.CLSCompliant(false)]
    public sealed class FrameFilterFactory : IFrameFilterFactory
    {
        // MSDN also shows how to exactly implement a thread-safe singleton in C# 
        private static readonly System.Lazy<FrameFilterFactory> lazyInstance = new System.Lazy<FrameFilterFactory>(() => new FrameFilterFactory());

        /// <summary>
        /// The private constructor leaves Instance as the only way to obtain the factory.
        /// </summary>
        private FrameFilterFactory()
        {
        }

        /// <summary>
        /// Created on first access; Lazy's default mode runs the constructor once, even under
        /// concurrent first calls.
        /// </summary>
        public static IFrameFilterFactory Instance => lazyInstance.Value;

        public IFrameFilter CreateRotationFilter(IRotationSettings rotationSettings)
        {
            ImageRotation.RotationFilter filter = new ImageRotation.RotationFilter();
            filter.SetSettings(rotationSettings);
            return filter;
        }

        public IFrameFilter CreateTextOverlayFilter(ITextLabelSettings textLabel)
        {
            TextLabel.TextLabelFilter filter = new TextLabel.TextLabelFilter();
            filter.SetSettings(textLabel);
            return filter;
        }

        public IFrameFilter CreateImageOverlayFilterUsingImageMagick(IImageLabelSettings imageLabelSetting)
        {
            ImageLabelOverlay.ImageLabelFilter filter = new ImageLabelOverlay.ImageLabelFilter();
            filter.SetSettings(imageLabelSetting);
            return filter;
        }

        public IFrameFilter CreateImageOverlayFilterUsingDrawImage(IImageLabelSettings imageLabelSettings)
        {
            ImageOverlay.ImageOverlayFilter filter = new ImageOverlay.ImageOverlayFilter();
            // This filter is set up through Configure, which also prepares its image copy and
            // rotation at creation time.
            filter.Configure(imageLabelSettings);
            return filter;
        }

        public IFrameFilter CreateDateTimeOverlayFilter(IDateTimeLabelSettings dateTimeLabel)
        {
            DateTimeOverlay.DateTimeOverlayFilter filter = new DateTimeOverlay.DateTimeOverlayFilter();
            filter.SetLabelSettings(dateTimeLabel);
            return filter;
        }

        /// <summary>
        /// The two scale factors are passed unchanged to the mask filter after its settings.
        /// </summary>
        public IFrameFilter CreateMaskAreaFilter(IMotionDetectionSettings motionSettings, float scaleFactorX, float scaleFactorY)
        {
            MaskArea.MaskAreaFilter filter = new MaskArea.MaskAreaFilter();
            filter.SetSettings(motionSettings);
            filter.SetScaleX(scaleFactorX);
            filter.SetScaleY(scaleFactorY);
            return filter;
        }
    }
}
