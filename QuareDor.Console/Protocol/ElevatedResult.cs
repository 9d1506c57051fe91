namespace QuareDor.Console.Protocol;

/// <summary>Outcome of an elevated command.</summary>
public sealed record ElevatedResult(Guid CommandId, bool Ok, string Message) : SessionMsg;
