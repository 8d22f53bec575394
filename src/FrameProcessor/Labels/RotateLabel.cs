/*
 * Rotates each frame by the configured angle when rotation is enabled. A 180° angle is handled in
 * place with RotateFlip, which keeps the frame's size. Any other angle goes through AForge
 * nearest-neighbor rotation, which enlarges the canvas, and then a nearest-neighbor resize back to
 * the frame's original width and height. The two filter objects are created once and retargeted on
 * every frame.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using FilterBase;
using AForge.Imaging.Filters;
using Camera.Settings2;

namespace ImageRotation
{
    internal sealed class RotationFilter : OverlayFilterBase
    {
        readonly RotateNearestNeighbor rotateFilter;
        readonly ResizeNearestNeighbor resizeFilter;
        private IRotationSettings settings;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RotationFilter()
        {
            // Passing false here keeps the rotated image's full enlarged canvas rather than
            // cropping it to the source size.
            rotateFilter = new RotateNearestNeighbor(0d, false);
            resizeFilter = new ResizeNearestNeighbor(0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IRotationSettings GetSettings()
        {
            return settings;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSettings(IRotationSettings value)
        {
            settings = value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawOverlay(ref Image image, DateTime time)
        {
            if (!GetSettings().EnableRotation)
            {
                return;
            }

            if (GetSettings().RotationAngle == 180)
            {
                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                return;
            }

            // The target size is read before rotation replaces image, so the resize restores the
            // incoming frame's dimensions.
            rotateFilter.Angle = GetRotationAngle();
            resizeFilter.NewHeight = image.Height;
            resizeFilter.NewWidth = image.Width;
            Image previous = image;
            try
            {
                // Each intermediate bitmap is disposed in a finally block, whether or not Apply
                // throws. The caller's original frame is disposed after the first step.
                image = rotateFilter.Apply((Bitmap)image);
            }
            finally
            {
                if (previous != null)
                {
                    previous.Dispose();
                }
            }

            previous = image;
            try
            {
                image = resizeFilter.Apply((Bitmap)image);
            }
            finally
            {
                if (previous != null)
                {
                    previous.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetRotationAngle()
        {
            // Converts the configured angle before passing it to AForge. For example, 90 is passed
            // as 270.
            return 360 - GetSettings().RotationAngle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DisposeResources()
        {
        }
    }
}
