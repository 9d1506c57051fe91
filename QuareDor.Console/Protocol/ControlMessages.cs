/*
 * Declares the JSON messages exchanged with the relay as immutable records. Each record that
 * derives from ControlMsg is registered on the base with a "type" tag, so System.Text.Json writes
 * and reads that tag to pick the concrete record. Tags do not always match class names: AgentsMsg
 * uses "Agents" and ErrorMsg uses "Error". Payload values come from positional constructor
 * parameters, which the serializer matches to JSON properties by name.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

/// <summary>
/// Control-plane message schema. The JSON "type" property selects the concrete
/// message; unrecognized type tags are ignored.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "type", IgnoreUnrecognizedTypeDiscriminators = true)]
[JsonDerivedType(typeof(AuthTech), "AuthTech")]
[JsonDerivedType(typeof(ListAgents), "ListAgents")]
[JsonDerivedType(typeof(RequestSession), "RequestSession")]
[JsonDerivedType(typeof(SubmitCode), "SubmitCode")]
[JsonDerivedType(typeof(EndSession), "EndSession")]
[JsonDerivedType(typeof(AuthOk), "AuthOk")]
[JsonDerivedType(typeof(AgentsMsg), "Agents")]
[JsonDerivedType(typeof(SessionPending), "SessionPending")]
[JsonDerivedType(typeof(HelpRequested), "HelpRequested")]
[JsonDerivedType(typeof(AwaitingCode), "AwaitingCode")]
[JsonDerivedType(typeof(CodeRejected), "CodeRejected")]
[JsonDerivedType(typeof(SessionStarted), "SessionStarted")]
[JsonDerivedType(typeof(SessionEnded), "SessionEnded")]
[JsonDerivedType(typeof(WakeClient), "WakeClient")]
[JsonDerivedType(typeof(WakeResult), "WakeResult")]
[JsonDerivedType(typeof(ErrorMsg), "Error")]
[JsonDerivedType(typeof(TrustPinsMsg), "TrustPins")]
[JsonDerivedType(typeof(UpdateClientNow), "UpdateClientNow")]
[JsonDerivedType(typeof(UpdateStatusMsg), "UpdateStatus")]
[JsonDerivedType(typeof(TechBranding), "TechBranding")]
[JsonDerivedType(typeof(PasskeyBegin), "PasskeyBegin")]
[JsonDerivedType(typeof(AuthTechPasskey), "AuthTechPasskey")]
[JsonDerivedType(typeof(AuthTechCode), "AuthTechCode")]
[JsonDerivedType(typeof(PasskeyChallenge), "PasskeyChallenge")]
[JsonDerivedType(typeof(TechSession), "TechSession")]
[JsonDerivedType(typeof(ListTenants), "ListTenants")]
[JsonDerivedType(typeof(TenantsMsg), "Tenants")]
[JsonDerivedType(typeof(InviteEnroll), "InviteEnroll")]
[JsonDerivedType(typeof(EnrollResult), "EnrollResult")]
[JsonDerivedType(typeof(ListTechnicians), "ListTechnicians")]
[JsonDerivedType(typeof(TechniciansMsg), "Technicians")]
public abstract record ControlMsg;

/// <summary>Defender health reported by the target agent.</summary>
public sealed record DefenderStatus(
    bool Enabled = false,
    bool Realtime = false,
    uint? SignaturesAgeDays = null);

/// <summary>
/// Has no payload, so it serializes as just the "type" tag when written as a ControlMsg.
/// </summary>
public sealed record ListTechnicians() : ControlMsg;

/// <summary>
/// Uses the tag "Technicians", not its class name. If the JSON omits the list, it deserializes as
/// null rather than empty.
/// </summary>
public sealed record TechniciansMsg(List<TechPeer> Technicians) : ControlMsg;

/// <summary>
/// Not a ControlMsg, so it carries no "type" tag and appears only inside TechniciansMsg.
/// </summary>
public sealed record TechPeer(string Name, bool Online);

/// <summary>
/// Has no payload, so only the tag goes on the wire.
/// </summary>
public sealed record PasskeyBegin() : ControlMsg;

/// <summary>
/// Each flag that is missing from incoming JSON takes its default of true, not false.
/// </summary>
public sealed record AuthTechPasskey(
    PasskeyAssertion Credential,
    bool TrustPins = true,
    bool UpdateStatus = true,
    bool Branding = true) : ControlMsg;

/// <summary>
/// Carries the same three flags as AuthTechPasskey, with the same true defaults.
/// </summary>
public sealed record AuthTechCode(
    string Code,
    string Verifier,
    bool TrustPins = true,
    bool UpdateStatus = true,
    bool Branding = true) : ControlMsg;

public sealed record PasskeyChallenge(string Challenge, string RpId) : ControlMsg;
