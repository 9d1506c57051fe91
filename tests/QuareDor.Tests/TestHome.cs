/*
 * Points LocalAppData (where the programs keep their files) at a fresh folder for this test run,
 * before any test touches it, so the tests never read or write the user's own files nor leave any.
 */
using System.Runtime.CompilerServices;

namespace QuareDor.Tests;

static class TestHome
{
    [ModuleInitializer]
    internal static void Init()
    {
        var home = Path.Combine(Path.GetTempPath(), "quaredor-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        Environment.SetEnvironmentVariable("LOCALAPPDATA", home);
        // Temporary folders (agent rigs, update downloads, the opener) land there too, and it goes at the end.
        Environment.SetEnvironmentVariable("TMPDIR", home);
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            try { Directory.Delete(home, true); } catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        };
    }
}
