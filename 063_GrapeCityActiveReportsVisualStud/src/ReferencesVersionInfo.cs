/// <summary>
/// Package version strings kept as compile-time constants, one per referenced component. Because
/// they are const, their values are built into the code that uses them when it compiles, so
/// changing one takes effect only after that code is rebuilt.
/// </summary>
internal static class ReferencesVersionInfo
{
    public const string ArVersion = "20.2.1";
    public const string ArCoreVersion = "4.5.1";
    public const string DocCoreVersion = "6.1.2";
    public const string DataEngineVersion = "5.5.0";
    public const string GcDocVersion = "9.1.4";
    public const string GcExcelVersion = "9.1.4";
    public const string DataProvidersVersion = "4.1.2";
    public const string DataProvidersExcelVersion = "2.2.1";
    public const string ArChartVersion = "20.0.3";
    public const string ArDvChartVersion = "1.2.4";
    public const string SpreadBuilderVersion = "3.0.3";
    public const string QueryDesignerVersion = "2.0.2";
    public const string JsViewerVersion = "20.2.1";
    public const string WebDesignerVersion = "20.2.1";
    public const string AiAssistanceVersion = "20.2.0";
    public const string ArVsVersion = "20.2.1";
}
