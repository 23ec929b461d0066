namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Interface to be used for all queries. This will be used to get query from 
    /// a query object.
    /// </summary>
    internal interface IQueryParameterSource
    {
        /// <summary>
        /// Query String 
        /// </summary>
        string ParamQuery { get; }

    }
}
