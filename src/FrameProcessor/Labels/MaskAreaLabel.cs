/*
 * Shades the motion-detection mask polygons on the camera preview with semi-transparent white, but
 * only when the mask is enabled and shown on the preview. Polygon points are stored as percentages
 * of the frame. They are converted to pixels using the frame size and the two scale factors,
 * merged into one GDI+ region and filled. The region can be inverted so that everything outside
 * the polygons is shaded instead. The scale factors start at 0 until their setters run, and at 0
 * every point falls on the origin.
 */
using FilterBase;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Camera.Settings2;
using System.Runtime.CompilerServices;

namespace MaskArea
{
    internal class MaskAreaFilter : OverlayFilterBase
    {
        private IMotionDetectionSettings settings;
        /// <summary>
        /// A multiplier applied after converting percentages to pixels. It must be set through
        /// SetScaleX for the polygons to take up any area.
        /// </summary>
        private float scaleX;
        private float scaleY;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IMotionDetectionSettings GetSettings()
        {
            return settings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetSettings(IMotionDetectionSettings value)
        {
            settings = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetScaleX()
        {
            return scaleX;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetScaleX(float value)
        {
            scaleX = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetScaleY()
        {
            return scaleY;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetScaleY(float value)
        {
            scaleY = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawOverlay(ref Image image, DateTime time)
        {
            if (!IsMaskAreaVisible())
            {
                return;
            }
            var region = CreateRegion(GetScaledPolygons(image.Size));
            using (var graphics = Graphics.FromImage(image))
            {
                if (GetSettings().IsToInvertMask)
                {
                    region = InvertRegion(image.Size, region);
                }

                FillRegion(graphics, region);
            }

            // Disposes the region that was actually filled, which is the inverted one when
            // inversion applies.
            region.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMaskAreaVisible()
        {
            return GetSettings().EnableMaskArea && GetSettings().ShowMaskAreaOnCameraPreview;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<PointF[]> GetScaledPolygons(Size size)
        {
            var polygons = new List<PointF[]>();
            foreach (var polygon in GetSettings().MaskAreaList)
            {
                var points = new List<PointF>();
                foreach (var point in polygon)
                {
                    var x = size.Width * point.X / 100f * GetScaleX();
                    var y = size.Height * point.Y / 100f * GetScaleY();
                    points.Add(new PointF(x, y));
                }

                polygons.Add(points.ToArray());
            }

            return polygons;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Region CreateRegion(IEnumerable<PointF[]> polygons)
        {
            // Starting from an empty rectangle means the union contains only the polygons. With no
            // polygons, nothing is shaded unless the mask is inverted, in which case the whole
            // frame is shaded.
            var region = new Region(Rectangle.Empty);
            foreach (var points in polygons)
            {
                using (var graphicsPath = new GraphicsPath())
                {
                    graphicsPath.StartFigure();
                    graphicsPath.AddPolygon(points);
                    graphicsPath.CloseFigure();
                    region.Union(graphicsPath);
                }
            }

            return region;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Region InvertRegion(Size size, Region region)
        {
            // Subtracting the mask polygons from the full frame rectangle leaves only the area
            // outside them.
            var inverted = new Region(GetBounds(size));
            inverted.Exclude(region);
            return inverted;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Rectangle GetBounds(Size size)
        {
            return new Rectangle(0, 0, size.Width, size.Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FillRegion(Graphics graphics, Region region)
        {
            // An alpha of 135 out of 255 lets the frame show through the white shading.
            using (var solidBrush = new SolidBrush(Color.FromArgb(135, Color.White)))
            {
                graphics.FillRegion(solidBrush, region);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DisposeResources()
        {
        }
    }
}
