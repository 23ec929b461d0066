/*
 * Declares three internal enumerations that name input, output and log formats. The RPX options
 * control below offers only Rdl, Page and BothRdlPage from OutputFormats, and it shows Select when
 * the reports' formats disagree.
 */
namespace GrapeCity.ActiveReports.Imports.Win
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    [System.Flags]
    internal enum OutputFormats
    {
        Select,
        Page,
        Section,
        Both,
        Rdl,
        BothRdlPage
    }

    internal enum LogFormats
    {
    	Rdl,
        RDLX,
        RPX,
        Page
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal enum InputFormats
    {
        Access,
        Crystal,
        Excel,
        Rpx,
        SSRS
    }
}
