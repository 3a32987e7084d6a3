/*
 * Tests reviews of the starter deck, chord normalizing and row-numbered deck errors.
 */
using Toolbox.Core;

namespace Toolbox.Core.Tests;

public class ShortcutPracticeTests
{
    private static readonly string Deck = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "starter", ShortcutPractice.DemoFile));

    [Fact]
    public void MissedActionReturnsAsRetryAfterTheOthers()
    {
        // After two answers the miss on Paste is reported, but the next prompt is Undo, not yet
        // the retry.
        var missed = ShortcutPractice.Review(Deck, ["ctrl+c", "ctrl+x"]);
        Assert.Equal("Review Paste · Ctrl+X → Ctrl+V. Try it again later.", missed.Feedback);
        Assert.Equal("Undo", missed.Prompt);
        Assert.False(missed.IsRetry);

        // Only Paste is missed, so shift+ctrl+p was accepted regardless of modifier order, and
        // Paste returns as the retry.
        var round = ShortcutPractice.Review(Deck, ["ctrl+c", "ctrl+x", "ctrl+z", "ctrl+s", "ctrl+f", "shift+ctrl+p"]);
        Assert.Equal("Paste", round.Prompt);
        Assert.True(round.IsRetry);
        Assert.Equal("5/6 learned · 6 attempts · 1 miss", round.Summary);
        // With all six actions answered correctly, a seventh answer is refused.
        Assert.Throws<ArgumentException>(() => ShortcutPractice.Review(Deck, ["ctrl+c", "ctrl+v", "ctrl+z", "ctrl+s", "ctrl+f", "ctrl+shift+p", "ctrl+c"]));
    }

    [Fact]
    public void NormalizeChordOrdersModifiers() =>
        Assert.Equal("Ctrl+Alt+Shift+Cmd+F12", ShortcutPractice.NormalizeChord("cmd + shift+option+control+f12"));

    [Theory]
    [InlineData("Ctrl+F25")]
    [InlineData("Ctrl+F01")]
    [InlineData("Ctrl+Ctrl+A")]
    [InlineData("Hyper+A")]
    public void NormalizeChordRejectsBadChords(string chord) =>
        Assert.Throws<ArgumentException>(() => ShortcutPractice.NormalizeChord(chord));

    [Theory]
    [InlineData("Copy\tCtrl+C\n\ncopy\tCtrl+V", "Row 3: give each action a distinct name.")]
    [InlineData("Action\tShortcut\nCopy\tCtrl+Nope", "Row 2: Use a letter, number, F1–F24, arrow, or a named key such as Space.")]
    [InlineData("Copy Ctrl+C", "Row 1: use an action and a shortcut separated by a tab.")]
    public void DeckErrorsCarryTheRowNumber(string deck, string message) =>
        Assert.Equal(message, Assert.Throws<ArgumentException>(() => ShortcutPractice.Review(deck, [])).Message);
}
