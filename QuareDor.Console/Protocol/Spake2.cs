/*
 * Runs the technician half of a SPAKE2 exchange over P-256. A secret is hashed to the scalar w. A
 * random scalar x masks the share with w·M, and the agent's share is unmasked with w·N. Both
 * shares and the shared point go into a length-prefixed transcript, which yields the session key
 * and both confirmation MACs. Finish releases a SessionCipher only once the agent's confirmation
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using ECPoint = Org.BouncyCastle.Math.EC.ECPoint;

namespace QuareDor.Console.Protocol;

/// <summary>
/// SPAKE2 over P-256; session keys hand off to <see cref="SessionCipher"/>.
/// </summary>
public static class Spake2
{
    public const int ShareLen = 65;
    public const int ConfirmLen = 32;

    internal static readonly X9ECParameters P256 = NistNamedCurves.GetByName("P-256");
    internal static readonly ECPoint M = P256.Curve.DecodePoint(
        Convert.FromHexString("02886e2f97ace46e55ba9dd7242579f2" + "993b64e16ef3dcab95afd497333d8fa12f"));
    internal static readonly ECPoint N = P256.Curve.DecodePoint(
        Convert.FromHexString("03d8bbd6c639c62937b04d997f38c377" + "0719c629d7014d49a24b4f98baa1292b49"));
    internal static readonly byte[] IdTech = "QuareDor technician"u8.ToArray();
    internal static readonly byte[] IdAgent = "QuareDor agent"u8.ToArray();

    internal static BigInteger CodeW(Guid sessionId, string code) =>
        W("code"u8, sessionId, Encoding.UTF8.GetBytes(code));

    internal static BigInteger UnattendedW(Guid sessionId, byte[] hash) =>
        W("unattended"u8, sessionId, hash);

    /// <summary>
    /// Hash-to-scalar with the tag, kind, session and secret all inside the
    /// SHA-512 input.
    /// </summary>
    private static BigInteger W(ReadOnlySpan<byte> kind, Guid sessionId, byte[] secret)
    {
        // The fixed tag, the length-prefixed kind, the 16-byte session id and the length-prefixed
        // secret keep "code" and "unattended" inputs for different sessions from hashing alike.
        var buf = new List<byte>();
        foreach (var c in "CA2 SPAKE2 w"u8) buf.Add(c);
        buf.AddRange(Len8(kind.Length));
        foreach (var c in kind) buf.Add(c);
        buf.AddRange(Sid(sessionId));
        buf.AddRange(Len8(secret.Length));
        buf.AddRange(secret);
        // The 64-byte digest is read as unsigned and reduced modulo the group order.
        return new BigInteger(1, SHA512.HashData(buf.ToArray())).Mod(P256.N);
    }

    /// <summary>Uniform, nonzero secret for one exchange (OS CSPRNG).</summary>
    internal static BigInteger RandomScalar()
    {
        // Rejection sampling: 32 random bytes are redrawn while they read as zero or as a value at
        // or above the group order, which leaves x uniform in 1..N−1.
        Span<byte> raw = stackalloc byte[ConfirmLen];
        BigInteger x;
        do
        {
            RandomNumberGenerator.Fill(raw);
            x = new BigInteger(1, raw.ToArray());
        } while (x.SignValue <= 0 || x.CompareTo(P256.N) >= 0);
        return x;
    }

    internal static byte[] Len8(int n)
    {
        var b = new byte[8];
        // An 8-byte little-endian length on every platform, e.g. 5 → 05 00 00 00 00 00 00 00.
        BitConverter.TryWriteBytes(b, (ulong)n);
        if (!BitConverter.IsLittleEndian) Array.Reverse(b);
        return b;
    }

    internal static byte[] Sid(Guid sessionId)
    {
        var b = new byte[16];
        sessionId.TryWriteBytes(b, bigEndian: true, out _);
        return b;
    }

    /// <summary>The session-bound AAD used by key derivation.</summary>
    internal static byte[] Aad(Guid sessionId)
    {
        // The result is 19 bytes: "CA2" followed by the big-endian session id.
        ReadOnlySpan<byte> a = "CA2"u8;
        var s = Sid(sessionId);
        var o = new byte[a.Length + s.Length];
        a.CopyTo(o); s.CopyTo(o.AsSpan(a.Length));
        return o;
    }

    /// <summary>
    /// Computes secret·G + w·b, the masked public share.
    /// </summary>
    internal static ECPoint SharePoint(BigInteger secret, BigInteger w, ECPoint b) =>
        P256.G.Multiply(secret).Add(b.Multiply(w)).Normalize();

    internal static ECPoint SharedPoint(BigInteger secret, BigInteger w, ECPoint peer, ECPoint peerBase)
    {
        // Computes secret·(peer − w·peerBase), which removes the peer's mask before scaling. An
        // infinity result is refused.
        var k = peer.Subtract(peerBase.Multiply(w)).Multiply(secret).Normalize();
        if (k.IsInfinity)
            throw new CryptographicException("invalid key share");
        return k;
    }

    internal static byte[] Encode(ECPoint p) => p.Normalize().GetEncoded(false);

    internal static ECPoint Decode(byte[] b)
    {
        // DecodePoint does not prove curve membership; validity is checked separately.
        if (b.Length != ShareLen || b[0] != 0x04)
            throw new CryptographicException("invalid key share");
        ECPoint p;
        try { p = P256.Curve.DecodePoint(b); }
        catch (ArgumentException) { throw new CryptographicException("invalid key share"); }
        if (p.IsInfinity || !p.IsValid())
            throw new CryptographicException("invalid key share");
        return p;
    }

    internal static Keys KeySchedule(
        byte[] idA, byte[] idB, byte[] pa, byte[] pb, byte[] k, BigInteger w, byte[] aad)
    {
        var buf = new List<byte>();
        // Each of the six parts gets its 8-byte length prefix, so different splits of the same
        // bytes cannot produce the same transcript.
        foreach (var part in new[] { idA, idB, pa, pb, k, Scalar32(w) })
        {
            buf.AddRange(Len8(part.Length));
            buf.AddRange(part);
        }
        var tt = buf.ToArray();
        var th = SHA256.HashData(tt);
        // The first 16 bytes of the transcript hash become Ke. The last 16 bytes feed HKDF, whose
        // 32-byte output splits into KcA and KcB.
        var kc = HKDF.DeriveKey(
            HashAlgorithmName.SHA256, th[16..], ConfirmLen, [],
            [.. "ConfirmationKeys"u8, .. aad]);
        return new Keys(th[..16], kc[..16], kc[16..], tt);
    }

    internal static byte[] Scalar32(BigInteger w)
    {
        // Left-pads w to 32 bytes, so a short value such as 0x01 becomes 31 zero bytes followed by
        // 01.
        var b = w.ToByteArrayUnsigned();
        var o = new byte[ConfirmLen];
        b.CopyTo(o, ConfirmLen - b.Length);
        return o;
    }

    internal static byte[] Mac(byte[] key, byte[] tt) => HMACSHA256.HashData(key, tt);

    /// <summary>Transcript keys to the long-term session cipher.</summary>
    internal static SessionCipher SessionCipherFor(byte[] ke, Guid sessionId, bool agent = false)
    {
        var sid = Sid(sessionId);
        return new SessionCipher(
            HKDF.DeriveKey(HashAlgorithmName.SHA256, ke, ConfirmLen, sid, [.. "CA2 session"u8, .. sid]),
            sessionId, agent);
    }

    internal sealed record Keys(byte[] Ke, byte[] KcA, byte[] KcB, byte[] TT);
}

/// <summary>Technician side of one SPAKE2 run.</summary>
public sealed class TechExchange
{
    private readonly byte[] _ke;
    private readonly byte[] _agentConfirm;
    private readonly Guid _sessionId;

    /// <summary>65-byte uncompressed share, sent to the agent for hello.</summary>
    public byte[] Share { get; }
    public byte[] Confirm { get; }

    public static TechExchange ForCode(Guid sessionId, string code, byte[] agentShare) =>
        new(Spake2.CodeW(sessionId, code), sessionId, agentShare, Spake2.RandomScalar());

    public static TechExchange ForUnattended(Guid sessionId, byte[] hash, byte[] agentShare) =>
        new(Spake2.UnattendedW(sessionId, hash), sessionId, agentShare, Spake2.RandomScalar());

    internal TechExchange(BigInteger w, Guid sessionId, byte[] agentShare, BigInteger x)
    {
        // The agent's share is decoded and validated before any key material is derived, so a bad
        // share throws here.
        var y = Spake2.Decode(agentShare);
        // The technician masks with M and removes the agent's mask with N. The technician's share
        // always comes first in the transcript.
        Share = Spake2.Encode(Spake2.SharePoint(x, w, Spake2.M));
        var k = Spake2.SharedPoint(x, w, y, Spake2.N);
        var keys = Spake2.KeySchedule(
            Spake2.IdTech, Spake2.IdAgent, Share, agentShare, Spake2.Encode(k),
            w, Spake2.Aad(sessionId));
        // Confirm is sent to the agent. _agentConfirm is the value the agent must send back.
        Confirm = Spake2.Mac(keys.KcA, keys.TT);
        _agentConfirm = Spake2.Mac(keys.KcB, keys.TT);
        _ke = keys.Ke;
        _sessionId = sessionId;
    }

    /// <summary>Null on a forged or mismatched agent confirm (no key derives).</summary>
    public SessionCipher? Finish(byte[] agentConfirm) =>
        agentConfirm is { Length: Spake2.ConfirmLen }
        && CryptographicOperations.FixedTimeEquals(agentConfirm, _agentConfirm)
            ? Spake2.SessionCipherFor(_ke, _sessionId)
            : null;
}
