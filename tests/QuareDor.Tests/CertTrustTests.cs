/*
 * The administrator's trust list (CertTrust): parsed, then a server certificate accepted or refused
 * by it, plus the learned-pin store. Certificates are made here with CertificateRequest.
 */
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using QuareDor.Console.Services;
using Xunit;

namespace QuareDor.Tests;

public class CertTrustTests
{
    const SslPolicyErrors Chain = SslPolicyErrors.RemoteCertificateChainErrors;
    static readonly ECDsa Key = ECDsa.Create(ECCurve.NamedCurves.nistP256);

    static X509Certificate2 Cert(string cn, ECDsa? key = null, int days = 30) =>
        new CertificateRequest("CN=" + cn, key ?? ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(days));

    static string Fp(X509Certificate2 c) => CertTrust.Format(SHA256.HashData(c.RawData));

    [Fact]
    public void Trust_list_accepts_its_certificate_and_refuses_another()
    {
        X509Certificate2 a = Cert("a"), b = Cert("b");
        var trust = CertTrust.Parse("sha256:" + Convert.ToHexString(SHA256.HashData(a.RawData)), out var error);
        Assert.Null(error);
        Assert.True(trust.Validate(null, a, null, Chain));
        Assert.Null(trust.LastUntrusted);
        Assert.False(trust.Validate(null, b, null, Chain));
        var info = trust.LastUntrusted!;
        Assert.Equal((Fp(b), CertTrust.SpkiPin(b), true), (info.Fingerprint, info.Spki, info.Changed));
        Assert.Contains("changed since you trusted it (unknown issuer)", trust.LastError);
    }

    [Fact]
    public void Key_pin_survives_reissue_and_pem_root_overrides_chain_errors_only()
    {
        X509Certificate2 old = Cert("srv", Key), renewed = Cert("srv", Key, 60);
        Assert.False(CertTrust.Parse(Fp(old), out _).Validate(null, renewed, null, Chain));
        Assert.True(CertTrust.Parse(CertTrust.SpkiPin(old), out _).Validate(null, renewed, null, Chain));

        var root = CertTrust.Parse(old.ExportCertificatePem(), out var error);
        Assert.Null(error);
        Assert.True(root.Validate(null, old, null, Chain));
        Assert.False(root.Validate(null, old, null, Chain | SslPolicyErrors.RemoteCertificateNameMismatch));
        Assert.Contains("different host name", root.LastError);
        Assert.True(new CertTrust().Validate(null, null, null, SslPolicyErrors.None));
        Assert.False(new CertTrust().Validate(null, null, null, SslPolicyErrors.RemoteCertificateNotAvailable));
    }

    [Fact]
    public void Bad_entries_are_reported_and_keys_never_trusted()
    {
        var a = Cert("a");
        var trust = CertTrust.Parse("junk;\r\n" + Fp(a), out var error);
        Assert.Equal("not a PEM certificate or SHA-256 fingerprint: junk", error);
        Assert.True(trust.Validate(null, a, null, Chain));
        var keyPem = Key.ExportPkcs8PrivateKeyPem();
        CertTrust.Parse(keyPem, out error);
        Assert.Equal("the PEM text contains no CERTIFICATE block", error);
        Assert.False(CertTrust.ValidEntry(keyPem));
        Assert.False(CertTrust.ValidEntry("spki:" + new string('a', 63)));
    }

    [Fact]
    public void Learned_pins_skip_manual_ones_and_age_out()
    {
        X509Certificate2 a = Cert("a"), b = Cert("b");
        var now = DateTimeOffset.UtcNow;
        var json = CertTrust.MergeLearned("", [Fp(b), "junk", Convert.ToHexString(SHA256.HashData(a.RawData))], Fp(a), now);
        Assert.Equal([Fp(b)], CertTrust.ActiveLearned(json, now));
        Assert.Empty(CertTrust.ActiveLearned(json, now.AddDays(61)));
        Assert.True(CertTrust.Parse(CertTrust.Combine(Fp(a), json, now), out _).Validate(null, b, null, Chain));
        Assert.Equal(Fp(a) + "\n" + CertTrust.SpkiPin(b), CertTrust.AddManual(Fp(a), [Fp(a).Replace(":", ""), CertTrust.SpkiPin(b), "junk"]));
    }
}
