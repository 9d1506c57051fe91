/*
 * The elevated-run tag (ElevatedAuth) and the unattended proof (UnattendedProof), checked against
 * the wire layout, and the input rules they rest on.
 */
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text;
using QuareDor.Console.Protocol;
using Xunit;

namespace QuareDor.Tests;

public class CryptoRulesTests
{
    [Fact]
    public void Elevated_tag_is_hmac_of_length_prefixed_fields_under_pbkdf2_key()
    {
        byte[] challenge = RandomNumberGenerator.GetBytes(32), salt = RandomNumberGenerator.GetBytes(16);
        var sid = Guid.NewGuid();
        var tag = ElevatedAuth.Tag(ElevatedAuth.DeriveKey("correct horse battery", salt, 100_000), challenge, sid, new ElevatedInstall("Git.Git"), "body");

        byte[][] fields = ["CA-ELEVATED-v1"u8.ToArray(), challenge, sid.ToByteArray(bigEndian: true), SHA256.HashData("body"u8), "install:Git.Git"u8.ToArray()];
        var data = fields.SelectMany(f => { var l = new byte[4]; BinaryPrimitives.WriteUInt32BigEndian(l, (uint)f.Length); return l.Concat(f); }).ToArray();
        var key = Rfc2898DeriveBytes.Pbkdf2("correct horse battery"u8, salt, 100_000, HashAlgorithmName.SHA256, 32);
        Assert.Equal(HMACSHA256.HashData(key, data), tag);
        Assert.Equal(["ps", "cmd", @"uninstall:ARP\Machine\X64\App"],
            new ElevatedKind[] { new ElevatedPs(), new ElevatedCmd(), new ElevatedUninstall(@"ARP\Machine\X64\App") }.Select(k => k.Canonical()));
    }

    [Theory]
    [InlineData(32, 8, 100_000u, true)]
    [InlineData(32, 64, 10_000_000u, true)]
    [InlineData(31, 16, 200_000u, false)]
    [InlineData(32, 7, 200_000u, false)]
    [InlineData(32, 65, 200_000u, false)]
    [InlineData(32, 16, 99_999u, false)]
    [InlineData(32, 16, 10_000_001u, false)]
    public void Elevated_parameters_out_of_range_are_refused(int challenge, int salt, uint iterations, bool sane) =>
        Assert.Equal(sane, ElevatedAuth.SaneParameters(new byte[challenge], new byte[salt], iterations));

    [Theory]
    [InlineData(@"arp\machine\arm64\App", true)]
    [InlineData(@"ARP\Machine\X64\a\b", false)]
    [InlineData(@"ARP\Machine\X64\..", false)]
    [InlineData(@"ARP\User\X64\App", false)]
    [InlineData(@"ARP\Machine\X64\", false)]
    public void Uninstall_key_shape(string key, bool valid) => Assert.Equal(valid, ElevatedAuth.ValidArpKey(key));

    [Fact]
    public void Unattended_proof_is_pbkdf2_sha256_210000_of_utf8()
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        Assert.Equal(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("Pässwort-lang"), salt, 210_000, HashAlgorithmName.SHA256, 32),
            UnattendedProof.Hash("Pässwort-lang", salt));
    }

    [Theory]
    [InlineData("a-1.b+c_d", true)]
    [InlineData("-a", false)]
    [InlineData("", false)]
    [InlineData("a b", false)]
    public void Package_id_shape(string id, bool valid) => Assert.Equal(valid, UnattendedProof.ValidPackageId(id));
}
