namespace GrapeCity.ActiveReports.Configuration
{
    ///<summary>
    ///Provides access to custom ReportItem and CustomReportItem information configured through
    ///<see cref="AppSettings.ToolboxItems"/> property.
    ///</summary>
    public sealed class ToolboxItemConfig
    {
        readonly string _reportItemType;
        readonly string _bitmapResource;
        readonly bool _clearItems;

        ///<param name="reportItemDesignerType">The string that contains a case-sensitive type name of the
        /// designer for the ReportItem or a type name of the CustomReportItem instance of a ReportItem type.</param>
        ///<param name="bitmapResource">The string containing the resource name of the toolbox image for this item.</param>
        ///<param name="clearItems">Determines whether
        /// <see cref="ToolboxItemConfig"/> should clear a collection of toolbox items before adding new items.</param>
        public ToolboxItemConfig(string reportItemDesignerType, string bitmapResource, bool clearItems)
        {
            _reportItemType = reportItemDesignerType;
            _bitmapResource = bitmapResource;
            _clearItems = clearItems;
        }

        ///<summary>
        ///Determines whether text and report item configuration should be cleared before adding
        ///new toolbox items configured in the application configuration file.
        ///</summary>
        public bool ClearItems
        {
            get { return _clearItems; }
        }

        ///<summary>
        ///Gets a string that contains a case-sensitive type name of the
        ///designer for the ReportItem or a type name of the CustomReportItem instance of a ReportItem type.
        ///</summary>
        public string ReportItemDesignerType
        {
            get { return _reportItemType; }
        }

        ///<summary>
        ///Gets a string containing the resource name of the toolbox glyph image for this item.
        ///</summary>
        public string BitmapResource
        {
            get { return _bitmapResource; }
        }
    }
}
