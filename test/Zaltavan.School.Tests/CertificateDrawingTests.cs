/*
 * Tests two drawing helpers without any server: wrapping a long description into the middle of a
 * certificate-sized image, and writing date parts with Chinese numerals.
 */
using System.Linq;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Xunit;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

public class CertificateDrawingTests
{
    [Fact]
    public void Description_is_drawn_wrapped_in_the_middle_within_the_padding()
    {
        using var image = new Image<Rgba32>(1754, 1240, Color.White);
        var text = string.Concat(Enumerable.Repeat("张三同学修完全部课程，准予毕业。", 6));
        image.Mutate(ctx => ctx.ApplyScalingWaterMark(SystemFonts.CreateFont("Microsoft YaHei", 11), text, Color.Black, 500, true));

        // Counts the pixels in a rectangle whose red channel is below 128. On a white image with
        // black text, that is the text ink.
        int Dark(int x0, int y0, int x1, int y1) => Enumerable.Range(y0, y1 - y0)
            .Sum(y => Enumerable.Range(x0, x1 - x0).Count(x => image[x, y].R < 128));
        Assert.True(Dark(250, 520, 1504, 720) > 5000);
        // No ink may appear outside the box that lies 250 pixels in from each side and between
        // rows 440 and 800, so the wrapped text stays inside the padding.
        Assert.Equal(0, Dark(0, 0, 1754, 440) + Dark(0, 800, 1754, 1240) + Dark(0, 0, 250, 1240) + Dark(1504, 0, 1754, 1240));
    }

    [Fact]
    public void Dates_are_written_in_chinese_numerals()
    {
        // The year is written digit by digit, with 〇 for zero, while months and days use tens
        // forms such as 二十一.
        Assert.Equal("二〇二四", DateConvertToChineseHelper.NumberToUpper(2024));
        Assert.Equal(["三", "十", "十二"], new[] { 3, 10, 12 }.Select(DateConvertToChineseHelper.MonthToUpper));
        Assert.Equal(["一", "二十", "二十一", "三十一"], new[] { 1, 20, 21, 31 }.Select(DateConvertToChineseHelper.DayToUpper));
    }
}
