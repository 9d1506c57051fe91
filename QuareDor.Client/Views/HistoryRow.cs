namespace QuareDor.Client.Views;

/// <summary>One entry in the history list: an icon glyph, a short label and a detail line.</summary>
public sealed record HistoryRow(string Glyph, string Title, string Detail);
