namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// What the reader of a report has chosen: the interactive sorts and the slicer values.
    /// Written from its callers.
    /// </summary>
    public sealed class InteractiveState
    {
        public InteractiveSortState Sorting { get; set; }

        public SlicerState[] Slicers { get; set; }
    }
}
