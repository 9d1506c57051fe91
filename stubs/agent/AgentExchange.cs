/*
 * Stand-in agent's half of the SPAKE2 exchange (side B): masks its share with N, unmasks the
 * technician's with M, checks the technician's KcA confirmation and answers with KcB. The curve,
 * points, hash-to-scalar and key schedule are the console's own Spake2 helpers.
 */
using System.Security.Cryptography;
using Org.BouncyCastle.Math;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

/// <summary>One share of the agent; a rejected attempt takes a fresh one.</summary>
sealed class AgentExchange
{
    private readonly Guid _sessionId;
    private readonly BigInteger _w;
    private readonly BigInteger _y = Spake2.RandomScalar();

    /// <summary>Y = y·G + w·N, sent as agentShare.</summary>
    public byte[] Share { get; }

    private AgentExchange(Guid sessionId, BigInteger w)
    {
        _sessionId = sessionId;
        _w = w;
        Share = Spake2.Encode(Spake2.SharePoint(_y, w, Spake2.N));
    }

    public static AgentExchange ForCode(Guid sessionId, string code) => new(sessionId, Spake2.CodeW(sessionId, code));

    public static AgentExchange ForUnattended(Guid sessionId, byte[] proof) => new(sessionId, Spake2.UnattendedW(sessionId, proof));

    /// <summary>
    /// The agent's cipher and its confirmation when the technician's share and confirmation match
    /// this secret; null for a wrong code or a malformed share.
    /// </summary>
    public (SessionCipher Cipher, byte[] Confirm)? Verify(byte[] techShare, byte[] techConfirm)
    {
        Spake2.Keys keys;
        try
        {
            var x = Spake2.Decode(techShare);
            var k = Spake2.SharedPoint(_y, _w, x, Spake2.M);
            keys = Spake2.KeySchedule(Spake2.IdTech, Spake2.IdAgent, techShare, Share, Spake2.Encode(k),
                _w, Spake2.Aad(_sessionId));
        }
        catch (CryptographicException) { return null; }
        if (techConfirm is not { Length: Spake2.ConfirmLen }
            || !CryptographicOperations.FixedTimeEquals(techConfirm, Spake2.Mac(keys.KcA, keys.TT)))
            return null;
        return (Spake2.SessionCipherFor(keys.Ke, _sessionId, agent: true), Spake2.Mac(keys.KcB, keys.TT));
    }
}
