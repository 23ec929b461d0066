namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
    /// <summary>
    /// Represents a set of string constants, each of which represents FieldInfo type.
    /// </summary>
    /// <remarks>
    /// <para>There are the following field types: 
    ///   <list type="Bullet">
    ///     <item>bound - which is attached to datasource and could contains list of values;</item>
    ///     <item>attribute - also is bound, but represented in xml data only;</item>
    ///     <item>node - also is bound, but represented in xml data only;</item>
    ///     <item>iterator - also is bound, but represented in xml data only;</item>
    ///     <item>calculated - might contain an expression or contain code-behind expression of some sort.</item>
    ///   </list>
    /// </para>
    /// </remarks>
    internal enum FieldInfoType
    {
        /// <summary>
        /// Indicates that the object is a field bound to the data source.
        /// </summary>
        Bound,

        /// <summary>
        /// Indicates that the object is an attribute node in the dataset XML tree.
        /// </summary>
        Attribute,

        /// <summary>
        /// Indicates that the object is a regular node in the dataset XML tree.
        /// </summary>
        Node,

        /// <summary>
        /// Indicates that the object is an iterator node in the dataset XML tree.
        /// </summary>
        Iterator,

        /// <summary>
        /// Indicates that the object is a calculated field node in the dataset XML tree.
        /// </summary>
        Calculated,

        /// <summary>
        /// Indicates that the object is a node that contains custom user data.
        /// </summary>
        Document
    }
}
