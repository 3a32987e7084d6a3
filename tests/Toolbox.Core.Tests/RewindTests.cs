/*
 * Tests Rewind's recap of a transcript up to its stop marker, and the smoke check over the starter
 * folder.
 */
using Toolbox.Core;

namespace Toolbox.Core.Tests;

public class RewindTests
{
    private static readonly string Starter = Path.Combine(AppContext.BaseDirectory, "starter");

    [Fact]
    public void RunRecapsTheLastSentencesBeforeTheMarker()
    {
        var recap = Rewind.Run("One. Two\nlines! Three? Four. Five. Half\n--- STOP HERE ---\nSix. Seven.");
        // The unfinished "Half" and everything after the marker are dropped, so Five is latest and
        // the three sentences before it form the context, keeping the line break inside
        // "Two\nlines!".
        Assert.Equal("Five.", recap.Latest.Text);
        Assert.Equal(["Two\nlines!", "Three?", "Four."], recap.Context.Select(quote => quote.Text));
        // Without a marker, the whole text counts.
        Assert.Equal("Two.", Rewind.Run("One. Two.").Latest.Text);
    }

    [Fact]
    public void RunRefusesATranscriptWithNothingListened() =>
        Assert.Throws<ArgumentException>(() => Rewind.Run("  \n--- STOP HERE ---\nLater. Much later."));

    [Fact]
    public void SmokePassesOverTheStarterFiles() =>
        RewindSmoke.Verify(new ModuleCatalog(Directory.CreateTempSubdirectory().FullName), Starter);

    [Fact]
    public void SmokeRefusesAProfileThatHoldsRewind()
    {
        var catalog = new ModuleCatalog(Directory.CreateTempSubdirectory().FullName);
        catalog.Install(ModuleCatalog.ReadPackage(Path.Combine(Starter, "rewind.toolboxmodule")), new HashSet<string> { "transcript.read" });
        // The smoke check must refuse a profile where rewind is already installed.
        Assert.Throws<InvalidOperationException>(() => RewindSmoke.Verify(catalog, Starter));
    }
}
