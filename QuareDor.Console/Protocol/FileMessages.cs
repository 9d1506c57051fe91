/*
 * Records for a directory-listing request and its reply, matched by RequestId; FileEntry adds
 * display strings for each listed item.
 */
namespace QuareDor.Console.Protocol;

/// <summary>Lists a directory.</summary>
public sealed record FileList(Guid RequestId, string Path) : SessionMsg;

public sealed record FileEntry(string Name, bool IsDir, ulong Size, DateTimeOffset? Modified)
{
    public string Icon => IsDir ? "\uE8B7" : "\uE8A5";

    /// <summary>
    /// Uses binary units: 1536 bytes gives "1.5 KB" and 1023 gives "1023 B"; directories show an
    /// empty string.
    /// </summary>
    public string SizeText => IsDir ? "" : Size < 1024 ? $"{Size} B" : Size < 1024 * 1024 ? $"{Size / 1024.0:0.#} KB" : Size < 1024 * 1024 * 1024 ? $"{Size / (1024.0 * 1024):0.#} MB" : $"{Size / (1024.0 * 1024 * 1024):0.##} GB";

    public string ModifiedText => Modified?.ToLocalTime().ToString("yyyy-MM-dd HH:mm") ?? "";
}

public sealed record FileListResult(Guid RequestId, string Path, List<FileEntry> Entries, string? Error) : SessionMsg;
