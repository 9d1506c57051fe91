/*
 * Holds one technician's name with ViewOnly and You flags, both false unless set.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record Participant(
    string TechName,
    bool ViewOnly = false,
    bool You = false
);
