using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// The value chosen for one slicer. Written from its callers.
    /// </summary>
    public sealed class SlicerState
    {
        public SlicerState(SlicerKey key, Variant value)
        {
            Key = key;
            Value = value;
        }

        public SlicerKey Key { get; }

        public Variant Value { get; }
    }
}
