namespace GrapeCity.ActiveReports.Core.Rendering.Internal{internal sealed class PercentAreaChart:AreaChart{public PercentAreaChart(){IsStacked100Pct=true;}}}
