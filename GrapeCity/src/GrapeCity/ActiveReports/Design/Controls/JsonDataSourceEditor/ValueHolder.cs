namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
    /// <summary>
    /// A list item that a combo box binds through ValueMember "Value" and shows by its value's text.
    /// Written from its callers (the JSON connection string editor's HTTP method list); declared in no file of the tree.
    /// </summary>
    internal sealed class ValueHolder<T>
    {
        public ValueHolder(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
