/*
 * Decodes each packet of mu-law audio to 16-bit PCM and copies it into unmanaged memory. The
 * buffer and its header are then handed to the waveOut device as one queued buffer. The pair is
 * tracked in _queued until the device sets the done flag in the header. Reap then frees it, on the
 * next Push or in Dispose. One lock serializes Push and Dispose, so a buffer is never freed while
 * another thread is queueing one.
 */
using System.Runtime.InteropServices;

namespace QuareDor.Console.Services;

/// <summary>
/// Plays the remote computer's sound on the technician's own speakers: waveOut output of the
/// agent's u-law 16 kHz mono, decoded per packet.
/// </summary>
public sealed class RemoteSound : IDisposable
{
    /// <summary>
    /// The bit the device sets in a header's dwFlags once it has finished playing that buffer.
    /// </summary>
    private const uint WHDR_DONE = 1;

    /// <summary>
    /// The field order and sizes must match the native waveOut format struct, because it is passed
    /// by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WaveFormatEx
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
    }

    /// <summary>
    /// Mirrors the native buffer header; the device reads lpData and dwBufferLength and writes
    /// dwFlags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WaveHdr
    {
        public nint lpData;
        public uint dwBufferLength;
        public uint dwBytesRecorded;
        public nint dwUser;
        public uint dwFlags;
        public uint dwLoops;
        public nint lpNext;
        public nint reserved;
    }

    [DllImport("winmm.dll")] private static extern int waveOutOpen(out nint h, uint device, ref WaveFormatEx fmt, nint cb, nint inst, uint flags);
    [DllImport("winmm.dll")] private static extern int waveOutPrepareHeader(nint h, nint hdr, uint size);
    [DllImport("winmm.dll")] private static extern int waveOutUnprepareHeader(nint h, nint hdr, uint size);
    [DllImport("winmm.dll")] private static extern int waveOutWrite(nint h, nint hdr, uint size);
    [DllImport("winmm.dll")] private static extern int waveOutReset(nint h);
    [DllImport("winmm.dll")] private static extern int waveOutClose(nint h);

    /// <summary>
    /// Passed as the size argument to every header call.
    /// </summary>
    private static readonly uint HdrSize = (uint)Marshal.SizeOf<WaveHdr>();
    /// <summary>
    /// Zero after Dispose; Push and Dispose return at once when it is zero.
    /// </summary>
    private nint _wave;
    /// <summary>
    /// Each header and its sample buffer are freed together.
    /// </summary>
    private readonly List<(nint hdr, nint data)> _queued = new();
    private readonly object _lock = new();
    private const int Rate = 16_000;
    /// <summary>
    /// For example, 320-byte packets hold 320 samples, which is 20 ms at 16 kHz, so a full queue
    /// holds about 240 ms.
    /// </summary>
    private const int MaxQueued = 12;

    public RemoteSound()
    {
        // Format tag 1 is plain PCM. 16-bit mono means 2 bytes per sample, so 32 000 bytes per
        // second.
        var fmt = new WaveFormatEx { wFormatTag = 1, nChannels = 1, nSamplesPerSec = Rate, nAvgBytesPerSec = Rate * 2, nBlockAlign = 2, wBitsPerSample = 16 };
        // WAVE_MAPPER: the default output device, whatever it is.
        var rc = waveOutOpen(out _wave, uint.MaxValue, ref fmt, 0, 0, 0);
        // A failed open makes the constructor throw, so no instance exists without a device.
        if (rc != 0) throw new InvalidOperationException($"no sound output device (waveOut error {rc})");
    }

    /// <summary>ITU-T G.711 mu-law octet to a signed 16-bit PCM sample.</summary>
    public static short MulawDecode(byte b)
    {
        // Example: 0x00 gives u = 0xFF, sign set, exponent 7, mantissa 15, so ((120 + 132) << 7) -
        // 132 = 32124, returned as -32124. The byte 0xFF gives 0.
        var u = ~b & 0xFF;
        var sign = u & 0x80;
        var expPart = (u >> 4) & 0x07;
        var mant = u & 0x0F;
        var value = (((mant << 3) + 0x84) << expPart) - 0x84;
        return (short)(sign != 0 ? -value : value);
    }

    /// <summary>Queue one packet of u-law audio; returns immediately. Packets are dropped when more
    /// than a few are already queued, so the output never lags open-ended behind the capture.</summary>
    public void Push(byte[] mulaw)
    {
        lock (_lock)
        {
            // Does nothing after Dispose and for empty packets.
            if (_wave == 0 || mulaw.Length == 0) return;
            // Reaping first frees finished buffers, so they do not count toward the limit.
            Reap();
            if (_queued.Count >= MaxQueued) return;
            // Each mu-law byte becomes one 2-byte sample.
            var dataLen = mulaw.Length * 2;
            var data = Marshal.AllocHGlobal(dataLen);
            var pcm = new short[mulaw.Length];
            for (var i = 0; i < mulaw.Length; i++) pcm[i] = MulawDecode(mulaw[i]);
            Marshal.Copy(pcm, 0, data, pcm.Length);
            var hdr = Marshal.AllocHGlobal((int)HdrSize);
            // The header starts with zero flags; the device sets the done bit later.
            Marshal.StructureToPtr(new WaveHdr { lpData = data, dwBufferLength = (uint)dataLen }, hdr, false);
            // If the device refuses the buffer, the header and data are freed at once and the
            // packet is dropped.
            if (waveOutPrepareHeader(_wave, hdr, HdrSize) != 0 || waveOutWrite(_wave, hdr, HdrSize) != 0)
            {
                waveOutUnprepareHeader(_wave, hdr, HdrSize);
                Marshal.FreeHGlobal(hdr);
                Marshal.FreeHGlobal(data);
                return;
            }
            _queued.Add((hdr, data));
        }
    }

    private void Reap()
    {
        // Walks backwards so that RemoveAt does not skip the next entry.
        for (var i = _queued.Count - 1; i >= 0; i--)
        {
            var (hdr, data) = _queued[i];
            // Read fresh from unmanaged memory each time, because the device updates the flags
            // there.
            var wh = Marshal.PtrToStructure<WaveHdr>(hdr);
            if ((wh.dwFlags & WHDR_DONE) == 0) continue;
            waveOutUnprepareHeader(_wave, hdr, HdrSize);
            Marshal.FreeHGlobal(hdr);
            Marshal.FreeHGlobal(data);
            _queued.RemoveAt(i);
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            if (_wave == 0) return;
            // Resetting stops playback and marks every pending buffer done, so Reap frees all of
            // them before the close.
            waveOutReset(_wave);
            Reap();
            waveOutClose(_wave);
            _wave = 0;
        }
    }
}
