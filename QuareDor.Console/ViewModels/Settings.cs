/*
 * Stores the console's local settings as small files under LocalAppData\Core\Assist: the server
 * address and trusted certificates as plain text, the learned pins as raw JSON text, and the brand
 * as JSON serialized with the shared protocol options. Each loader returns a fixed fallback when
 * its file is missing, empty or unreadable. Each saver creates the folder first and swallows the
 * errors it catches, so callers get no failure signal. The three path fields are computed once
 * when the type initializes, while BrandFile is rebuilt on every access.
 */
using System;
using System.IO;
using System.Text.Json;
using QuareDor.Console.Protocol;

namespace QuareDor.Console.ViewModels;

internal static class Settings
{
    /// <summary>
    /// The per-user address file is read before the server.txt beside the executable, and it is the
    /// only file SaveServerUrl writes, so a saved address overrides the shipped one.
    /// </summary>
    private static readonly string ServerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist", "console-server.txt");

    // Certificate pins for the WSS connection.
    private static readonly string TrustPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist", "console-trusted-certs.txt");
    /// <summary>
    /// The contents are stored and returned verbatim; this class never parses or checks the pin
    /// JSON.
    /// </summary>
    private static readonly string LearnedPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist", "console-learned-pins.json");
    // Cached white-label branding.
    private static string BrandFile =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist", "console-brand.json");

    /// <summary>
    /// A file holding the JSON literal null deserializes to null and also yields the stock brand,
    /// and any exception, such as malformed JSON, does the same.
    /// </summary>
    public static BrandInfo LoadBrand()
    {
        try
        {
            return File.Exists(BrandFile)
                ? JsonSerializer.Deserialize<BrandInfo>(File.ReadAllText(BrandFile), QuareDor.Console.Protocol.Json.Options) ?? new BrandInfo("QuareDor", "", "#1E3A8A", "#0EA5A4")
                : new BrandInfo("QuareDor", "", "#1E3A8A", "#0EA5A4");
        }
        catch (Exception)
        {
            // Missing or undecodable brand file: run under the stock QuareDor identity.
            return new BrandInfo("QuareDor", "", "#1E3A8A", "#0EA5A4");
        }
    }

    public static void SaveBrand(BrandInfo b)
    {
        try
        {
            // WriteAllText does not create missing folders, so on a first run without this call
            // the write would throw and the brand would be lost.
            Directory.CreateDirectory(Path.GetDirectoryName(BrandFile)!);
            File.WriteAllText(BrandFile, JsonSerializer.Serialize(b, QuareDor.Console.Protocol.Json.Options));
        }
        catch (Exception)
        {
            // Caching the brand is best-effort.
        }
    }

    public static string LoadServerUrl()
    {
        // The per-user console-server.txt first, then server.txt beside the executable. An empty
        // or unreadable file falls through to the next source, and finally to the default address.
        string beside = Path.Combine(AppContext.BaseDirectory, "server.txt");
        // If console-server.txt holds only whitespace, Trim leaves it empty, so the loop moves on
        // to server.txt, and then to the default address if that file is empty too.
        foreach (string path in new[] { ServerPath, beside })
        {
            try
            {
                if (File.Exists(path))
                {
                    string text = File.ReadAllText(path).Trim();
                    if (text.Length > 0)
                        return text;
                }
            }
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
        }
        return "wss://assist.example.com/hub/session";
    }

    // PEM blocks; empty when none are stored.
    public static string LoadTrustedCerts()
    {
        // Trimming makes a whitespace-only file read as empty, the same as having no stored
        // certificates.
        try { if (File.Exists(TrustPath)) return File.ReadAllText(TrustPath).Trim(); }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }
        return "";
    }

    public static void SaveTrustedCerts(string text)
    {
        try { Directory.CreateDirectory(Path.GetDirectoryName(TrustPath)!); File.WriteAllText(TrustPath, text); }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }
    }

    // Learned pin store as JSON; an empty array when nothing is stored.
    public static string LoadLearnedPins()
    {
        // The file is returned untrimmed and unvalidated, so a corrupted file reaches the caller
        // as is.
        try { if (File.Exists(LearnedPath)) return File.ReadAllText(LearnedPath); }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }
        return "[]";
    }

    public static void SaveLearnedPins(string json)
    {
        try { Directory.CreateDirectory(Path.GetDirectoryName(LearnedPath)!); File.WriteAllText(LearnedPath, json); }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }
    }

    /// <summary>
    /// The address is written untrimmed, and LoadServerUrl trims it when read, so saving an empty
    /// or blank string makes later loads fall through to server.txt or the default.
    /// </summary>
    public static void SaveServerUrl(string url)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ServerPath)!);
            File.WriteAllText(ServerPath, url);
        }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }
    }
}
