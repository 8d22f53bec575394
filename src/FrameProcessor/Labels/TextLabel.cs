/*
 * Draws a text label described by an RTF string onto frames, placed over a colored, partly
 * transparent background box. Setting new settings only clears isInitialized. The next DrawOverlay
 * disposes the old GDI+ objects and rebuilds the text, font, brushes, alignment and bounds, using
 * the frame it is drawing on. Because the font size and position scale with that frame's size,
 * frames of a different size keep the cached measurements until settings change again. Each frame
 * then fills the background rectangle and draws the text into it.
 */
using FilterBase;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Camera.Settings2;

namespace TextLabel
{
    internal sealed class TextLabelFilter : OverlayFilterBase
    {
        private ITextLabelSettings settings;
        private SolidBrush backgroundBrush;
        private SolidBrush textBrush;
        private RectangleF textBounds;
        private StringFormat stringFormat;
        private string text;
        private Font font;
        /// <summary>
        /// Cleared by SetSettings and set after Initialize, so rebuilding happens once per settings
        /// change.
        /// </summary>
        private bool isInitialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ITextLabelSettings GetSettings()
        {
            return settings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSettings(ITextLabelSettings value)
        {
            settings = value;
            isInitialized = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawOverlay(ref Image image, DateTime time)
        {
            if (!GetSettings().Enabled)
            {
                return;
            }

            using (var graphics = CreateGraphics(image))
            {
                if (!isInitialized)
                {
                    DisposeResources();
                    Initialize(image, graphics);
                    isInitialized = true;
                }

                DrawText(graphics);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Graphics CreateGraphics(Image image)
        {
            var graphics = Graphics.FromImage(image);
            // Turns on anti-aliased, grid-fitted text rendering for the label.
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            return graphics;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DisposeResources()
        {
            DisposeStringFormat();
            DisposeFont();
            DisposeBackgroundBrush();
            DisposeTextBrush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisposeStringFormat()
        {
            if (stringFormat == null)
            {
                return;
            }

            stringFormat.Dispose();
            stringFormat = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisposeFont()
        {
            if (font == null)
            {
                return;
            }

            font.Dispose();
            font = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisposeBackgroundBrush()
        {
            if (backgroundBrush == null)
            {
                return;
            }

            backgroundBrush.Dispose();
            backgroundBrush = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisposeTextBrush()
        {
            if (textBrush == null)
            {
                return;
            }

            textBrush.Dispose();
            textBrush = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize(Image image, Graphics graphics)
        {
            RichTextBox richTextBox = new RichTextBox
            {
                Rtf = GetSettings().RtfString
            };
            richTextBox.SelectionStart = 0; // Mono leaves the caret at the end, after the RTF's formatting

            using (richTextBox)
            {
                backgroundBrush = CreateBackgroundBrush();
                text = richTextBox.Text;
                font = CreateFont(image, richTextBox);
                textBrush = CreateTextBrush(richTextBox);
                stringFormat = CreateStringFormat(richTextBox.SelectionAlignment);
                textBounds = MeasureTextBounds(image, graphics);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SolidBrush CreateTextBrush(RichTextBox richTextBox)
        {
            // The color of the selection at the start of the text becomes the color of the whole
            // label.
            return new SolidBrush(richTextBox.SelectionColor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SolidBrush CreateBackgroundBrush()
        {
            return new SolidBrush(Color.FromArgb(GetSettings().AlphaValue, GetSettings().BackColor));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Font CreateFont(Image image, RichTextBox richTextBox)
        {
            // Font size = FontSizeScalingFactor × frame width, so the text scales with the frame.
            // For example, 0.02 × 1280 gives 25.6.
            using (var family = richTextBox.SelectionFont.FontFamily)
            {
                return new Font(family, (float)(GetSettings().FontSizeScalingFactor * image.Width),
                    richTextBox.SelectionFont.Style);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static StringFormat CreateStringFormat(HorizontalAlignment alignment)
        {
            // Alignments not listed in the switch keep the default Near. The clone is returned
            // because the original is disposed when the using block ends.
            using (StringFormat format = new StringFormat())
            {
                switch (alignment)
                {
                    case HorizontalAlignment.Left:
                        format.Alignment = StringAlignment.Near;
                        break;
                    case HorizontalAlignment.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                    case HorizontalAlignment.Center:
                        format.Alignment = StringAlignment.Center;
                        break;
                }

                return (StringFormat)format.Clone();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RectangleF MeasureTextBounds(Image image, Graphics graphics)
        {
            int width = image.Width;
            SizeF sizeF = graphics.MeasureString(text, font, width);
            sizeF.Width = Math.Min(sizeF.Width, width);
            return new RectangleF(GetTextLocation(image, sizeF), sizeF);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PointF GetTextLocation(Image image, SizeF size)
        {
            float x = GetTextX(image.Width, size);
            float y = GetTextY(image.Height);
            return new PointF(x, y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetTextX(int width, SizeF size)
        {
            if (GetSettings().IsTrialMessage)
            {
                return (width - size.Width) / 2f;
            }

            return (float)(GetSettings().X * width / 100.0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetTextY(int height)
        {
            // Y is always a percentage of the frame height, including for trial messages. For
            // example, 90 on a 720-pixel-high frame gives 648.
            return (float)(GetSettings().Y * height / 100.0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawText(Graphics graphics)
        {
            // The background is filled first, so the text is drawn on top of it.
            graphics.FillRectangle(backgroundBrush, textBounds);
            graphics.DrawString(text, font, textBrush, textBounds, stringFormat);
        }
    }
}
