/*
 * Stand-in agent's file jobs on a real folder: the configured filesFolder is this PC's only drive.
 * A remote path is that folder's name followed by the path inside it, with either separator, and
 * "desktop:/name" is a file at its top; nothing outside it is reached. Downloads go out in chunks,
 * each one once the console has acknowledged the one before; uploads are written chunk by chunk.
 */
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

sealed partial class Agent
{
    private const int ChunkSize = 64 * 1024;
    private static readonly TimeSpan AckTime = TimeSpan.FromSeconds(60);
    private const string Outside = "Only the shared folder can be reached on this PC";

    private async Task OnFiles(Session s, SessionMsg m)
    {
        switch (m)
        {
            case FileList l: await s.Send(List(l)); break;
            case FileDownload d: Download(s, d); break;
            case FileAck a when s.Downloads.TryGetValue(a.RequestId, out var dl): dl.Acks.Release(); break;
            case FileUpload u: await s.Send(Upload(s, u)); break;
            case FileCancel c:
                if (s.Downloads.TryRemove(c.RequestId, out var stopped)) stopped.Stop.Cancel();
                // A cancelled upload leaves no half file behind.
                if (s.Uploads.Remove(c.RequestId, out var part))
                    try { File.Delete(part); } catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
                break;
        }
    }

    private string? Root => AgentSettings.Beside(_settings.FilesFolder);

    /// <summary>The local path of a remote one; null when it is not inside the shared folder.</summary>
    private string? Local(string remote)
    {
        if (Root is not { } root) return null;
        var parts = remote.Split('/', '\\', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length > 0 && parts[0] == "desktop:") parts[0] = Path.GetFileName(root);
        if (parts.Length == 0 || parts[0] != Path.GetFileName(root)) return null;
        var full = Path.GetFullPath(Path.Combine([root, .. parts[1..]]));
        return full == root || full.StartsWith(root + Path.DirectorySeparatorChar) ? full : null;
    }

    private FileListResult List(FileList l)
    {
        try
        {
            if (Root is not { } root) return new(l.RequestId, l.Path, [], "No folder is shared on this PC (filesFolder)");
            if (l.Path.Length == 0)
                return new(l.RequestId, "", [new FileEntry(Path.GetFileName(root), true, 0, Directory.GetLastWriteTimeUtc(root))], null);
            if (Local(l.Path) is not { } dir) return new(l.RequestId, l.Path, [], Outside);
            var entries = new DirectoryInfo(dir).EnumerateFileSystemInfos()
                .OrderBy(i => i is FileInfo).ThenBy(i => i.Name, StringComparer.OrdinalIgnoreCase)
                .Select(i => new FileEntry(i.Name, i is DirectoryInfo, i is FileInfo f ? (ulong)f.Length : 0, i.LastWriteTimeUtc))
                .ToList();
            return new(l.RequestId, l.Path, entries, null);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return new(l.RequestId, l.Path, [], ex.Message);
        }
    }

    private void Download(Session s, FileDownload d)
    {
        var path = Local(d.Path);
        var dl = (Acks: new SemaphoreSlim(0), Stop: CancellationTokenSource.CreateLinkedTokenSource(s.Jobs.Token));
        s.Downloads[d.RequestId] = dl;
        _ = Task.Run(async () =>
        {
            try
            {
                await using var f = File.OpenRead(path ?? throw new IOException(Outside));
                var total = (ulong)f.Length;
                var buf = new byte[ChunkSize];
                for (ulong offset = 0; ; )
                {
                    var n = await f.ReadAsync(buf, dl.Stop.Token);
                    var eof = n == 0 || offset + (ulong)n >= total;
                    await s.Send(new FileChunk(d.RequestId, offset, total, buf[..n], eof, null));
                    if (eof) break;
                    offset += (ulong)n;
                    if (!await dl.Acks.WaitAsync(AckTime, dl.Stop.Token)) throw new IOException("The console stopped acknowledging");
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                await s.Send(new FileChunk(d.RequestId, 0, 0, [], false, ex.Message));
            }
            finally { s.Downloads.TryRemove(d.RequestId, out _); }
        });
    }

    private FileUploadResult Upload(Session s, FileUpload u)
    {
        try
        {
            if (Local(u.Path) is not { } path) return new(u.RequestId, u.Offset, false, Outside);
            // The first chunk starts the file afresh; later ones land at their offset.
            using (var f = new FileStream(path, u.Offset == 0 ? FileMode.Create : FileMode.Open, FileAccess.Write))
            {
                f.Seek((long)u.Offset, SeekOrigin.Begin);
                f.Write(u.Data);
            }
            if (u.Eof) s.Uploads.Remove(u.RequestId);
            else s.Uploads[u.RequestId] = path;
            return new(u.RequestId, u.Offset, true, null);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return new(u.RequestId, u.Offset, false, ex.Message);
        }
    }
}
