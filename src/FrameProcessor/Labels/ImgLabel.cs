/*
 * Overlays a picture label onto video frames. SetSettings rebuilds the cached state: an
 * ImageAttributes whose color matrix scales alpha, a clone of the settings image in labelImage,
 * and, if enabled, a rotated copy of it. On the first draw, labelImage is serialized to bytes and
 * loaded into an ImageMagick image kept in magickLabel. Every frame is then serialized the same
 * way, composited with that label at the top-left corner, and turned back into a Bitmap that
 * replaces the caller's frame. If ImageMagick raises an SEHException, the label is drawn with GDI+
 * and imageAttributes instead. SetSettings must run before any draw, because DrawOverlay reads
 * settings without a null check.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using FilterBase;
using Camera.Settings2;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CompositeOperator = ImageMagickNET.CompositeOperator;

namespace ImageLabelOverlay
{
    internal sealed class ImageLabelFilter : OverlayFilterBase
    {
        private IImageLabelSettings settings;
        /// <summary>
        /// Carries the alpha-scaling color matrix from CreateColorMatrix; it is only used by the
        /// GDI+ fallback in DrawOverlay.
        /// </summary>
        private ImageAttributes imageAttributes;
        private Image labelImage;
        /// <summary>
        /// Shared by all instances and created lazily in ToByteArray.
        /// </summary>
        private static ImageConverter imageConverter;
        private Rectangle labelBounds;
        /// <summary>
        /// Built from labelImage on the first draw after it is cleared, and reused for every later
        /// frame until DisposeResources releases it.
        /// </summary>
        private ImageMagickNET.Image magickLabel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IImageLabelSettings GetSettings()
        {
            return settings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSettings(IImageLabelSettings value)
        {
            // Releases the old label bitmap, the ImageMagick label and the attributes, so the next
            // DrawOverlay rebuilds magickLabel from the new settings.
            DisposeResources();
            if (imageAttributes != null)
            {
                imageAttributes.Dispose();
            }

            imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix(CreateColorMatrix(value), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            settings = value;
            // After DisposeResources, labelImage is null here, so the settings image is cloned
            // whenever one is set. Because it is a clone, rotating and disposing labelImage never
            // touch the settings' own image.
            if (labelImage == null && settings.Image != null)
            {
                labelImage = (Image)GetSettings().Image.Clone();
            }

            if (!GetSettings().EnableRotation)
            {
                return;
            }

            // Rotation is baked into labelImage once here, not applied per frame.
            RotateLabel(GetSettings().RotationAngle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ColorMatrix CreateColorMatrix(IImageLabelSettings value)
        {
            // Matrix33 scales each pixel's alpha. For example, an AlfaValue of 128 gives 128 / 255
            // ≈ 0.502, which roughly halves the label's opacity. With transparency disabled the
            // factor is 1 and alpha is unchanged.
            return new ColorMatrix { Matrix33 = value.EnableTransparency ? value.AlfaValue / (float)byte.MaxValue : 1f };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadLabelImage(string path)
        {
            try
            {
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // Copying into a new Bitmap means labelImage no longer needs the stream, which
                    // GDI+ otherwise requires to stay open for the life of an image made with
                    // FromStream. The 32bpp ARGB format gives the copy an alpha channel for the
                    // later color keying.
                    using (var image = Image.FromStream(fileStream, true, false))
                    {
                        labelImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                        using (var graphics = Graphics.FromImage(labelImage))
                        {
                            graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // A read denied by access rights leaves no label and skips color keying. Any other
                // exception propagates to the caller.
                labelImage = null;
                return;
            }

            if (settings.TransparentColors.Count == 0)
            {
                return;
            }

            foreach (var transparentColor in GetSettings().TransparentColors)
            {
                ApplyTransparentColor(transparentColor.Color, transparentColor.Intensity);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyTransparentColor(Color color, int intensity)
        {
            using (var attributes = new ImageAttributes())
            {
                // For example, intensity 20 gives tolerance 25. The color (200, 10, 250) then keys
                // the range (175, 0, 225) to (225, 35, 255), with each channel clamped to 0–255.
                var tolerance = Convert.ToInt32(intensity * 1.25);
                attributes.SetColorKey(
                    Color.FromArgb(color.A, Math.Max(0, color.R - tolerance), Math.Max(0, color.G - tolerance), Math.Max(0, color.B - tolerance)),
                    Color.FromArgb(color.A, Math.Min(byte.MaxValue, color.R + tolerance), Math.Min(byte.MaxValue, color.G + tolerance),
                        Math.Min(byte.MaxValue, color.B + tolerance)));
                using (var image =
                    new Bitmap(labelImage.Width, labelImage.Height, labelImage.PixelFormat))
                {
                    image.MakeTransparent();
                    using (var graphics = Graphics.FromImage(image))
                    {
                        graphics.DrawImage(labelImage, new Rectangle(0, 0, labelImage.Width, labelImage.Height), 0, 0,
                            labelImage.Width, labelImage.Height, GraphicsUnit.Pixel, attributes);
                    }

                    labelImage.Dispose();
                    labelImage = null;
                    // A clone is kept because image is disposed when its using block ends.
                    labelImage = (Bitmap)image.Clone();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateMagickLabel(ref Image image)
        {
            if (labelImage == null)
            {
                return false;
            }

            var labelBytes = ToByteArray(labelImage);
            if (labelBytes == null || labelBytes.Length == 0)
            {
                return false;
            }

            magickLabel = new ImageMagickNET.Image(labelBytes);
            // Zeroes the temporary buffer once ImageMagick has loaded the label from it.
            Array.Clear(labelBytes, 0, labelBytes.Length);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ToByteArray(Image image)
        {
            if (image == null)
            {
                return null;
            }

            if (imageConverter == null)
            {
                imageConverter = new ImageConverter();
            }

            return (byte[])imageConverter.ConvertTo(image, typeof(byte[]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RotateLabel(float angle)
        {
            if (labelImage == null)
            {
                return;
            }

            var imageCenterPoint = new PointF(labelImage.Width / 2f, labelImage.Height / 2f);
            var angleRadians = angle * Math.PI / 180.0;
            var cosAngle = Math.Abs(Math.Cos(angleRadians));
            var sinAngle = Math.Abs(Math.Sin(angleRadians));
            // The bounding box of the rotated rectangle, truncated to whole pixels. For a 100×50
            // label at 45°, cos and sin are both about 0.7071, so width = 100·0.7071 + 50·0.7071 ≈
            // 106.07, which becomes 106, and height is also 106. At 90°, the size becomes 50×100.
            var rotatedWidth = (int)(labelImage.Width * cosAngle + labelImage.Height * sinAngle);
            var rotatedHeight = (int)(labelImage.Width * sinAngle + labelImage.Height * cosAngle);
            using (var image = new Bitmap(rotatedWidth, rotatedHeight))
            {
                // Keeps the DPI of the source, so DrawImage at a point does not rescale the label.
                image.SetResolution(labelImage.HorizontalResolution, labelImage.VerticalResolution);
                using (var graphics = Graphics.FromImage(image))
                {
                    // GDI+ prepends these transforms, so drawn points are moved to the label's
                    // center origin, rotated, moved back, and finally offset to center the label
                    // in the larger canvas.
                    graphics.TranslateTransform((rotatedWidth - labelImage.Width) / 2f,
                        (rotatedHeight - labelImage.Height) / 2f);
                    graphics.TranslateTransform(imageCenterPoint.X, imageCenterPoint.Y);
                    graphics.RotateTransform(angle);
                    graphics.TranslateTransform(-imageCenterPoint.X, -imageCenterPoint.Y);
                    graphics.DrawImage(labelImage, new PointF(0f, 0f));
                    labelImage.Dispose();
                    labelImage = (Image)image.Clone();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawOverlay(ref Image image, DateTime time)
        {
            if (!GetSettings().Enabled)
            {
                return;
            }
            if (magickLabel == null && !CreateMagickLabel(ref image))
            {
                return;
            }

            if (magickLabel == null)
            {
                return;
            }

            var frameBytes = ToByteArray(image);
            if (frameBytes == null || frameBytes.Length == 0)
            {
                return;
            }

            try
            {
                using (var magickImage = new ImageMagickNET.Image(frameBytes))
                {
                    // The Atop operator places the label at (0, 0) over the frame.
                    magickImage.Composite(magickLabel, 0, 0, CompositeOperator.AtopCompositeOp);
                    image.Dispose();
                    image = null;
                    // The caller's frame is disposed and replaced by a new bitmap, so the caller
                    // must not keep references to the old frame.
                    image = magickImage.ToBitmap();
                }
            }
            catch (SEHException)
            {
                // The null check covers a failure after the frame was already released above. In
                // that case no fallback drawing is attempted.
                if (image != null)
                {
                    using (var graphics = Graphics.FromImage(image))
                    {
                        if (labelImage != null)
                        {
                            graphics.DrawImage(labelImage, labelBounds, 0, 0, labelImage.Width,
                                labelImage.Height, GraphicsUnit.Pixel, imageAttributes);
                        }
                    }
                }
            }

            // Zeroes the serialized frame buffer once compositing has finished or fallen back.
            Array.Clear(frameBytes, 0, frameBytes.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DisposeResources()
        {
            if (imageAttributes != null)
            {
                imageAttributes.Dispose();
                imageAttributes = null;
            }

            if (labelImage != null)
            {
                labelImage.Dispose();
                labelImage = null;
            }

            if (magickLabel == null)
            {
                return;
            }

            magickLabel.Dispose();
            magickLabel = null;
        }
    }
}
