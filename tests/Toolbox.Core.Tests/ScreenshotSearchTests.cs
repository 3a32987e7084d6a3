/*
 * Pins how ScreenshotSearch scores a query against a file name and recognized text, and where its
 * snippet window starts.
 */
using Toolbox.Core;

namespace Toolbox.Core.Tests;

public class ScreenshotSearchTests
{
    [Theory]
    [InlineData("Invoice 2024", "invoice_2024-final.png", "", 100)]
    [InlineData("total due", "scan.png", "The TOTAL due: 40", 80)]
    [InlineData("quarterly report", "report.png", "quarterly numbers", 7)]
    [InlineData("monthly repart", "scan.png", "monthly report", 5)]
    [InlineData("a b", "b a.png", "", 0)]
    [InlineData("10 11 12 13 14 15 16 17 18 19 20 21 22 23 24 25 26 27 28", "28 27 26 25 24 23 22 21 20 19 18 17 16 15 14 13 12 11 10", "", 75)]
    public void ScoreRanksWholePhraseAboveTokens(string query, string filename, string recognized, int expected) =>
        Assert.Equal(expected, ScreenshotSearch.Score(query, filename, recognized));

    [Fact]
    public void SnippetOpensAQuarterBeforeTheFirstHit()
    {
        // The hit starts at index 500 and the window starts 70 earlier, a quarter of its 280
        // characters; ellipses mark both cut ends.
        var text = new string('a', 500) + "Needle" + new string('b', 494);
        Assert.Equal("…" + text.Substring(430, 280) + "…", ScreenshotSearch.Snippet("needle", text));
        // With no hit the window starts at 0, so only the end gets an ellipsis.
        Assert.Equal(text[..280] + "…", ScreenshotSearch.Snippet("absent", text));
    }
}
