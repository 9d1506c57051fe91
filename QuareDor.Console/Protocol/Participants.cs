/*
 * Session message carrying a list of Participant records for the technicians.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record Participants(
    List<Participant> Technicians
): SessionMsg();
