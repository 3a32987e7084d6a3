/*
 * Runs an end-to-end check against a starter folder. It installs the text-cleaner package, then
 * the Rewind package, granting each every capability its manifest declares. It then recaps the
 * demo transcript and finally uninstalls Rewind. Text-cleaner goes in first so the last check can
 * confirm that removing Rewind left it at the same version. Rewind must be absent beforehand so
 * that its install can be observed.
 */
namespace Toolbox.Core;

public static class RewindSmoke
{
    public static void Verify(ModuleCatalog catalog, string starterRoot)
    {
        var cleaner = ModuleCatalog.ReadPackage(Path.Combine(starterRoot, "text-cleaner.toolboxmodule"));
        var cleanerManifest = catalog.Verify(cleaner);
        catalog.Install(cleaner, cleanerManifest.Capabilities.ToHashSet(StringComparer.Ordinal));
        if (catalog.Installed("rewind") is not null) throw new InvalidOperationException("The Rewind smoke test requires an empty profile.");

        var package = ModuleCatalog.ReadPackage(Path.Combine(starterRoot, "rewind.toolboxmodule"));
        var manifest = catalog.Verify(package);
        catalog.Install(package, manifest.Capabilities.ToHashSet(StringComparer.Ordinal));
        if (catalog.Installed("rewind")?.Version != manifest.Version) throw new InvalidOperationException("Rewind did not install.");
        var transcript = File.ReadAllText(Path.Combine(starterRoot, "rewind-demo.txt"));

        var recap = Rewind.Run(transcript);
        // Takes the text before the first marker, the same slice Run reads, so every returned
        // quote must appear in it verbatim.
        var before = transcript.Split("--- STOP HERE ---", StringSplitOptions.None)[0];
        if (recap.Latest.Text != "She folded the chart and waited for the lighthouse bell." || recap.Context.Count != 3 ||
            new[] { recap.Latest }.Concat(recap.Context).Any(item => !before.Contains(item.Text, StringComparison.Ordinal)))
            throw new InvalidDataException("Rewind returned a quote outside the listened sample.");

        catalog.Uninstall("rewind");
        if (catalog.Installed("rewind") is not null || catalog.Installed("text-cleaner")?.Version != cleanerManifest.Version)
            throw new InvalidOperationException("Rewind removal changed another module or left itself installed.");
    }
}
