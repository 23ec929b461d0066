namespace GrapeCity.Data.DataEngine.Functions2
{
    /// <summary>
    /// One field of the current record as an expression sees it through Fields!Name: its name and
    /// value. Written from its callers.
    /// </summary>
    internal sealed class Field
    {
        public Field(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
