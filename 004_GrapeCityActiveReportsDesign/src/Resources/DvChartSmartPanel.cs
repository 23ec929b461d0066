namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The DV chart smart panel's strings under the name its pages read them by: the members of
    /// <see cref="SmartPanels.DvChart"/> and the few more its pages read, from the same resources
    /// (written for the build: declared in no file of the tree; strings from their names).
    /// </summary>
    internal class DvChartSmartPanel : SmartPanels.DvChart
    {
        internal static string AggregateGroupLabel => ResourceManager.GetString("AggregateGroupLabel", Culture);
        internal static string AggregateLabel => ResourceManager.GetString("AggregateLabel", Culture);
        internal static string ColorTabLabel => ResourceManager.GetString("ColorTabLabel", Culture);
        internal static string ConditionLabel => ResourceManager.GetString("ConditionLabel", Culture);
        internal static string DataFieldValueKeyLabel => ResourceManager.GetString("DataFieldValueKeyLabel", Culture);
        internal static string DataFieldValueNameLabel => ResourceManager.GetString("DataFieldValueNameLabel", Culture);
        internal static string DetailTabLabel => ResourceManager.GetString("DetailTabLabel", Culture);
        internal static string ExcludeNullsCheckLabel => ResourceManager.GetString("ExcludeNullsCheckLabel", Culture);
        internal static string GroupLabel => ResourceManager.GetString("GroupLabel", Culture);
        internal static string LabelFieldLabel => ResourceManager.GetString("LabelFieldLabel", Culture);
        internal static string LabelTemplateLabel => ResourceManager.GetString("LabelTemplateLabel", Culture);
        internal static string OverlapLabel => ResourceManager.GetString("OverlapLabel", Culture);
        internal static string PlotDataFields_Panel => ResourceManager.GetString("PlotDataFields_Panel", Culture);
        internal static string PlotEncodingPanelTitleFormat => ResourceManager.GetString("PlotEncodingPanelTitleFormat", Culture);
        internal static string PlotEncodingsPageHeading => ResourceManager.GetString("PlotEncodingsPageHeading", Culture);
        internal static string PlotEncodings_Panel => ResourceManager.GetString("PlotEncodings_Panel", Culture);
        internal static string PlotRulesPageHeading => ResourceManager.GetString("PlotRulesPageHeading", Culture);
        internal static string RulePropertiesTabLabel => ResourceManager.GetString("RulePropertiesTabLabel", Culture);
        internal static string ShowValuesNameCheckLabel => ResourceManager.GetString("ShowValuesNameCheckLabel", Culture);
        internal static string SortingAggregateLabel => ResourceManager.GetString("SortingAggregateLabel", Culture);
        internal static string SortingFieldLabel => ResourceManager.GetString("SortingFieldLabel", Culture);
        internal static string TargetPropertyLabel => ResourceManager.GetString("TargetPropertyLabel", Culture);
        internal static string TargetPropertyValueLabel => ResourceManager.GetString("TargetPropertyValueLabel", Culture);
        internal static string TextTargetPropertyLabel => ResourceManager.GetString("TextTargetPropertyLabel", Culture);
        internal static string TextTemplateKeyPropertyLabel => ResourceManager.GetString("TextTemplateKeyPropertyLabel", Culture);
        internal static string TooltipTemplateLabel => ResourceManager.GetString("TooltipTemplateLabel", Culture);
    }
}
