/*
 * Holds assembly identity strings and a screen resolution value for designer code, as compile-time
 * constants that the compiler copies into every place that uses them.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Common;

/// <summary>
/// Constants used through out ActiveReports Designer
/// </summary>
namespace GrapeCity.ActiveReports.Internal
{
    // ReSharper disable once InconsistentNaming
    internal static class DesignAssemblyConstants
    {
        internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        /// <summary>
        /// This token also appears inside the DesignAssembly and ReportDefinitionDesigner names,
        /// which repeat it as literal text rather than referring to this constant.
        /// </summary>
        internal const string PublicKeyToken = "cc4967777c49a3ff";
        internal const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        internal const string ReportDefinitionDesigner = "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        /// <summary>
        /// At this resolution one inch is 96 pixels, so 2.5 inches gives 240 pixels.
        /// </summary>
        internal const int PixelsPerInchForDefaultResolution = 96;
    }
}
