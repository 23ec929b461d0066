namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Some empty series that shortens the code
    /// </summary>
    internal class EmptyPointNameProvider : IPointNameProvider
    {
        /// <summary>
        /// Every point index, including negative or out-of-range ones, returns the same
        /// placeholder.
        /// </summary>
        public object GetPointName(int pointNo)
        {
            return "<empty>";
        }
    }
}
