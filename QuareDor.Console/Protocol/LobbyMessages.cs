/*
 * Immutable records for the console's control messages; most derive from ControlMsg, while
 * TenantInfo and PasskeyAssertion are plain data records, with TenantInfo carried inside
 * TenantsMsg.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol {
    public sealed record TechSession(string Token, DateTimeOffset ExpiresAt) : ControlMsg;
    public sealed record ListTenants() : ControlMsg;
    public sealed record TenantsMsg(List<TenantInfo> Tenants) : ControlMsg;
    public sealed record InviteEnroll(string MachineId, Guid TenantId) : ControlMsg;
    public sealed record EnrollResult(string MachineId, bool Accepted, string Message) : ControlMsg;

    public sealed record TenantInfo(Guid Id, string Name);
    /// <summary>
    /// UserHandle may be omitted and then defaults to null.
    /// </summary>
    public sealed record PasskeyAssertion(string Id, string ClientDataJson, string AuthenticatorData, string Signature, string? UserHandle = null);

    /// <summary>
    /// Each omitted flag defaults to true, so a sender must pass false to turn one off.
    /// </summary>
    public sealed record AuthTech(string Token, bool TrustPins = true, bool UpdateStatus = true, bool Branding = true) : ControlMsg;
    public sealed record ListAgents() : ControlMsg;
    /// <summary>
    /// Unless set, Unattended and Join stay false and Features stays null.
    /// </summary>
    public sealed record RequestSession(string MachineId, string Reason, bool Unattended = false, Features? Features = null, bool Join = false) : ControlMsg;
}
