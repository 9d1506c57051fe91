/*
 * Builds a certificate validator from an administrator's trust list and keeps a small JSON store
 * of pins learned from servers. Parse reads the list text into whole-certificate digests,
 * public-key digests and private CA roots, and Validate then acts as the TLS callback. When
 * Validate rejects a certificate, it records that certificate under a lock for LastUntrusted,
 * LastError and Explain to report. MergeLearned, ActiveLearned and Combine maintain the learned
 * store and join it with the manual text into what Parse reads. AddManual appends entries to the
 * manual text while skipping duplicates and anything that is not a valid pin or certificate.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

namespace QuareDor.Console.Services;

/// <summary>
/// Server certificate validation for the desktop applications. A self-signed or lab-CA signed server certificate
/// fails the runtime's normal validation, so this type lets an administrator's trust list (SHA-256 fingerprints,
/// public-key pins and/or PEM certificates of private certificate authorities) extend it. Pinned certificates and
/// keys are accepted outright; trusted CAs only override chain errors.
/// </summary>
public sealed class CertTrust
{
    /// <summary>
    /// SHA-256 digests of whole server certificates, taken from fingerprint entries.
    /// </summary>
    private readonly List<byte[]> _pins = new();
    /// <summary>
    /// SHA-256 digests of SubjectPublicKeyInfo, taken from spki: entries.
    /// </summary>
    private readonly List<byte[]> _spki = new();
    /// <summary>
    /// Display fingerprints of the entries, with PEM roots first because Parse imports them before
    /// plain tokens, then fingerprint pins; SPKI pins are never added here.
    /// </summary>
    private readonly List<string> _labels = new();
    private readonly X509Certificate2Collection _roots = new();
    /// <summary>
    /// Guards only the _last* fields, which Validate writes while the properties read them.
    /// </summary>
    private readonly object _lock = new();
    private string? _lastFingerprint;
    private string _lastSubject = "";
    private string _lastIssuer = "";
    private string _lastReason = "";
    private string _lastSpki = "";
    /// <summary>
    /// Up to three labels from the trust list at the time of the rejection; when it is non-empty,
    /// messages describe the failure as a changed certificate.
    /// </summary>
    private IReadOnlyList<string> _lastPrevious = Array.Empty<string>();

    /// <summary>The entry prefix marking a public-key pin.</summary>
    public const string SpkiPrefix = "spki:";
    /// <summary>The most learned pins kept in the store.</summary>
    public const int MaxLearned = 8;

    /// <summary>Data of the most recently rejected server certificate, or null when nothing failed.</summary>
    public UntrustedInfo? LastUntrusted
    {
        // Builds a new record under the lock, so the caller gets one consistent snapshot of all
        // five fields.
        get { lock (_lock) return _lastFingerprint is null ? null
                                : new UntrustedInfo(_lastFingerprint, _lastSpki, _lastSubject, _lastIssuer, _lastPrevious); }
    }

    /// <summary>A rejected server certificate: its fingerprint, public-key pin, names and the fingerprints trusted before.</summary>
    public sealed record UntrustedInfo(string Fingerprint, string Spki, string Subject, string Issuer, IReadOnlyList<string> Previous)
    {
        /// <summary>
        /// True whenever the trust list held any labelled entry when the rejection happened, not
        /// only when the same host changed its certificate.
        /// </summary>
        public bool Changed => Previous.Count > 0;
        /// <summary>
        /// Offers the fingerprint together with the key pin, so trusting both keeps the connection
        /// working after the certificate is reissued with the same key.
        /// </summary>
        public IReadOnlyList<string> TrustEntries => Spki.Length > 0 ? [Fingerprint, Spki] : [Fingerprint];
        /// <summary>
        /// For a 32-byte fingerprint, the 32 hex pairs become 8 groups of 4 pairs, each group
        /// separated by two spaces.
        /// </summary>
        public string Grouped => Group(Fingerprint);
    }

    /// <summary>A fingerprint cut into 4-byte groups.</summary>
    public static string Group(string fp) => string.Join("  ", fp.Split(':').Chunk(4).Select(c => string.Join(":", c)));

    /// <summary>
    /// Colon-hex fingerprint of the last rejected certificate, read under the same lock as the
    /// other fields.
    /// </summary>
    public string? LastFingerprint
    {
        get { lock (_lock) return _lastFingerprint; }
    }

    /// <summary>A ready, copyable message naming the not-trusted server certificate, or null when nothing failed.</summary>
    public string? LastError
    {
        get
        {
            lock (_lock)
            {
                if (_lastFingerprint is null) return null;
                // A non-empty previous list switches to the wording for a changed certificate,
                // which shows the old and new fingerprints side by side.
                if (_lastPrevious.Count > 0)
                    return $"certificate not trusted: the server certificate changed since you trusted it ({_lastReason}). " +
                           $"Trusted before: {string.Join(", ", _lastPrevious)}. Now: {_lastFingerprint} (subject {_lastSubject}, issuer {_lastIssuer}) - " +
                           $"compare it with the fingerprint your administrator gives you (Admin → Server address)";
                return $"certificate not trusted ({_lastReason}). Server fingerprint: {_lastFingerprint} " +
                       $"(subject {_lastSubject}, issuer {_lastIssuer}) - add it under Trusted certificate to connect";
            }
        }
    }

    /// <summary>Parses the trust list; lines may mix SHA-256 fingerprints (optionally prefixed by "sha256:"), SPKI pins
    /// (<c>spki:&lt;sha256-hex&gt;</c>) and PEM certificates - certificates join the custom root store, so CA-signed
    /// server certificates validate too.</summary>
    public static CertTrust Parse(string? text, out string? error)
    {
        error = null;
        var trust = new CertTrust();
        // An empty list gives a validator with no entries, so Validate accepts only certificates
        // the runtime already trusts.
        if (string.IsNullOrWhiteSpace(text)) return trust;
        var plain = new StringBuilder();
        var pem = new StringBuilder();
        var inPem = false;
        // Splitting on '\n' and then trimming also removes the '\r' of CRLF text.
        foreach (var raw in text.Split('\n'))
        {
            var line = raw.Trim();
            // Every line from BEGIN through END goes to the PEM buffer, so base64 body lines are
            // never read as fingerprint tokens.
            if (inPem)
            {
                pem.AppendLine(line);
                if (line.StartsWith("-----END", StringComparison.Ordinal)) inPem = false;
                continue;
            }
            if (line.StartsWith("-----BEGIN", StringComparison.Ordinal)) { inPem = true; pem.AppendLine(line); continue; }
            plain.AppendLine(line);
        }
        if (pem.Length > 0)
        {
            try
            {
                // All PEM blocks are imported together. A malformed block throws, and the message
                // is reported as the error.
                trust._roots.ImportFromPem(pem.ToString());
                foreach (var cert in trust._roots)
                    trust._labels.Add(Format(SHA256.HashData(cert.RawData)));
            }
            catch (CryptographicException ex) { error = "invalid PEM certificate: " + ex.Message; }
            // This catches PEM text that parsed without error but yielded no certificates, for
            // example a key block only.
            if (trust._roots.Count == 0 && error is null) error = "the PEM text contains no CERTIFICATE block";
        }
        // Outside PEM, entries may be separated by newlines, commas or semicolons.
        foreach (var token in plain.ToString().Split(new[] { '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var spki = ParseSpki(token);
            // SPKI is tried first. A token that has an spki prefix but an invalid digest falls
            // through to fingerprint parsing, which fails on the prefix and reports an error.
            if (spki is not null) { trust._spki.Add(spki); continue; }
            var hash = ParseFingerprint(token);
            if (hash is not null) { trust._pins.Add(hash); trust._labels.Add(Format(hash)); continue; }
            // Only the first bad token is reported, cut to 40 characters. Parsing continues, so
            // valid entries are still loaded alongside the error.
            error ??= "not a PEM certificate or SHA-256 fingerprint: " + (token.Length > 40 ? token[..40] : token);
        }
        return trust;
    }

    /// <summary>Accepts SHA-256 fingerprints as colon hex, 64 plain hex digits, or 32-byte base64.</summary>
    public static byte[]? ParseFingerprint(string s)
    {
        var t = s.Trim();
        foreach (var prefix in new[] { "sha256 fingerprint=", "sha-256 fingerprint=", "sha256 fingerprint:", "sha256=", "sha256:", "sha-256:", "sha256/" })
            if (t.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) t = t[prefix.Length..].Trim();
        // Separators are removed only for the hex check. The base64 attempt below uses the
        // unstripped text.
        var hex = new string(t.Where(c => c != ':' && c != '-' && c != ' ' && c != '\t').ToArray());
        if (hex.Length == 64 && hex.All(Uri.IsHexDigit)) return Convert.FromHexString(hex);
        var b64 = t.TrimEnd('=').Replace('-', '+').Replace('_', '/');
        // Base64url is normalised and re-padded. A 32-byte value is 44 characters with one '='; it
        // trims to 43, and (4 - 43 % 4) % 4 = 1 adds the '=' back.
        b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
        try
        {
            var raw = Convert.FromBase64String(b64);
            // Base64 that decodes to any other length is not a SHA-256 digest and is rejected.
            return raw.Length == 32 ? raw : null;
        }
        catch (FormatException) { return null; }
    }

    /// <summary><c>spki:&lt;sha256-hex&gt;</c> - returns the digest, or null when not a pin.</summary>
    public static byte[]? ParseSpki(string s)
    {
        var t = s.Trim();
        foreach (var prefix in new[] { SpkiPrefix, "spki-sha256:", "pin-sha256=" })
            if (t.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return ParseFingerprint(t[prefix.Length..].Trim().Trim('"'));
        return null;
    }
    /// <summary>The trust-list entry (<c>spki:&lt;sha256-hex&gt;</c>) naming a certificate's public key.</summary>
    public static string SpkiPin(X509Certificate2 cert) =>
        SpkiPrefix + Format(SHA256.HashData(cert.PublicKey.ExportSubjectPublicKeyInfo()));

    /// <summary>True for one trust-list entry as <see cref="Parse"/> reads it: SPKI pin, SHA-256 fingerprint or PEM
    /// certificate - never a private key.</summary>
    public static bool ValidEntry(string e) =>
        !e.Contains("PRIVATE KEY-----", StringComparison.Ordinal) &&
        (ParseSpki(e) is not null || (e.Contains("-----BEGIN", StringComparison.Ordinal)
            ? Parse(e, out var error).HasEntries && error is null
            : ParseFingerprint(e) is not null));
    /// <summary>
    /// Counts usable entries. Labels are not counted, since they only mirror pins and roots.
    /// </summary>
    private bool HasEntries => _pins.Count + _spki.Count + _roots.Count > 0;

    /// <summary>
    /// Uppercase colon hex. A 32-byte digest becomes 95 characters.
    /// </summary>
    public static string Format(byte[] digest) => string.Join(":", digest.Select(b => b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)));

    /// <summary>
    /// Has the RemoteCertificateValidationCallback shape. The pins are checked only after the
    /// runtime has reported an error.
    /// </summary>
    public bool Validate(object? sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors errors)
    {
        if (errors == SslPolicyErrors.None) return true;                      // runtime validation alone is enough
        if (certificate is null) return false;
        // Copies a plain X509Certificate so that RawData and PublicKey are available.
        var cert = certificate as X509Certificate2 ?? new X509Certificate2(certificate);
        var digest = SHA256.HashData(cert.RawData);
        // A whole-certificate pin overrides every error, including a host-name mismatch and
        // expiry.
        if (_pins.Any(p => p.AsSpan().SequenceEqual(digest))) return true;    // explicit whole-certificate trust
        var key = SHA256.HashData(cert.PublicKey.ExportSubjectPublicKeyInfo());
        if (_spki.Any(p => p.AsSpan().SequenceEqual(key))) return true;       // pinned public key - survives certificate rotation
        // Trusted CAs are consulted only when chain errors are the sole failure, so a name
        // mismatch or a missing certificate still fails.
        if (_roots.Count > 0 && (errors & ~SslPolicyErrors.RemoteCertificateChainErrors) == 0)
        {
            using var custom = new X509Chain();
            custom.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust; // only these anchors are trusted
            // Only the administrator's roots act as anchors. The system store plays no part in
            // this build.
            custom.ChainPolicy.CustomTrustStore.AddRange(_roots);
            custom.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // The chain the server sent supplies intermediates, so a leaf issued by an
            // intermediate can still reach a custom root.
            if (chain != null) foreach (var element in chain.ChainElements) custom.ChainPolicy.ExtraStore.Add(element.Certificate);
            if (custom.Build(cert)) return true;                              // certificate chains to an administrator-trusted CA
        }
        // Picks one reason for the message. A name mismatch wins; otherwise the first non-OK chain
        // status decides. A null chain switches on null and gives "unknown issuer".
        var reason = errors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch) ? "issued for a different host name"
            : chain?.ChainStatus.FirstOrDefault(s => s.Status != X509ChainStatusFlags.NoError).Status switch
            {
                X509ChainStatusFlags.NotTimeValid => "expired or not valid yet",
                X509ChainStatusFlags.UntrustedRoot or X509ChainStatusFlags.PartialChain => "unknown issuer",
                X509ChainStatusFlags.Revoked => "revoked",
                _ => "unknown issuer",
            };
        lock (_lock)
        {
            _lastFingerprint = Format(digest);
            _lastSubject = cert.Subject;
            _lastIssuer = cert.Issuer;
            _lastReason = reason;
            _lastSpki = SpkiPrefix + Format(key);
            // Takes the first three labels, which come from PEM roots before fingerprint pins.
            _lastPrevious = _labels.Take(3).ToList();
        }
        return false;
    }

    /// <summary>Turns <paramref name="ex"/> + the HTTP status of a failed setup into one line a user can act on. Transport
    /// failures reach clients as nested exceptions (ClientWebSocket wraps the raw one), so the chain is walked to the
    /// <see cref="SocketException"/> / <see cref="AuthenticationException"/> underneath and its OS error decides the words.</summary>
    public string Explain(Exception ex, HttpStatusCode status, string host)
    {
        // A recorded certificate rejection takes priority over every other explanation, even when
        // a status code or exception is also present.
        if (LastError is { } cert) return cert;
        // A non-zero status means an HTTP answer was received, so the TLS and socket layers
        // worked.
        if (status != 0)
            return $"HTTP {(int)status}: " + (int)status switch
            {
                400 => "the server rejected the WebSocket upgrade (a proxy may strip the Upgrade/Connection headers)",
                401 or 403 => "access forbidden - a proxy, firewall or access rule blocks this client",
                404 => "wrong path - the address reaches a web server, but not the QuareDor relay (check the reverse proxy forwards /hub/ to ca-server)",
                502 => "bad gateway - the reverse proxy cannot reach ca-server (is it running, and is the proxy's upstream address right?)",
                503 => "service unavailable - ca-server is not running behind the proxy or is overloaded",
                504 => "gateway timeout - the reverse proxy got no answer from ca-server",
                _ => "unexpected answer to the WebSocket upgrade",
            };
        // Takes the first SocketException or AuthenticationException found while moving inward. An
        // outer wrapper never hides it.
        for (var e = ex; e is not null; e = e.InnerException)
        {
            if (e is SocketException s) return s.SocketErrorCode switch
            {
                SocketError.HostNotFound or SocketError.TryAgain or SocketError.NoData => $"cannot resolve host name '{host}' - check the address and the PC's DNS",
                SocketError.ConnectionRefused => "connection refused - nothing listens on that port (wrong port, or the server/proxy is not running)",
                SocketError.TimedOut => "connection timed out - a firewall may drop the traffic, or the address is wrong",
                SocketError.ConnectionReset => "the connection was reset - a firewall or proxy may block it, or the port expects ws:// instead of wss://",
                SocketError.NetworkUnreachable or SocketError.HostUnreachable => "network unreachable - check the PC's network connection",
                _ => s.Message,
            };
            if (e is AuthenticationException) return $"TLS handshake failed ({e.Message}) - the port may not speak TLS (try ws://)";
        }
        // With no recognised transport error, one level of a WebSocket or HTTP wrapper is removed
        // to show the more specific message.
        return ex is WebSocketException or HttpRequestException ? ex.InnerException?.Message ?? ex.Message : ex.Message;
    }

    /// <summary>
    /// Added is a Unix timestamp in seconds.
    /// </summary>
    public sealed record LearnedPin(string Pin, long Added);

    /// <summary>How long a learned pin stays active after it was stamped; pins received again get a new stamp.</summary>
    public static readonly TimeSpan LearnedMaxAge = TimeSpan.FromDays(60);

    /// <summary>
    /// Stored as camelCase properties "pin" and "added".
    /// </summary>
    private static readonly JsonSerializerOptions LearnedJson = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

    private static List<LearnedPin> ReadLearned(string json)
    {
        // A corrupt or null store reads as empty, so the next merge rewrites it from the received
        // pins alone.
        try { return JsonSerializer.Deserialize<List<LearnedPin>>(json, LearnedJson) ?? new(); }
        catch (JsonException) { return new(); }
    }

    /// <summary>Normalized form of a pin, for deduplication: fingerprints as colon hex, SPKI pins as
    /// <c>spki:&lt;hex&gt;</c>; PEM blocks and unparseable entries compare trimmed.</summary>
    private static string Norm(string e)
    {
        var t = e.Trim();
        // The same SPKI digest written in hex or base64 normalises to one spki:<HEX> string.
        if (ParseSpki(t) is { } spki) return SpkiPrefix + Format(spki);
        // PEM text is never run through the fingerprint parser, so certificate blocks compare as
        // trimmed text.
        if (!t.Contains("-----BEGIN", StringComparison.Ordinal) &&
            ParseFingerprint(t) is { } sha) return Format(sha);
        return t;
    }

    /// <summary>What the manual list text means, one entry per token - fingerprints and <c>spki:</c> pins as lines, PEM
    /// certificates as whole blocks (the same reading as <see cref="Parse"/>, so dedup can never disagree with the
    /// effective list).</summary>
    private static IEnumerable<string> ManualEntries(string manualText)
    {
        var rest = new StringBuilder();
        var pem = new StringBuilder();
        var inPem = false;
        foreach (var raw in manualText.Split('\n'))
        {
            var line = raw.Trim();
            // Unlike Parse, each PEM block is yielded separately, so a single certificate can be
            // matched against the manual list.
            if (inPem || line.StartsWith("-----BEGIN", StringComparison.Ordinal))
            {
                pem.AppendLine(line);
                inPem = !line.StartsWith("-----END", StringComparison.Ordinal);
                if (!inPem) { yield return pem.ToString().Trim(); pem.Clear(); }
                continue;
            }
            rest.AppendLine(line);
        }
        foreach (var token in rest.ToString().Split(new[] { '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            yield return token;
    }

    /// <summary>Merges pins received from a server into the learned-pin store: only valid entries (fingerprints, SPKI pins,
    /// PEM certificates) are taken, anything already trusted by hand skipped, new ones stamped now, entries past
    /// <see cref="LearnedMaxAge"/> aged out, at most <see cref="MaxLearned"/> kept (newest first). Returns the store's JSON.</summary>
    public static string MergeLearned(string json, IEnumerable<string> received, string manualText, DateTimeOffset now)
    {
        // Manual entries are normalised, so a pin already written by hand in another format is not
        // also learned.
        var known = new HashSet<string>(ManualEntries(manualText).Select(Norm));
        var unix = now.ToUnixTimeSeconds();
        var merged = new List<LearnedPin>();
        foreach (var e in received)
        {
            // Oversized entries and invalid ones, including anything that contains a private key,
            // are dropped before normalisation.
            if (e.Length > 16384 || !ValidEntry(e)) continue;               // never store keys; cap pathological input
            var pin = Norm(e);
            // Pins received now are stamped now, and duplicates within the batch collapse to one.
            if (!known.Contains(pin) && merged.All(p => p.Pin != pin)) merged.Add(new LearnedPin(pin, unix));
        }
        // A stored pin is kept only if it is at most 60 days old (5,184,000 seconds), not now in
        // the manual list, not just received again, and still valid. A pin received again
        // therefore keeps only its new stamp.
        foreach (var p in ReadLearned(json))
            if (unix - p.Added <= (long)LearnedMaxAge.TotalSeconds && !known.Contains(p.Pin)
                && merged.All(m => m.Pin != p.Pin) && ValidEntry(p.Pin)) merged.Add(p);
        // The newest come first, and the stable sort keeps this batch in received order. Only the
        // first eight are kept, so an older pin is dropped as soon as newer ones fill the store.
        return JsonSerializer.Serialize(merged.OrderByDescending(p => p.Added).Take(MaxLearned).ToList(), LearnedJson);
    }
    /// <summary>Learned pin entries still active at <paramref name="now"/>.</summary>
    public static IEnumerable<string> ActiveLearned(string json, DateTimeOffset now) =>
        ReadLearned(json).Where(p => now.ToUnixTimeSeconds() - p.Added <= (long)LearnedMaxAge.TotalSeconds).Select(p => p.Pin);

    /// <summary>Manual list (exactly as the admin wrote it) followed by the active learned pins, joined one entry per line -
    /// the text <see cref="Parse"/> reads.</summary>
    public static string Combine(string manualText, string learnedJson, DateTimeOffset now) =>
        string.Join("\n", new[] { manualText.Trim() }.Concat(ActiveLearned(learnedJson, now)).Where(x => x.Length > 0));

    /// <summary>Appends user-read pins to the manual list text (exactly what the admin saves - no learned entries).</summary>
    public static string AddManual(string manualText, IEnumerable<string> entries)
    {
        // Each entry is added to the known set as it is appended, so duplicates within the same
        // batch are also skipped.
        var known = new HashSet<string>(ManualEntries(manualText).Select(Norm));
        var text = manualText.TrimEnd();
        foreach (var e in entries)
        {
            if (known.Contains(Norm(e)) || !ValidEntry(e)) continue;        // never store keys or anything but a pin/cert
            // The first entry in empty text gets no leading newline.
            text = text.Length == 0 ? e.Trim() : text + "\n" + e.Trim();
            known.Add(Norm(e));
        }
        return text;
    }
}
