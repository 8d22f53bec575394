/*
 * Blends a configured picture onto each frame at a position and size given as percentages of the
 * frame. Configure builds an alpha color matrix and copies the settings' image. If rotation is
 * enabled, it replaces that copy with a rotated bitmap large enough to hold it, and it clears the
 * cached placement. The first enabled frame after Configure computes the destination rectangle
 * from its own size; later frames reuse it and draw the prepared image scaled into it. The
 * attributes and prepared image are owned here and freed by DisposeResources through the base
 * class.
 */
using Camera.Settings2;
using FilterBase;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageOverlay
{
    internal class ImageOverlayFilter : OverlayFilterBase
    {
        private ImageAttributes computedAttributes;
        /// <summary>
        /// Working copy of the settings' image, possibly rotated; the settings' own image is not
        /// altered.
        /// </summary>
        private Image preprocessedImage;
        private Rectangle locationRectangle;
        private IImageLabelSettings imageSettings;

        private IImageLabelSettings getImageSettings()
        {
            return this.imageSettings;
        }

        public void Configure(IImageLabelSettings settings)
        {
            if (computedAttributes != null)
                computedAttributes.Dispose();

            initImageAttributes(settings);

            this.imageSettings = settings;
            // Empty marks the placement as unknown, so the next frame recomputes it from its own
            // dimensions.
            locationRectangle = Rectangle.Empty;

            // this will be preprocessed image (rotated, resized, etc.)           
            disposePreprocessedImage();
            if (preprocessedImage == null)
            {
                if (this.imageSettings.Image != null)
                {
                    // Create a copy of the image before applying ImageProcessings      
                    this.preprocessedImage = (Image)this.imageSettings.Image.Clone();
                }
            }            

            if (this.imageSettings.EnableRotation)
                applyRotation(this.imageSettings.RotationAngle);
        }

        private void initImageAttributes(IImageLabelSettings s)
        {
            this.computedAttributes = new ImageAttributes();

            this.computedAttributes.SetColorMatrix(createColorMatrix(s), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }

        private static ColorMatrix createColorMatrix(IImageLabelSettings s)
        {
            // Matrix33 scales the alpha channel: AlfaValue 128 gives 128 / 255 ≈ 0.5, half
            // opacity. With transparency disabled it stays 1, leaving alpha unchanged.
            return new ColorMatrix { Matrix33 = s.EnableTransparency ? ((float)s.AlfaValue / byte.MaxValue) : 1 };
        }

        private void applyRotation(float angle)
        {
            if (preprocessedImage == null)            
                return;            

            var newBitmap = computeTransparentBitmap(angle);

            newBitmap.SetResolution(preprocessedImage.HorizontalResolution, preprocessedImage.VerticalResolution);

            using (Graphics imageGraph = Graphics.FromImage(newBitmap))
            {
                PointF pointRotation = new PointF(preprocessedImage.Width / 2f, preprocessedImage.Height / 2f);

                // These offsets centre the unrotated image inside the larger bitmap, and it is
                // then rotated about its own centre. For a 100×100 image in a 141×141 bitmap, dx =
                // dy = 20.5.
                float dx = (newBitmap.Width - preprocessedImage.Width) / 2f;
                float dy = (newBitmap.Height - preprocessedImage.Height) / 2f;

                imageGraph.TranslateTransform(dx, dy);

                imageGraph.TranslateTransform(pointRotation.X, pointRotation.Y);
                imageGraph.RotateTransform(angle);
                imageGraph.TranslateTransform(-pointRotation.X, -pointRotation.Y);

                imageGraph.DrawImage(preprocessedImage, new PointF(0, 0));
            }

            // Free memory 
            preprocessedImage.Dispose();

            preprocessedImage = newBitmap;
        }

        private Bitmap computeTransparentBitmap(float angle)
        {
            double angleRadians = angle * Math.PI / 180.0;
            
            double cosAngle = Math.Abs(Math.Cos(angleRadians));
            double sinAngle = Math.Abs(Math.Sin(angleRadians));

            // These give the bounding box of the rotated image. For 100×100 at 45°, 100·0.707 +
            // 100·0.707 ≈ 141.4, truncated to 141 each way.
            var transparentWidth = (int)((preprocessedImage.Width * cosAngle) + (preprocessedImage.Height * sinAngle));
            var transparentHeight = (int)((preprocessedImage.Width * sinAngle) + (preprocessedImage.Height * cosAngle));

            return new Bitmap(transparentWidth, transparentHeight);
        }

        // Actual image processing routine
        protected override void DrawOverlay(ref Image image, DateTime time)
        {
            if (!getImageSettings().Enabled)
                return;

            if (image == null)
                return;

            // Rectangle.IsEmpty is true only when all four values are zero, so the placement is
            // normally computed once, on the first enabled frame after Configure.
            if (locationRectangle.IsEmpty)
                locationRectangle = calculateRectangle(image);

            if (preprocessedImage == null)
                return;
            
            drawRectangle(image);
        }

        private Rectangle calculateRectangle(Image canvasImage)
        {
            // Example: X = 10 and Width = 25 on a 640-wide frame give x = 64 and width = 160,
            // rounded to whole pixels.
            var x = (int)Math.Round((getImageSettings().X * canvasImage.Width) / 100d);
            var y = (int)Math.Round((getImageSettings().Y * canvasImage.Height) / 100d);
            var width = (int)Math.Round((getImageSettings().Width * canvasImage.Width) / 100d);
            var height = (int)Math.Round((getImageSettings().Height * canvasImage.Height) / 100d);

            return new Rectangle(x, y, width, height);
        }

        private void drawRectangle(Image canvasImage)
        {
            using (Graphics graph = Graphics.FromImage(canvasImage))
            {
                // The whole prepared image is scaled into the rectangle, and the attributes apply
                // the alpha matrix while drawing.
                graph.DrawImage(preprocessedImage, locationRectangle, 0, 0, preprocessedImage.Width, preprocessedImage.Height, GraphicsUnit.Pixel, computedAttributes);
            }
        }     

        protected override void DisposeResources()
        {
            disposeComputedAttributes();

            disposePreprocessedImage();
        }

        private void disposeComputedAttributes()
        {
            if (computedAttributes == null)
                return;

            computedAttributes.Dispose();
            // Nulling the field lets repeated disposal and later Configure calls skip objects
            // already freed.
            computedAttributes = null;
        }

        private void disposePreprocessedImage()
        {
            if (this.preprocessedImage == null)
                return;

            this.preprocessedImage.Dispose();
            this.preprocessedImage = null;
        }
    }
}
