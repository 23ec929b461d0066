namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    /// <summary>
    /// Defines possible settings of AggregateFunc
    /// </summary>
    internal enum AggregateFunc
    {
        ///<summary>Represents Count AggregateFunc</summary>
        Count,
        ///<summary>Represents Sum AggregateFunc</summary>
        Sum,
        ///<summary>Represents PosSum AggregateFunc</summary>
        PosSum, // Summation of positive values only
        ///<summary>Represents Min AggregateFunc</summary>
        Min,
        ///<summary>Represents Max AggregateFunc</summary>
        Max
    };

}
