/*
 * Checks the rewind demo against a catalog in a fresh temporary profile, then prints the latest
 * sentence and its context from the starter transcript.
 */
using Toolbox.Core;

if (args is not [var starter]) throw new ArgumentException("Pass the starter folder, as in: dotnet run --project example -- starter");
var catalog = new ModuleCatalog(Directory.CreateTempSubdirectory("toolbox-profile-").FullName);
RewindSmoke.Verify(catalog, starter);
var recap = Rewind.Run(File.ReadAllText(Path.Combine(starter, "rewind-demo.txt")));
Console.WriteLine("Latest: " + recap.Latest.Text);
foreach (var quote in recap.Context) Console.WriteLine("Context: " + quote.Text);
