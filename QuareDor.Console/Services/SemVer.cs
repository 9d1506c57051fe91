/*
 * Compares version strings: TryParse takes the major.minor.patch core, and Compare orders by that
 * core. On a tie, Compare splits the pre-release tails into dot-separated parts and compares them
 * one by one, with a release above its own pre-releases.
 */
namespace QuareDor.Console.Services;

/// <summary>
/// SemVer 2.0.0 ordering for version strings. A pre-release version sits below the same core
/// version; build metadata is ignored; a version that does not parse is older than one that does
/// and equal to another unparseable one.
/// </summary>
public static class SemVer
{
    /// <summary>Parse "1.2.3", "1.2.3-rc.1" or "1.2.3+build.5" into 1.2.3.</summary>
    public static bool TryParse(string? text, out Version version)
    {
        // Failure leaves 0.0.0, so callers must check the return value.
        version = new Version(0, 0, 0);
        if (string.IsNullOrWhiteSpace(text)) return false;
        var s = text.Trim();
        // Build metadata never takes part in precedence.
        var plus = s.IndexOf('+');
        if (plus >= 0) s = s[..plus];
        var dash = s.IndexOf('-');
        // Build metadata is cut off first, so in "1.2.3+build-5" the dash is not read as a
        // pre-release.
        if (dash >= 0) s = s[..dash];
        var parts = s.Split('.');
        if (parts.Length != 3) return false;
        Span<int> n = stackalloc int[3];
        for (var i = 0; i < 3; i++)
            if (!int.TryParse(parts[i], out n[i]) || n[i] < 0) return false;
        version = new Version(n[0], n[1], n[2]);
        return true;
    }

    /// <summary>
    /// -1 when <paramref name="a"/> is older than <paramref name="b"/>, 0 when equal under
    /// SemVer 2.0.0, 1 when newer.
    /// </summary>
    public static int Compare(string? a, string? b)
    {
        var pa = TryParse(a, out var va);
        var pb = TryParse(b, out var vb);
        // Two unparseable strings tie, and one unparseable string is below any parseable one.
        if (!pa && !pb) return 0;
        if (!pa) return -1;
        if (!pb) return 1;
        var cmp = va.CompareTo(vb);
        if (cmp != 0) return cmp;
        // Same core: a pre-release is older than the release itself.
        var sa = PreRelease(a);
        var sb = PreRelease(b);
        if (sa.Length == 0 && sb.Length == 0) return 0;
        // A missing pre-release wins: "1.2.3" is newer than "1.2.3-rc.1".
        if (sa.Length == 0) return 1;
        if (sb.Length == 0) return -1;
        var ia = sa.Split('.');
        var ib = sb.Split('.');
        for (var i = 0; i < Math.Max(ia.Length, ib.Length); i++)
        {
            // With all shared parts equal, the shorter tail is older: "1.2.3-alpha" is below
            // "1.2.3-alpha.1".
            if (i >= ia.Length) return -1;
            if (i >= ib.Length) return 1;
            int acmp;
            var ai = int.TryParse(ia[i], out var x);
            var bi = int.TryParse(ib[i], out var y);
            // Numbers compare as numbers, so "rc.10" is above "rc.9"; names compare ordinally.
            if (ai && bi) acmp = x.CompareTo(y);
            else if (ai) acmp = -1;          // numeric identifiers rank below alphanumeric ones
            else if (bi) acmp = 1;
            else acmp = string.CompareOrdinal(ia[i], ib[i]);
            if (acmp != 0) return acmp;
        }
        return 0;
    }

    private static string PreRelease(string? v)
    {
        // Null becomes an empty string, which means no pre-release.
        var s = (v ?? "").Trim();
        var plus = s.IndexOf('+');
        if (plus >= 0) s = s[..plus];
        var dash = s.IndexOf('-');
        return dash < 0 ? "" : s[(dash + 1)..];
    }
}
