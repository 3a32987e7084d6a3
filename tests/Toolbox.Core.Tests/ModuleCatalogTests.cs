/*
 * Tests the catalog over a temporary profile, reading packages from a starter folder under the
 * test output directory.
 */
using Toolbox.Core;

namespace Toolbox.Core.Tests;

public class ModuleCatalogTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty profile folder.
    /// </summary>
    private readonly string profile = Directory.CreateTempSubdirectory().FullName;

    private static ModulePackage Starter(string id) =>
        ModuleCatalog.ReadPackage(Path.Combine(AppContext.BaseDirectory, "starter", id + ".toolboxmodule"));

    [Fact]
    public void InstalledModuleIsFoundByANewCatalogAndUninstallLeavesItsNeighbour()
    {
        var catalog = new ModuleCatalog(profile);
        catalog.Install(Starter("rewind"), new HashSet<string> { "transcript.read" });
        catalog.Install(Starter("text-cleaner"), new HashSet<string> { "clipboard.read", "clipboard.write" });
        // A new catalog over the same folder sees the install, so installed state lives in the
        // files alone.
        Assert.Equal("1.0.0", new ModuleCatalog(profile).Installed("rewind")?.Version);

        catalog.Uninstall("rewind");
        Assert.Null(new ModuleCatalog(profile).Installed("rewind"));
        // Removing one record leaves the other package's file in place.
        Assert.Equal("1.2.0", new ModuleCatalog(profile).Installed("text-cleaner")?.Version);
    }

    [Fact]
    public void InstallRefusesAWithheldCapability()
    {
        var catalog = new ModuleCatalog(profile);
        var error = Assert.Throws<ArgumentException>(() => catalog.Install(Starter("text-cleaner"), new HashSet<string> { "clipboard.read" }));
        Assert.Equal("Grant clipboard.write to install text-cleaner.", error.Message);
        // The refused install must leave no record behind.
        Assert.Null(catalog.Installed("text-cleaner"));
    }

    [Theory]
    [InlineData("""{"id": "notes", "capabilities": []}""", "Package notes.toolboxmodule: give the manifest a version.")]
    [InlineData("""{"id": "notes", "version": "1.0.0"}""", "Package notes.toolboxmodule: give the manifest a capabilities list.")]
    [InlineData("id=notes", "Package notes.toolboxmodule: write the manifest as a JSON object with an id, a version and a capabilities list.")]
    public void VerifyRefusesAnIncompleteManifest(string json, string message) =>
        Assert.Equal(message, Assert.Throws<InvalidDataException>(() => new ModuleCatalog(profile).Verify(new ModulePackage("notes.toolboxmodule", json))).Message);
}
