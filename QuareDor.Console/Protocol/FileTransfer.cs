using System;

namespace QuareDor.Console.Protocol;

/// <summary>Console → Host. Asks for the file at <paramref name="Path"/>; the Host answers with a
/// stream of <c>FileChunk</c>s keyed on <paramref name="RequestId"/>.</summary>
public sealed record FileDownload(Guid RequestId, string Path) : SessionMsg;

/// <summary>
/// Host → Console, and Console → Host for uploads too. <paramref name="Offset"/> is the byte offset
/// of <paramref name="Data"/> within the whole file; <paramref name="Total"/> is the whole file's
/// size if the Host knows it (0 if not). Set <paramref name="Eof"/> on the last non-empty chunk, or
/// on its own with empty <c>Data</c> for a zero-byte file. A non-null <paramref name="Error"/> at
/// any point aborts the transfer (the rest of this frame should be ignored).
/// </summary>
public sealed record FileChunk(Guid RequestId, ulong Offset, ulong Total, byte[] Data, bool Eof, string? Error) : SessionMsg;

/// <summary>
/// Console → Host. Flow control — ship the next <c>FileChunk</c> only once this ack has arrived for
/// the previous one, see <paramref name="Offset"/>.
/// </summary>
public sealed record FileAck(Guid RequestId, ulong Offset) : SessionMsg;

/// <summary>
/// Console → Host. Delivers one chunk of a file picked on the Console side. Host opens it at
/// <paramref name="Path"/>, seeks to <paramref name="Offset"/>, writes <paramref name="Data"/>, and
/// flushes. Host acknowledges with <c>FileUploadResult</c>. Set <paramref name="Eof"/> on the last
/// non-empty chunk, or with empty <paramref name="Data"/> for a zero-byte file.
/// </summary>
public sealed record FileUpload(Guid RequestId, string Path, ulong Offset, byte[] Data, bool Eof) : SessionMsg;

/// <summary>
/// Host → Console. Flow control for uploads — one is sent per received <c>FileUpload</c> frame,
/// whether it was ok or not. The Console waits for this before serving the next chunk, and treats
/// <paramref name="Ok"/>==false as a failed upload — aborting the rest. <paramref name="Offset"/> is
/// the same value the matching <c>FileUpload</c> carried.
/// </summary>
public sealed record FileUploadResult(Guid RequestId, ulong Offset, bool Ok, string? Error) : SessionMsg;

/// <summary>
/// Console → Host. Cancels the transfer identified by <paramref name="RequestId"/>.
/// </summary>
public sealed record FileCancel(Guid RequestId) : SessionMsg;

/// <summary>
/// Console → Host. Reads the Host PC's clipboard (as text). Host replies with <c>ClipboardText</c>.
/// </summary>
public sealed record ClipboardGet() : SessionMsg;

/// <summary>
/// Host → Console. Answers a <c>ClipboardGet</c>; carries the Host's clipboard text, or <paramref name="Error"/> set
/// if reading the clipboard failed. If the Host's clipboard has no text, <paramref name="Text"/> is an empty string.
/// </summary>
public sealed record ClipboardText(string Text, string? Error) : SessionMsg;

/// <summary>
/// Console → Host. Pushes text onto the Host PC's clipboard (no reply expected). Host writes
/// <paramref name="Text"/> onto its clipboard.
/// </summary>
public sealed record ClipboardSet(string Text) : SessionMsg;
