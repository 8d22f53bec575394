/*
 * Draws a timestamp label onto each frame that reaches this filter, formatting the frame's arrival
 * time with the configured format string and the culture from the language manager.
 * SetLabelSettings stores the settings and raises a first-frame flag. The next DrawOverlay call
 * builds the brushes, font, string format and text rectangle from that frame's size and text, and
 * later frames reuse them until settings are set again. Placement comes from a corner choice or,
 * failing that, from percentage coordinates. The cached drawing objects are freed in
 * DisposeResources, which the base class calls.
 */
using Camera.Settings2;
using DSUtilities.Localization;
using FilterBase;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateTimeOverlay
{
    internal sealed class DateTimeOverlayFilter : OverlayFilterBase
    {
        private SolidBrush sbTextColor;
        private Font fText;            
        private StringFormat stringFormat;
        private RectangleF rText;
        private SolidBrush sbBackground;
        /// <summary>
        /// Set by SetLabelSettings and cleared once layout is built, so only the first frame after
        /// new settings pays for measuring and object creation.
        /// </summary>
        private bool firstFrame;

        private IDateTimeLabelSettings dateTimeSettings;

        public void SetLabelSettings(IDateTimeLabelSettings s)
        {
            this.dateTimeSettings = s;
            // Forces the next drawn frame to rebuild the font, brushes and text box for these
            // settings.
            this.firstFrame = true;
        }

        protected override void DrawOverlay(ref Image bm, DateTime time)
        {
            if (!IsEnabledGenericTextLabelSettings(this.dateTimeSettings))
                return;            

            using (Graphics g = Graphics.FromImage(bm))
            {
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                var text = formatDateTimeString(time);

                // Layout is measured from the first frame's text only; later timestamps are drawn
                // inside that same rectangle.
                if (this.firstFrame)
                {
                    initImageResources(bm, g, text);
                }

                drawFinalRectangleText(g, text);
            }
        }

        private bool IsEnabledGenericTextLabelSettings(IGenericTextLabelSettings s)
        {
            return s.Enabled;
        }

        private string formatDateTimeString(DateTime dt)
        {
            return dt.ToString(dateTimeSettings.DateTimeFormatString, LanguageManager.Instance.GetCurrentCultureInfo());
        }

        private void initImageResources(Image image, Graphics graph, string text)
        {
            // Frees objects from an earlier layout before replacing them, since settings can
            // change between frames.
            DisposeResources();

            sbTextColor = new SolidBrush(this.dateTimeSettings.ForeColor);

            fText = createFont(image.Width);
            
            stringFormat = createStringFormat();

            // Passing the image width as the layout width lets long text wrap instead of being
            // measured wider than the frame.
            var textSize = graph.MeasureString(text, fText, image.Width, stringFormat);

            rText = createTextBoundBox(image.Size, textSize);

            sbBackground = createColorBackground();

            this.firstFrame = false;
        }

        private Font createFont(int width)
        {
            // The font family and style are read at the start of the RTF text by putting the
            // selection at offset 0; only the size is replaced.
            RichTextBox rtb = new RichTextBox { Rtf = this.dateTimeSettings.RtfString };
            rtb.SelectionStart = 0; // Mono leaves the caret at the end, after the RTF's formatting

            using (rtb)
            {
                using (FontFamily fontFamily = rtb.SelectionFont.FontFamily)
                {
                    // Font size scales with frame width: a factor of 0.03 on a 640-pixel-wide
                    // frame gives 19.2.
                    var fSize = (float)(this.dateTimeSettings.FontSizeScalingFactor * width);

                    return new Font(fontFamily, fSize, rtb.SelectionFont.Style);
                }
            }
        }

        private static StringFormat createStringFormat()
        {
            return new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center };
        }

        private SolidBrush createColorBackground()
        {
            // AlphaValue sets the background's opacity over BackColor, so the box behind the text
            // can be partly see-through.
            return new SolidBrush(Color.FromArgb(this.dateTimeSettings.AlphaValue, this.dateTimeSettings.BackColor));
        }

        private RectangleF createTextBoundBox(Size imageSize, SizeF textSize)
        {
            return new RectangleF(calculateLocation(imageSize, textSize), textSize);
        }

        private PointF calculateLocation(Size imageSize, SizeF textSize)
        {
            // Any location other than the four corners falls through to percentage-based
            // placement.
            switch (this.dateTimeSettings.Location)
            {
                case FrameCorner.TopLeft: return calculateTopLeftLocation();
                case FrameCorner.TopRight: return calculateTopRightLocation(imageSize, textSize);
                case FrameCorner.BottomLeft: return calculateBottomLeftLocation(imageSize, textSize);

                case FrameCorner.BottomRight: return calculateBottomRightLocation(imageSize, textSize);
            }

            return calculateCoordPositionLocation(imageSize, textSize);
        }

        private static PointF calculateTopLeftLocation()
        {
            return new PointF(0, 0);
        }

        private static PointF calculateTopRightLocation(Size imageSize, SizeF textSize)
        {
            // The right corners align the text box's right edge with the frame's right edge.
            float x = imageSize.Width - textSize.Width;

            return new PointF(x, 0);
        }

        private static PointF calculateBottomLeftLocation(Size imageSize, SizeF textSize)
        {
            var y = imageSize.Height - textSize.Height;

            return new PointF(0, y);
        }

        private static PointF calculateBottomRightLocation(Size imageSize, SizeF textSize)
        {
            var x = imageSize.Width - textSize.Width;
            var y = imageSize.Height - textSize.Height;

            return new PointF(x, y);
        }

        private PointF calculateCoordPositionLocation(Size imageSize, SizeF textSize)
        {
            // X and Y are percentages of the frame size. Example: X = 90 on a 640-wide frame gives
            // 576; with a 120-wide text box, 576 + 120 = 696 exceeds 640, so x is pulled back to
            // 520. Y = 10 on a 480-high frame gives 48, which is used as computed.
            var x = (float)((this.dateTimeSettings.X * imageSize.Width) / 100d);

            if ((x + textSize.Width) > imageSize.Width)
                x = imageSize.Width - textSize.Width;

            var y = (float)((this.dateTimeSettings.Y * imageSize.Height) / 100d);

            return new PointF(x, y);
        }

        private void drawFinalRectangleText(Graphics graphics, string text)
        {
            // The background is filled first so the text is drawn on top of it.
            graphics.FillRectangle(sbBackground, this.rText);
            graphics.DrawString(text, fText, sbTextColor, rText, stringFormat);
        }

        /////////////////////////////////// DISPOSE METHODS
        protected override void DisposeResources()
        {
            // The null checks cover the case where no frame has been drawn yet and nothing was
            // created.
            if (fText != null)
                fText.Dispose();

            if (sbBackground != null)            
                sbBackground.Dispose();

            if (stringFormat != null)            
                stringFormat.Dispose();           

            if (sbTextColor != null)            
                sbTextColor.Dispose();                  
        }        
    }
}
