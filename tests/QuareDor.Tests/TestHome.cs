/*
 * Points LocalAppData (where the programs keep their files) at a fresh folder for this test run,
 * before any test touches it, so the tests never read or write the user's own files.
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
    }
}
