namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// What a data set's records are asked for with: its name, the parameter values, and for a
    /// nested data set the parent's records and name. Written from its callers.
    /// </summary>
    public sealed class GetRecordSetArgs
    {
        public GetRecordSetArgs(string name, DataParameter[] parameters, RecordSet parentRecordSet, string parentDataSetName)
        {
            Name = name;
            Parameters = parameters;
            ParentRecordSet = parentRecordSet;
            ParentDataSetName = parentDataSetName;
        }

        public string Name { get; }

        public DataParameter[] Parameters { get; }

        public RecordSet ParentRecordSet { get; }

        public string ParentDataSetName { get; }
    }
}
