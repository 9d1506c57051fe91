/*
 * Encrypts and decrypts the JSON session messages of one session with AES-GCM. A shared lock
 * serializes the send counter, the receive high-water mark and the AesGcm instance. Seal numbers
 * outgoing messages from 1, and Open accepts only strictly increasing numbers.
 */
using System;
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text.Json;

namespace QuareDor.Console.Protocol;

/// <summary>
/// AES-256-GCM over one session. Each direction counts its own nonces; a
/// decrypted envelope is refused if its Seq is not past the last one accepted.
/// </summary>
public sealed class SessionCipher : IDisposable
{
    /// <summary>
    /// The two direction constants keep send and receive nonces apart even when their sequence
    /// numbers are equal.
    /// </summary>
    private const uint SendDir = 2u;
    private const uint RecvDir = 1u;
    private readonly AesGcm _aes;
    private readonly Guid _sessionId;
    private readonly byte[] _sid = new byte[16];
    private readonly object _lock = new();
    private ulong _sendSeq;
    private ulong _lastRecv;
    /// <summary>The agent's end of the same session sends with dir 1 and receives dir 2.</summary>
    private readonly bool _agent;

    internal SessionCipher(byte[] key, Guid sessionId, bool agent = false)
    {
        _agent = agent;
        _aes = new AesGcm(key, 16);
        // The caller's key array is wiped right after AesGcm takes it, so it cannot be reused.
        CryptographicOperations.ZeroMemory(key);
        _sessionId = sessionId;
        sessionId.TryWriteBytes(_sid, bigEndian: true, out _);
    }

    private static byte[] Nonce(uint dir, ulong seq)
    {
        var n = new byte[12];
        // 4-byte direction plus 8-byte seq fills the 12-byte GCM nonce; seq 3 sending gives
        // 00000002 0000000000000003.
        BinaryPrimitives.WriteUInt32BigEndian(n.AsSpan(0, 4), dir);
        BinaryPrimitives.WriteUInt64BigEndian(n.AsSpan(4, 8), seq);
        return n;
    }

    /// <summary>
    /// The AAD binds each ciphertext to this session id and its seq, so a frame moved to another
    /// session or renumbered fails the tag check.
    /// </summary>
    private byte[] Aad(ulong seq)
    {
        var aad = new byte[24];
        _sid.CopyTo(aad, 0);
        BinaryPrimitives.WriteUInt64BigEndian(aad.AsSpan(16, 8), seq);
        return aad;
    }

    public Envelope Seal(SessionMsg msg)
    {
        var plain = JsonSerializer.SerializeToUtf8Bytes(msg, Json.Options);
        lock (_lock)
        {
            // Pre-increment makes the first seq 1, which is always greater than a fresh receiver's
            // mark of 0.
            var seq = ++_sendSeq;
            var nonce = Nonce(_agent ? RecvDir : SendDir, seq);
            var cipher = new byte[plain.Length];
            var tag = new byte[16];
            _aes.Encrypt(nonce, plain, cipher, tag, Aad(seq));
            return new Envelope(_sessionId, seq, nonce, tag, cipher);
        }
    }

    /// <summary>Null when the frame is not one to evaluate — wrong session, a seq already seen, a nonce that does not match, or tampered ciphertext.</summary>
    public SessionMsg? Open(Envelope e)
    {
        lock (_lock)
        {
            // The cheap checks run before any decryption. With a mark of 5, seq 5 or lower is
            // refused.
            if (e.SessionId != _sessionId || e.Seq <= _lastRecv) return null;
            var nonce = Nonce(_agent ? SendDir : RecvDir, e.Seq);
            if (!CryptographicOperations.FixedTimeEquals(nonce, e.Nonce)) return null;
            var plain = new byte[e.Cipher.Length];
            try { _aes.Decrypt(nonce, e.Cipher, e.Tag, plain, Aad(e.Seq)); }
            catch (CryptographicException) { return null; }
            // The mark advances once authentication passes, even if the JSON then fails to parse,
            // so that seq can never be opened again.
            _lastRecv = e.Seq;
            try { return JsonSerializer.Deserialize<SessionMsg>(plain, Json.Options); }
            catch (Exception ex) when (ex is JsonException or NotSupportedException) { return null; }
        }
    }

    public void Dispose()
    {
        lock (_lock) _aes.Dispose();
    }
}
