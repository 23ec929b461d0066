using System;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// Names a slicer; two keys are equal when their names are. Written from its callers.
    /// </summary>
    public struct SlicerKey : IEquatable<SlicerKey>
    {
        public SlicerKey(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static explicit operator SlicerKey(string name) => new SlicerKey(name);

        public bool Equals(SlicerKey other) => string.Equals(Name, other.Name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is SlicerKey other && Equals(other);

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public override string ToString() => Name;
    }
}
