/*
 * Stores installed module packages as files in a profile folder. Verify parses a package's JSON
 * into a manifest and rejects one lacking an id, a version or a capabilities list. Install runs
 * Verify, refuses any capability missing from the granted set, then writes the JSON under the id.
 * Installed re-reads and re-verifies that file, and Uninstall deletes it.
 */
using System.Text.Json;

namespace Toolbox.Core;

public sealed record ModuleManifest(string Id, string Version, IReadOnlyList<string> Capabilities);

public sealed record ModulePackage(string Name, string Json);

public sealed class ModuleCatalog(string profile)
{
    private const string Extension = ".toolboxmodule";

    public static ModulePackage ReadPackage(string path) => new(Path.GetFileName(path), File.ReadAllText(path));

    public ModuleManifest Verify(ModulePackage package)
    {
        ModuleManifest? manifest;
        try { manifest = JsonSerializer.Deserialize<ModuleManifest>(package.Json, JsonSerializerOptions.Web); }
        catch (JsonException error)
        {
            throw new InvalidDataException($"Package {package.Name}: write the manifest as a JSON object with an id, a version and a capabilities list.", error);
        }
        // The checks run id, then version, then capabilities, so only the first gap is named; a
        // JSON null yields a null manifest and so reads as lacking an id.
        var missing = string.IsNullOrEmpty(manifest?.Id) ? "an id" : string.IsNullOrEmpty(manifest.Version) ? "a version" : manifest.Capabilities is null ? "a capabilities list" : null;
        if (missing is not null) throw new InvalidDataException($"Package {package.Name}: give the manifest {missing}.");
        return manifest!;
    }

    public void Install(ModulePackage package, IReadOnlySet<string> granted)
    {
        var manifest = Verify(package);
        // Every ungranted capability is collected so the message names them all, and nothing is
        // written.
        var withheld = manifest.Capabilities.Where(capability => !granted.Contains(capability)).ToList();
        if (withheld.Count > 0) throw new ArgumentException($"Grant {string.Join(", ", withheld)} to install {manifest.Id}.");
        // The profile holds one copy of each installed package, so a new catalog over it finds them.
        Directory.CreateDirectory(profile);
        File.WriteAllText(Record(manifest.Id), package.Json);
    }

    public ModuleManifest? Installed(string id) => File.Exists(Record(id)) ? Verify(ReadPackage(Record(id))) : null;

    public void Uninstall(string id) => File.Delete(Record(id));

    private string Record(string id) => Path.Combine(profile, id + Extension);
}
