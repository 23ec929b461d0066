using System;

using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp;
using GrapeCity.ActiveReports.RoslynSerializer.Common.VB;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    /// <summary>
    /// Default implementation of SectionReport serialization functionality.
    /// </summary>
    public static class RoslynRpxConverter
    {
        /// <summary>
        /// These signatures are matched as literal text. C# is matched case-sensitively and VB
        /// ignoring case. If the generated code uses other spacing or modifiers, extraction returns
        /// null.
        /// </summary>
        private const string CSharpMethodSig = "private void InitializeComponent()";
        private const string VbMethodSig = "Private Sub InitializeComponent()";
        private const string VbEndSub = "End Sub";

        /// <summary>
        /// Convert SectionReport into several files: designer code in CSharp, and updated(or new) ResX resource string.
        /// </summary>
        /// <param name="report">Reference to SectionReport-inherited class.</param>
        /// <param name="className">Name of SectionReport-inherited class.</param>
        /// <param name="designerCode">Reference to string that contains Designer CSharp code for a report.</param>
        /// <param name="resx">Reference to string containing resources(ResX format).</param>
        /// <param name="namespaceName">Namespace name for written code.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException">Thrown when given className is find incorrect.</exception>
        public static string SerializeToCSharp(
            SectionReport report,
            string className,
            out string designerCode,
            out string resx,
            string namespaceName = "ARTemp")
        {
            // The return value is only the InitializeComponent body, from its opening brace
            // through its closing brace, or null if that body cannot be found. The full designer
            // file is still returned through designerCode.
            return SerializeReport(CSharpCodeSerializer.Instance, ExtractCSharpBody, report, className, out designerCode, out resx, namespaceName);
        }

        /// <summary>
        /// Convert SectionReport into several files: designer code in VB, and updated(or new) ResX resource string.
        /// </summary>
        /// <param name="report">Reference to SectionReport-inherited class.</param>
        /// <param name="className">Name of SectionReport-inherited class.</param>
        /// <param name="designerCode">Reference to string that contains Designer VB code for a report.</param>
        /// <param name="resx">Reference to string containing resources(ResX format).</param>
        /// <param name="namespaceName">Namespace name for written code.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException">Thrown when given className is find incorrect.</exception>
        public static string SerializeToVB(
            SectionReport report,
            string className,
            out string designerCode,
            out string resx,
            string namespaceName = "ARTemp")
        {
            // The return value runs from the VB method signature up to, but not including, the
            // last "End Sub" in the file. It is null if either of these is missing.
            return SerializeReport(VbCodeSerializer.Instance, ExtractVbBody, report, className, out designerCode, out resx, namespaceName);
        }

        /// <summary>
        /// Convert SectionReport's main code and resx values into several files: VB designer code, and updated(or new) ResX resource string.
        /// </summary>
        /// <param name="mainCode">Main report code content (in VB).</param>
        /// <param name="resXData">ResX data</param>
        /// <param name="className">Name of SectionReport-inherited class.</param>
        /// <param name="designerCode">Reference to string that contains Designer VB code for a report.</param>
        /// <param name="updatedResx">Updated resources(in ResX format).</param>
        /// <param name="namespaceName">Namespace name for written code.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException">Thrown when given className is find incorrect.</exception>
        public static string SerializeToVBFromMainCode(
            string mainCode,
            string resXData,
            string className,
            out string designerCode,
            out string updatedResx,
            string namespaceName = "ARTemp")
        {
            // Unlike the SectionReport overloads, this returns the main code produced by
            // Serialize, not an extracted method body.
            return MigrateMainAndSerializeReport(
                VbCodeSerializer.Instance, 
                mainCode, 
                resXData, 
                className, 
                out designerCode, 
                out updatedResx, 
                namespaceName);
        }

        /// <summary>
        /// Convert SectionReport's main code and resx values into several files: CSharp designer code, and updated(or new) ResX resource string.
        /// </summary>
        /// <param name="mainCode">Main report code content (in CSharp).</param>
        /// <param name="resXData">ResX data</param>
        /// <param name="className">Name of SectionReport-inherited class.</param>
        /// <param name="designerCode">Reference to string that contains Designer CSharp code for a report.</param>
        /// <param name="updatedResx">Updated resources(in ResX format).</param>
        /// <param name="namespaceName">Namespace name for written code.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException">Thrown when given className is find incorrect.</exception>
        public static string SerializeToCSharpFromMainCode(
            string mainCode,
            string resXData,
            string className,
            out string designerCode,
            out string updatedResx,
            string namespaceName = "ARTemp")
        {
            return MigrateMainAndSerializeReport(
                CSharpCodeSerializer.Instance, 
                mainCode, 
                resXData, 
                className, 
                out designerCode, 
                out updatedResx, 
                namespaceName);
        }

        /// <summary>
        /// This is a round trip: main code and resx are deserialized into descriptors, decoded into
        /// a live report, then serialized again. Class and namespace are set on the manager before
        /// any step, so all three steps use them.
        /// </summary>
        private static string MigrateMainAndSerializeReport(
            ICodeSerializer codeSerializer,
            string mainCode,
            string resXData,
            string className,
            out string designerCode,
            out string updatedResx,
            string namespaceName)
        {
            var mgr = new SectionReportSerializationManager();
            mgr.State.ClassName = className;
            mgr.State.Namespace = namespaceName;

            var res = ComponentSerializer
                .Deserialize(codeSerializer, mgr, mainCode, "", resXData, null);

            var root = ComponentSerializer.Decode(mgr, res);

            // The same manager instance is passed to the deserialize, decode and serialize steps.
            ComponentSerializer.Serialize(codeSerializer, mgr, root, mainCode, string.Empty, out var result, out designerCode, out updatedResx);
            return result;
        }

        private static string SerializeReport(
            ICodeSerializer codeSerializer,
            Func<string, string> extractBody, 
            SectionReport report, 
            string className,
            out string designerCode, 
            out string resx,
            string namespaceName)
        {
            var mgr = new SectionReportSerializationManager();
            mgr.State.ClassName = className;
            mgr.State.Namespace = namespaceName;

            // The first out value is discarded. designerCode and resx are assigned before
            // extractBody runs, so they are set even when the returned body is null.
            ComponentSerializer.Serialize(codeSerializer, mgr, report, string.Empty, string.Empty, out _, out designerCode, out resx);
            return extractBody(designerCode);
        }
        
        private static string ExtractCSharpBody(string text)
        {
            // Extract the body of the InitializeComponent method via string manipulation, to ignore the rest of the class.

            var i = text.IndexOf(CSharpMethodSig, StringComparison.Ordinal);
            // Failure is signalled by returning null, not by throwing.
            if (i < 0)
                return null; // Couldn't find it.

            // The first '{' after the signature is taken as the method's opening brace.
            i = text.IndexOf('{', i);
            if (i < 0)
                return null; // Couldn't find the start.

            // Braces inside string literals or comments in the method are counted as well.
            var j = FindMatchingBrace(text, i);
            if (j < 0)
                return null; // Couldn't find the end.

            // Both braces are included. For i = 10 and j = 50, the substring is 41 characters
            // long.
            return text.Substring(i, j - i + 1);
        }

        private static string ExtractVbBody(string text)
        {
            // Extract the body of the InitializeComponent method via string manipulation, to ignore the rest of the class.
            var i = text.IndexOf(VbMethodSig, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                return null; // Couldn't find it.

            // Returns -1 when not found, so just need to omit the + 1 vs the code above (the len '{').
            var j = text.LastIndexOf(VbEndSub, text.Length - 1, text.Length - 1 - i, StringComparison.OrdinalIgnoreCase);
            // The search covers indices i+1 to the end. For a text of length 100 and i = 20, that
            // is 79 characters, indices 21 to 99. The last "End Sub" in the whole text is taken,
            // so this assumes InitializeComponent is the last Sub.
            if (j < 0 || j <= i)
                return null; // Couldn't find the end.

            // "End Sub" itself is excluded, whereas the C# body keeps its closing brace.
            return text.Substring(i, j - i);
        }

        /// <summary>
        /// Returns the index of the brace that brings the depth back to zero. Counting starts at
        /// openBraceIndex itself, so that index must hold '{'. For "{a{b}c}" from 0 the result is
        /// 6.
        /// </summary>
        private static int FindMatchingBrace(string text, int openBraceIndex)
        {
            // Finds the closing brace for an opening brace given, by counting nested braces.

            var c = 0;
            for (var i = openBraceIndex; i < text.Length; i++)
            {
                if (text[i] == '{') c++;
                else if (text[i] == '}')
                {
                    c--;
                    if (c == 0)
                        return i;
                }
            }

            // The text ended with more opening braces than closing ones.
            return -1;
        }
    }
}
