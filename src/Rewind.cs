/*
 * Holds independent text helpers: ranking and excerpting screenshot search results, replaying a
 * keyboard-shortcut practice round, describing SoundFont program audits, and recapping a
 * transcript up to a stop marker. None keeps state between calls. Review rebuilds the whole round
 * from the deck and the full list of attempts each time, and the records only format values they
 * are given. Invalid input is reported by throwing ArgumentException with a message meant for the
 * user.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Toolbox.Core;

public static class ScreenshotSearch
{
    public static int Score(string query, string filename, string recognized)
    {
        var normalized = Normalize(query);
        // A query with no letters or digits normalizes to empty and scores zero rather than
        // matching everything.
        if (normalized.Length == 0) return 0;
        var name = Normalize(filename);
        // Whole-query matches get fixed ranks: 100 for the filename and 80 for recognized text.
        // Anything else falls through to per-token scoring, capped at 75 so it never outranks
        // them.
        if (name.Contains(normalized, StringComparison.Ordinal)) return 100;
        var text = Normalize(recognized);
        if (text.Contains(normalized, StringComparison.Ordinal)) return 80;
        string[]? tokens = null;
        var fuzzy = 0;
        foreach (var token in normalized.Split(' '))
        {
            // Single-character tokens are skipped. Each remaining token adds 4 for a filename hit,
            // otherwise 3 for a text hit, otherwise 2 when a token of five or more characters is
            // one edit away from some word.
            if (token.Length < 2) continue;
            if (name.Contains(token, StringComparison.Ordinal)) { fuzzy += 4; continue; }
            if (text.Contains(token, StringComparison.Ordinal)) { fuzzy += 3; continue; }
            // Example: query "blue invoce" against filename "invoice.png" with no text. "blue"
            // misses and is too short for fuzzy matching, while "invoce" is one deletion from
            // "invoice", so the score is 2.
            if (token.Length >= 5)
            {
                // The word list is split only once, on the first long token that needs it, and
                // then reused.
                tokens ??= (name + " " + text).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Any(word => SingleEditApart(word, token))) fuzzy += 2;
            }
        }
        return Math.Min(fuzzy, 75);
    }

    public static string Snippet(string query, string text, int maximum = 280)
    {
        if (text.Length <= maximum) return text;
        // Finds the earliest case-insensitive position in the raw text of any query token longer
        // than one character, or 0 when none occurs.
        var position = Normalize(query).Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Where(token => token.Length > 1)
            .Select(token => text.IndexOf(token, StringComparison.OrdinalIgnoreCase))
            .Where(index => index >= 0)
            .DefaultIfEmpty(0)
            .Min();
        // The window starts a quarter of maximum before the hit, giving the match leading context.
        // With text length 1000, a hit at 500 and maximum 280, start is 430 and both ends get an
        // ellipsis.
        var start = Math.Max(0, position - maximum / 4);
        var length = Math.Min(text.Length - start, maximum);
        return (start > 0 ? "…" : "") + text.Substring(start, length) + (start + length < text.Length ? "…" : "");
    }

    private static string Normalize(string text)
    {
        var value = new StringBuilder(text.Length);
        var pending = false;
        foreach (var character in text)
        {
            // A run of non-alphanumeric characters becomes one space, and only once a letter or
            // digit follows, so leading and trailing separators vanish: "  Foo--Bar.png " gives
            // "foo bar png". This keeps Score's Split(' ') free of empty tokens.
            if (!char.IsLetterOrDigit(character)) { pending = value.Length > 0; continue; }
            if (pending) { value.Append(' '); pending = false; }
            value.Append(char.ToLowerInvariant(character));
        }
        return value.ToString();
    }

    private static bool SingleEditApart(string first, string second)
    {
        // Tests whether the strings are at most one insertion, deletion or substitution apart;
        // identical strings also pass. The shorter string goes first, so a skip only ever advances
        // the longer one.
        if (first.Length > second.Length) (first, second) = (second, first);
        if (second.Length - first.Length > 1) return false;
        int firstIndex = 0, secondIndex = 0, distance = 0;
        while (firstIndex < first.Length && secondIndex < second.Length)
        {
            if (first[firstIndex] == second[secondIndex]) { firstIndex++; secondIndex++; continue; }
            if (++distance > 1) return false;
            // Equal lengths mean a substitution, so both indexes advance; otherwise the extra
            // character in the longer string is skipped.
            if (first.Length == second.Length) firstIndex++;
            secondIndex++;
        }
        // Characters left over in the longer string count as an edit too: "cat" against "cats"
        // ends with distance 0 plus one remaining character.
        return distance + (second.Length - secondIndex) <= 1;
    }
}

public sealed record ShortcutRound(
    string? Prompt, bool IsRetry, int Completed, int Total, int Attempts, int Misses, string? Feedback)
{
    public string Summary => $"{Completed}/{Total} learned · {Attempts} {(Attempts == 1 ? "attempt" : "attempts")} · {Misses} {(Misses == 1 ? "miss" : "misses")}";
}

public static class ShortcutPractice
{
    public const string Id = "shortcut-practice";
    public const string DemoFile = "shortcut-practice-demo.tsv";
    private static readonly string[] Modifiers = ["Ctrl", "Alt", "Shift", "Cmd"];
    private const int MaxAttempts = 200;

    /// <summary>
    /// Replays the round from scratch: cards come out in deck order, a correct chord retires the
    /// card, and a miss sends it to the back and marks its action as retried. Example: deck A, B
    /// with attempts wrong, B's chord, A's chord gives 1 miss, 2 completed and no prompt.
    /// </summary>
    public static ShortcutRound Review(string deck, IReadOnlyList<string> attempts)
    {
        if (attempts.Count > MaxAttempts) throw new ArgumentException("Start a new round after 200 attempts.");
        var queue = new Queue<(string Action, string Chord)>(ReadDeck(deck));
        var total = queue.Count;
        var misses = 0;
        var retried = new HashSet<string>(StringComparer.Ordinal);
        string? feedback = null;
        foreach (var typed in attempts)
        {
            if (!queue.TryDequeue(out var current)) throw new ArgumentException("This round is complete. Start a new round to practice again.");
            // An attempt that is not a valid chord throws from NormalizeChord instead of counting
            // as a miss.
            var chord = NormalizeChord(typed);
            if (chord == current.Chord)
            {
                feedback = "Correct · " + current.Action + " · " + current.Chord;
                continue;
            }
            misses++;
            retried.Add(current.Action);
            queue.Enqueue(current);
            feedback = $"Review {current.Action} · {chord} → {current.Chord}. Try it again later.";
        }
        // At the attempt cap no further prompt is offered, and the cap message replaces the last
        // feedback only while cards remain.
        string? prompt = attempts.Count < MaxAttempts && queue.TryPeek(out var next) ? next.Action : null;
        if (attempts.Count == MaxAttempts && queue.Count > 0) feedback = "You reached 200 attempts. Start a new round to continue.";
        return new ShortcutRound(prompt, prompt is not null && retried.Contains(prompt), total - queue.Count, total, attempts.Count, misses, feedback);
    }

    public static string NormalizeChord(string chord)
    {
        if (chord.Length > 64) throw new ArgumentException("Use a shortcut under 65 characters.");
        // Everything before the last '+' is a modifier. The output lists modifiers in the fixed
        // Modifiers order whatever the input order, so "shift + control + a" becomes
        // "Ctrl+Shift+A".
        var parts = chord.Split('+', StringSplitOptions.TrimEntries);
        var used = new HashSet<string>(StringComparer.Ordinal);
        foreach (var modifier in parts[..^1])
        {
            var normalized = modifier.ToUpperInvariant() switch { "CTRL" or "CONTROL" => "Ctrl", "ALT" or "OPTION" => "Alt", "SHIFT" => "Shift", "COMMAND" or "CMD" => "Cmd", _ => null };
            if (normalized is null || !used.Add(normalized)) throw new ArgumentException("Use Ctrl, Alt, Shift, or Cmd once each before the key.");
        }

        string name;
        var key = parts[^1].ToUpperInvariant();
        // Function keys must round-trip exactly, so "F01" and "F25" are rejected, while a lone "F"
        // is taken as the letter key.
        if (key.Length == 1 && key[0] is (>= 'A' and <= 'Z') or (>= '0' and <= '9') ||
            key.StartsWith('F') && int.TryParse(key.AsSpan(1), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var function) &&
                function is >= 1 and <= 24 && key == "F" + function.ToString(System.Globalization.CultureInfo.InvariantCulture)) name = key;
        else name = key switch
        {
            "SPACE" or "SPACEBAR" => "Space",
            "ENTER" or "RETURN" => "Enter",
            "BACKSPACE" => "Backspace",
            "DELETE" => "Delete",
            "TAB" => "Tab",
            "ESCAPE" or "ESC" => "Esc",
            "LEFT" => "Left",
            "RIGHT" => "Right",
            "UP" => "Up",
            "DOWN" => "Down",
            _ => throw new ArgumentException("Use a letter, number, F1–F24, arrow, or a named key such as Space.")
        };
        return string.Join('+', Modifiers.Where(used.Contains).Append(name));
    }

    private static List<(string Action, string Chord)> ReadDeck(string deck)
    {
        if (deck.Length > 12000) throw new ArgumentException("Use up to 12,000 characters in a shortcut list.");
        var rows = new List<(string, string)>();
        var actions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // A leading byte-order mark is stripped. Row numbers in messages count every physical
        // line, blank ones included.
        using var reader = new StringReader(deck.TrimStart('\uFEFF'));
        var row = 0;
        var first = true;
        for (var line = reader.ReadLine(); line is not null; line = reader.ReadLine())
        {
            row++;
            if (string.IsNullOrWhiteSpace(line)) continue;
            var parts = line.Split('\t', StringSplitOptions.TrimEntries);
            // An Action/Shortcut header is recognized only on the first non-blank line.
            var header = first && parts is [var action, var shortcut] &&
                action.Equals("Action", StringComparison.OrdinalIgnoreCase) && shortcut.Equals("Shortcut", StringComparison.OrdinalIgnoreCase);
            first = false;
            if (header) continue;
            if (parts.Length != 2 || parts[0] is { Length: < 1 or > 120 } || parts[0].Any(char.IsControl))
                throw new ArgumentException($"Row {row}: use an action and a shortcut separated by a tab.");
            // Action names must be unique ignoring case, and a 51st action is rejected before it
            // is added.
            if (!actions.Add(parts[0])) throw new ArgumentException($"Row {row}: give each action a distinct name.");
            if (rows.Count == 50) throw new ArgumentException("Use up to 50 actions in a round.");
            // Chord errors are rethrown with the row number prefixed and the original kept as the
            // inner exception.
            try { rows.Add((parts[0], NormalizeChord(parts[1]))); }
            catch (ArgumentException error) { throw new ArgumentException($"Row {row}: {error.Message}", error); }
        }
        if (rows.Count == 0) throw new ArgumentException("Add at least one action and shortcut.");
        return rows;
    }
}

public sealed record ProgramMapping(int Bank, int Program, string Status, string? Original, string? Replacement)
{
    /// <summary>
    /// Numbers are zero-padded to three digits with invariant formatting, so Bank 1, Program 5
    /// gives "Bank 001 · Program 005".
    /// </summary>
    public string Label => FormattableString.Invariant($"Bank {Bank:D3} · Program {Program:D3} · {Status}");
    public string Names => (Original ?? "—") + " → " + (Replacement ?? "—");
}

public sealed record ProgramAudit(IReadOnlyList<ProgramMapping> Mappings)
{
    public string Summary => $"{Count("Missing")} missing · {Count("Renamed")} renamed · {Count("Added")} added · {Count("Unchanged")} unchanged";
    public string Report
    {
        get
        {
            var builder = new StringBuilder("SoundFont Program Audit\n\n").Append(Summary).Append('\n');
            foreach (var mapping in Mappings) builder.Append('\n').Append(mapping.Label).Append('\n').Append("Original: ").Append(mapping.Original ?? "—").Append('\n').Append("Replacement: ").Append(mapping.Replacement ?? "—").Append('\n');
            return builder.ToString();
        }
    }
    /// <summary>
    /// Statuses are compared exactly, so a mapping whose Status is none of the four named ones is
    /// counted in no total.
    /// </summary>
    private int Count(string status) => Mappings.Count(mapping => mapping.Status == status);
}

public sealed record RewindQuote(string Text);

public sealed record RewindRecap(RewindQuote Latest, IReadOnlyList<RewindQuote> Context);

public static class Rewind
{
    private const string StopMarker = "--- STOP HERE ---";

    public static RewindRecap Run(string transcript)
    {
        // Only text before the stop marker was listened to; with no marker, all of it was.
        var stop = transcript.IndexOf(StopMarker, StringComparison.Ordinal);
        var listened = stop < 0 ? transcript : transcript[..stop];
        // A sentence starts at a non-space character and ends at its . ! or ?, so each match is
        // already trimmed and stays verbatim, line breaks included; an unfinished tail is dropped.
        var sentences = Regex.Matches(listened, @"[^.!?\s][^.!?]*[.!?]+").Select(match => new RewindQuote(match.Value)).ToList();
        if (sentences.Count == 0) throw new ArgumentException("Listen to at least one full sentence before the stop marker.");
        // Latest is the last complete sentence, and Context holds up to three sentences before it,
        // in order. With five sentences, Context is the second through fourth; with one sentence,
        // it is empty.
        return new RewindRecap(sentences[^1], sentences[Math.Max(0, sentences.Count - 4)..^1]);
    }
}
