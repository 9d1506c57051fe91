/*
 * temporary: replaced by issue 3. Signature-only stand-ins for Updater and WebAuthn so the view
 * model compiles before the real classes land; nothing here does any work.
 */
using QuareDor.Console.Protocol;

namespace QuareDor.Console.Services;

public static class Updater
{
    public sealed record Manifest(string Version);
    public static string CurrentVersion => throw new NotImplementedException();
    public static string HttpBase(string hubUrl) => throw new NotImplementedException();
    public static Task<Manifest?> CheckAsync(string serverUrl, string channel) => throw new NotImplementedException();
    public static Task InstallAsync(Manifest m) => throw new NotImplementedException();
}

public static class WebAuthn
{
    public static bool Available => false;
    public static PasskeyAssertion GetAssertion(nint hwnd, string rpId, string challenge) => throw new NotImplementedException();
}
