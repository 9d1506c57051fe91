/*
 * Frames a sealed session message as bytes and back, using fixed big-endian offsets: session id
 * 0–15, Seq 16–23, nonce 24–35, tag 36–51, then the ciphertext.
 */
using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace QuareDor.Console.Protocol;

/// <summary>
/// Wire framing: SessionId || Seq || Nonce || Tag || Cipher.
/// Fixed 52-byte header.
/// </summary>
public sealed record Envelope(Guid SessionId, ulong Seq, byte[] Nonce, byte[] Tag, byte[] Cipher)
{
    public const int HeaderLen = 52;

    public byte[] ToBytes()
    {
        var bytes = new byte[HeaderLen + Cipher.Length];
        SessionId.TryWriteBytes(bytes.AsSpan(0, 16), bigEndian: true, out _);
        BinaryPrimitives.WriteUInt64BigEndian(bytes.AsSpan(16, 8), Seq);
        // Nonce must be exactly 12 bytes and Tag exactly 16 bytes so that each fills its own slot.
        Nonce.CopyTo(bytes, 24);
        Tag.CopyTo(bytes, 36);
        Cipher.CopyTo(bytes, HeaderLen);
        return bytes;
    }

    /// <summary>
    /// Anything shorter than 52 bytes is null. Exactly 52 bytes gives an envelope with an empty
    /// cipher.
    /// </summary>
    public static Envelope? FromBytes(ReadOnlySpan<byte> b) =>
        b.Length < HeaderLen
            ? null
            : new Envelope(
                new Guid(b[..16], bigEndian: true),
                BinaryPrimitives.ReadUInt64BigEndian(b.Slice(16, 8)),
                b.Slice(24, 12).ToArray(),
                b.Slice(36, 16).ToArray(),
                b[HeaderLen..].ToArray());
}
