namespace GrapeCity.ActiveReports.QueryDesigner.Resources
{
    /// <summary>
    /// The visual query designer's strings (written for the build: the tree's only copy, 007's VQDResources.Designer.cs,
    /// reads its names through the hidden string resolver). VQDResources.resx holds the texts that copy gives in its
    /// comments, one a name; the web host hands the whole table to its page (QueryDesignerHost).
    /// </summary>
    internal class VQDResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.QueryDesigner.Resources.VQDResources", typeof(VQDResources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AliasIsBusy => ResourceManager.GetString("AliasIsBusy", Culture);
        internal static string AliasIsInvalid => ResourceManager.GetString("AliasIsInvalid", Culture);
        internal static string DataSchemaIsEmptyError => ResourceManager.GetString("DataSchemaIsEmptyError", Culture);
        internal static string ExpressionIsEmpty => ResourceManager.GetString("ExpressionIsEmpty", Culture);
        internal static string LabelOrFilter => ResourceManager.GetString("LabelOrFilter", Culture);
        internal static string LabelWhereFilter => ResourceManager.GetString("LabelWhereFilter", Culture);
        internal static string PreviewBinary => ResourceManager.GetString("PreviewBinary", Culture);
        internal static string PreviewEmpty => ResourceManager.GetString("PreviewEmpty", Culture);
        internal static string PreviewNull => ResourceManager.GetString("PreviewNull", Culture);
        internal static string QueryDublicateNames => ResourceManager.GetString("QueryDublicateNames", Culture);
        internal static string QueryField_SortAsc => ResourceManager.GetString("QueryField_SortAsc", Culture);
        internal static string QueryField_SortDesc => ResourceManager.GetString("QueryField_SortDesc", Culture);
        internal static string QueryField_SortUnsorted => ResourceManager.GetString("QueryField_SortUnsorted", Culture);
    }
}
