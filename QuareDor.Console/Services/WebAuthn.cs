/*
 * Passkey sign-in through the Windows WebAuthn API (webauthn.dll): the system prompt (Windows
 * Hello, a security key or a phone) signs the client data that Passkey.ClientDataJson builds for
 * the relay's challenge, and the authenticator's raw outputs become the PasskeyAssertion. Off
 * Windows, or without webauthn.dll, Available is false.
 */
using System.Runtime.InteropServices;
using QuareDor.Console.Protocol;

namespace QuareDor.Console.Services;

public static class WebAuthn
{
    public static bool Available { get; } = OperatingSystem.IsWindows() && NativeLibrary.TryLoad("webauthn.dll", out _);

    /// <summary>Asks the user to confirm with a passkey for <paramref name="rpId"/>; a cancelled or failed prompt throws with the system's message.</summary>
    public static PasskeyAssertion GetAssertion(nint hwnd, string rpId, string challenge)
    {
        if (!Available) throw new PlatformNotSupportedException("Passkeys need the Windows WebAuthn API.");
        if (!Passkey.PlausibleRpId(rpId)) throw new IOException("The server sent an invalid passkey relying party.");
        var clientData = Passkey.ClientDataJson(challenge, rpId);
        var pinned = GCHandle.Alloc(clientData, GCHandleType.Pinned);
        try
        {
            var cd = new ClientData { Version = 1, Size = (uint)clientData.Length, Data = pinned.AddrOfPinnedObject(), HashAlgId = "SHA-256" };
            // No credential list: any passkey the user holds for this relying party may answer.
            var options = new Options { Version = 1, TimeoutMs = 120_000, UserVerification = UserVerificationPreferred };
            var hr = WebAuthNAuthenticatorGetAssertion(hwnd, rpId, ref cd, ref options, out var p);
            if (hr != 0 || p == 0)
                throw new IOException($"Passkey sign-in failed: {Marshal.PtrToStringUni(WebAuthNGetErrorName(hr))} ({Marshal.GetExceptionForHR(hr)?.Message})");
            try
            {
                var a = Marshal.PtrToStructure<Assertion>(p);
                return Passkey.Assertion(Bytes(a.CredentialId, a.CredentialIdSize), clientData,
                    Bytes(a.AuthenticatorData, a.AuthenticatorDataSize), Bytes(a.Signature, a.SignatureSize), Bytes(a.UserId, a.UserIdSize));
            }
            finally { WebAuthNFreeAssertion(p); }
        }
        finally { pinned.Free(); }
    }

    static byte[] Bytes(nint p, uint n)
    {
        var b = new byte[n];
        if (n > 0) Marshal.Copy(p, b, 0, (int)n);
        return b;
    }

    const uint UserVerificationPreferred = 2;

    // webauthn.h, version 1 of each structure.
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct ClientData
    {
        public uint Version, Size;
        public nint Data;
        public string HashAlgId;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct Options
    {
        public uint Version, TimeoutMs;
        public uint CredentialCount;
        public nint Credentials;
        public uint ExtensionCount;
        public nint Extensions;
        public uint Attachment, UserVerification, Flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct Assertion
    {
        public uint Version, AuthenticatorDataSize;
        public nint AuthenticatorData;
        public uint SignatureSize;
        public nint Signature;
        public uint CredentialVersion, CredentialIdSize;
        public nint CredentialId, CredentialType;
        public uint UserIdSize;
        public nint UserId;
    }

    [DllImport("webauthn.dll", CharSet = CharSet.Unicode)]
    static extern int WebAuthNAuthenticatorGetAssertion(nint hwnd, string rpId, ref ClientData clientData, ref Options options, out nint assertion);
    [DllImport("webauthn.dll")] static extern void WebAuthNFreeAssertion(nint assertion);
    [DllImport("webauthn.dll")] static extern nint WebAuthNGetErrorName(int hr);
}
