/*
 * Checks that the audit summary counts statuses and that the report lists each mapping in input
 * order, with three-digit numbers and a dash for a null name.
 */
using Toolbox.Core;

namespace Toolbox.Core.Tests;

public class ProgramAuditTests
{
    [Fact]
    public void SummaryAndReportCountEachStatus()
    {
        var audit = new ProgramAudit([
            new ProgramMapping(0, 1, "Renamed", "Piano", "Grand Piano"),
            new ProgramMapping(128, 7, "Missing", "Drums", null),
            new ProgramMapping(1, 40, "Skipped", null, "Violin")]);
        // Skipped is counted under no heading, so the counts cover two of the three mappings.
        Assert.Equal("1 missing · 1 renamed · 0 added · 0 unchanged", audit.Summary);
        Assert.Equal(
            "SoundFont Program Audit\n\n1 missing · 1 renamed · 0 added · 0 unchanged\n" +
            "\nBank 000 · Program 001 · Renamed\nOriginal: Piano\nReplacement: Grand Piano\n" +
            "\nBank 128 · Program 007 · Missing\nOriginal: Drums\nReplacement: —\n" +
            "\nBank 001 · Program 040 · Skipped\nOriginal: —\nReplacement: Violin\n", audit.Report);
    }
}
