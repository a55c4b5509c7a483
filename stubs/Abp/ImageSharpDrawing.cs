// Stands in for SixLabors.ImageSharp.Drawing's text drawing (DrawText), which is not served here.
// SixLabors.Fonts lays the text out and hands over the glyph outlines; the curves are flattened into
// polygons, filled glyph by glyph with a non-zero winding scanline fill (sub-scanlines and fractional
// span ends for anti-aliasing) into a transparent layer, and core ImageSharp's DrawImage composites it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SixLabors.Fonts;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace SixLabors.ImageSharp.Drawing.Processing;

public static class DrawTextExtensions
{
    private const int SubScanlines = 4;

    /// <summary>
    /// The context's drawing options are not read, so antialiasing cannot be turned off. Coverage
    /// always comes from four sub-scanlines per row, unlike ImageSharp.Drawing's DrawText, which
    /// follows the antialias setting in the graphics options.
    /// </summary>
    public static IImageProcessingContext DrawText(this IImageProcessingContext source, TextOptions textOptions, string text, Color color)
    {
        var outlines = new OutlineCollector();
        TextRenderer.RenderTextTo(outlines, text ?? string.Empty, textOptions);
        var points = outlines.Glyphs.SelectMany(g => g).SelectMany(f => f).ToList();
        if (points.Count == 0)
        {
            return source;
        }

        var size = source.GetCurrentSize();
        int left = Math.Max(0, (int)MathF.Floor(points.Min(p => p.X))), top = Math.Max(0, (int)MathF.Floor(points.Min(p => p.Y)));
        int right = Math.Min(size.Width, (int)MathF.Ceiling(points.Max(p => p.X))), bottom = Math.Min(size.Height, (int)MathF.Ceiling(points.Max(p => p.Y)));
        if (right <= left || bottom <= top)
        {
            return source;
        }

        int width = right - left, height = bottom - top;
        var coverage = new float[width * height];
        foreach (var glyph in outlines.Glyphs)
        {
            Fill(glyph, coverage, left, top, width, height);
        }

        var pixel = color.ToPixel<Rgba32>();
        using var layer = new Image<Rgba32>(width, height);
        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                var c = Math.Min(1f, coverage[y * width + x]);
                if (c > 0)
                {
                    layer[x, y] = new Rgba32(pixel.R, pixel.G, pixel.B, (byte)(pixel.A * c + 0.5f));
                }
            }
        }

        return source.DrawImage(layer, new Point(left, top), 1f);
    }

    private static void Fill(List<List<Vector2>> figures, float[] coverage, int left, int top, int width, int height)
    {
        var edges = figures.SelectMany(f => f.Select((a, i) => (A: a, B: f[(i + 1) % f.Count]))).Where(e => e.A.Y != e.B.Y).ToList();
        if (edges.Count == 0)
        {
            return;
        }

        var firstRow = Math.Max(top, (int)MathF.Floor(edges.Min(e => MathF.Min(e.A.Y, e.B.Y))));
        var endRow = Math.Min(top + height, (int)MathF.Ceiling(edges.Max(e => MathF.Max(e.A.Y, e.B.Y))));
        var crossings = new List<(float X, int Winding)>();
        for (var row = firstRow; row < endRow; row++)
        {
            for (var sub = 0; sub < SubScanlines; sub++)
            {
                var y = row + (sub + 0.5f) / SubScanlines;
                crossings.Clear();
                foreach (var (a, b) in edges)
                {
                    if ((a.Y <= y) != (b.Y <= y))
                    {
                        crossings.Add((a.X + (y - a.Y) * (b.X - a.X) / (b.Y - a.Y), b.Y > a.Y ? 1 : -1));
                    }
                }

                crossings.Sort((p, q) => p.X.CompareTo(q.X));
                var winding = 0;
                for (var i = 0; i < crossings.Count - 1; i++)
                {
                    winding += crossings[i].Winding;
                    if (winding != 0)
                    {
                        AddSpan(coverage, (row - top) * width, crossings[i].X - left, crossings[i + 1].X - left, width);
                    }
                }
            }
        }
    }

    private static void AddSpan(float[] coverage, int offset, float from, float to, int width)
    {
        from = Math.Clamp(from, 0, width);
        to = Math.Clamp(to, 0, width);
        for (var x = (int)from; x < to; x++)
        {
            coverage[offset + x] += (Math.Min(to, x + 1) - Math.Max(from, x)) / SubScanlines;
        }
    }

    private sealed class OutlineCollector : IGlyphRenderer
    {
        private List<Vector2> _figure;
        private Vector2 _current;

        public List<List<List<Vector2>>> Glyphs { get; } = new();

        public bool BeginGlyph(in FontRectangle bounds, in GlyphRendererParameters parameters)
        {
            Glyphs.Add(new List<List<Vector2>>());
            return true;
        }

        public void MoveTo(Vector2 point)
        {
            Glyphs[^1].Add(_figure = new List<Vector2> { point });
            _current = point;
        }

        public void LineTo(Vector2 point)
        {
            _figure.Add(point);
            _current = point;
        }

        public void QuadraticBezierTo(Vector2 secondControlPoint, Vector2 point)
        {
            var start = _current;
            var steps = Steps(start, secondControlPoint, point);
            for (var i = 1; i <= steps; i++)
            {
                float t = (float)i / steps, u = 1 - t;
                LineTo(u * u * start + 2 * u * t * secondControlPoint + t * t * point);
            }
        }

        public void CubicBezierTo(Vector2 secondControlPoint, Vector2 thirdControlPoint, Vector2 point)
        {
            var start = _current;
            var steps = Steps(start, secondControlPoint, thirdControlPoint, point);
            for (var i = 1; i <= steps; i++)
            {
                float t = (float)i / steps, u = 1 - t;
                LineTo(u * u * u * start + 3 * u * u * t * secondControlPoint + 3 * u * t * t * thirdControlPoint + t * t * t * point);
            }
        }

        private static int Steps(params Vector2[] controlPoints)
        {
            var length = controlPoints.Zip(controlPoints.Skip(1), Vector2.Distance).Sum();
            return Math.Clamp((int)(length / 4), 1, 64);
        }

        public void BeginText(in FontRectangle bounds)
        {
        }

        public void EndText()
        {
        }

        public void BeginFigure()
        {
        }

        public void EndFigure()
        {
        }

        public void EndGlyph()
        {
        }

        /// <summary>
        /// No decorations are requested, so underline, overline or strikeout set in the text
        /// options is never drawn, unlike ImageSharp.Drawing's DrawText, which draws them.
        /// </summary>
        public TextDecorations EnabledDecorations() => TextDecorations.None;

        public void SetDecoration(TextDecorations textDecorations, Vector2 start, Vector2 end, float thickness)
        {
        }
    }
}
