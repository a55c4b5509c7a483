using System;
using System.Numerics;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.Processing;

namespace Zaltavan.School.Shared
{
    // The callers' paddings and offsets are pixels of an A4 landscape page at 300 dpi (3508 x 2480) and
    // the font sizes are points on it; both scale with the width of the actual background image.
    public static class CertificateImageExtensions
    {
        private const float PageWidth = 3508f;
        private const float PageWidthInPoints = 842f;
        private const float SignatureLine = 0.72f;

        // wordWrap: the description, wrapped between the paddings and centred on the page;
        // otherwise one line at the bottom left, padding in from the edges (issue date, serial number).
        public static IImageProcessingContext ApplyScalingWaterMark(this IImageProcessingContext context, Font font, string text, Color color, float padding, bool wordWrap)
        {
            var size = context.GetCurrentSize();
            var scale = size.Width / PageWidth;
            var options = Options(font, size);
            if (wordWrap)
            {
                options.Origin = new Vector2(size.Width / 2f, size.Height / 2f);
                options.HorizontalAlignment = HorizontalAlignment.Center;
                options.VerticalAlignment = VerticalAlignment.Center;
                options.WrappingLength = size.Width - 2 * padding * scale;
                options.LineSpacing = 1.5f;
            }
            else
            {
                options.Origin = new Vector2(padding * scale, size.Height - padding * scale);
                options.VerticalAlignment = VerticalAlignment.Bottom;
            }

            return context.DrawText(options, text, color);
        }

        // The issuer line is centred on offset (from the left), on the signature line below the description.
        public static IImageProcessingContext ApplyIssuingAuthority(this IImageProcessingContext context, Font font, string text, Color color, float offset)
        {
            var size = context.GetCurrentSize();
            var options = Options(font, size);
            options.Origin = new Vector2(offset * size.Width / PageWidth, size.Height * SignatureLine);
            options.HorizontalAlignment = HorizontalAlignment.Center;
            return context.DrawText(options, text, color);
        }

        // The issue date goes one and a half lines under the issuer, centred on the same offset.
        public static IImageProcessingContext ApplyIssueDate(this IImageProcessingContext context, Font font, string text, Color color, float offset)
        {
            var size = context.GetCurrentSize();
            var options = Options(font, size);
            options.Origin = new Vector2(offset * size.Width / PageWidth, size.Height * SignatureLine + 1.6f * options.Font.Size);
            options.HorizontalAlignment = HorizontalAlignment.Center;
            return context.DrawText(options, text, color);
        }

        // The stamp is scaled to half of offset wide, its right edge half of offset in from the right edge
        // of the page, over the issuer and the issue date.
        public static IImageProcessingContext ApplyScalingWaterMarkImage(this IImageProcessingContext context, Image image, float offset)
        {
            var size = context.GetCurrentSize();
            var scale = size.Width / PageWidth;
            using var stamp = image.Clone(x => x.Resize((int)(offset * scale / 2), 0));
            var center = new Vector2(size.Width - 0.75f * offset * scale, size.Height * (SignatureLine + 0.02f));
            return context.DrawImage(stamp, new Point((int)center.X - stamp.Width / 2, (int)center.Y - stamp.Height / 2), 1f);
        }

        private static TextOptions Options(Font font, Size size)
        {
            return new TextOptions(new Font(font, font.Size * size.Width / PageWidthInPoints));
        }
    }
}
