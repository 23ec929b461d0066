/*
 * Turns an RPX section-report layout into generated C# or Visual Basic code-behind. It returns the
 * code and, optionally, the designer's field declarations, plus any resources as bytes. One shared
 * instance is exposed, and it holds no state.
 */
using GrapeCity.ActiveReports.RoslynSerializer;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public sealed class RoslynCodeBehindSerializer : ICodeBehindSerializer
    {
        /// <summary>
        /// The private constructor leaves this as the only instance.
        /// </summary>
        public static readonly RoslynCodeBehindSerializer Instance = new RoslynCodeBehindSerializer();

        private RoslynCodeBehindSerializer()
        {
        }

        /// <summary>
        /// A blank or whitespace path throws before any work. Any later failure in loading,
        /// generating or parsing returns null, with resxData null and memberVariables empty.
        /// </summary>
        public string? GetInitializeComponentText(System.Text.Encoding encodingToWrite,
            string rpxFileName,
            string codeFileName,
            bool hasDataSource,
            string dsTypeName,
            bool getMemberVariables,
            out byte[]? resxData,
            out string memberVariables)
        {
            if (string.IsNullOrWhiteSpace(rpxFileName))
            {
                throw new ArgumentException("RPX file path cannot be null or empty.", nameof(rpxFileName));
            }
            if (string.IsNullOrWhiteSpace(codeFileName))
            {
                throw new ArgumentException("Code file path cannot be null or empty.", nameof(codeFileName));
            }

            resxData = null;
            memberVariables = string.Empty;

            try
            {
                var report = new SectionReport();
                using (var layoutStream = new FileStream(rpxFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (XmlReader reader = XmlReader.Create(layoutStream))
                {
                    report.LoadLayout(reader);
                }
                
                // The class name is the code file name without its extension, e.g. "Invoice" for
                // "Invoice.cs". A ".vb" extension in any letter case selects Visual Basic;
                // anything else selects C#.
                string className = Path.GetFileNameWithoutExtension(codeFileName);
                string? resources;
                string designerCode;
                bool isVB = Path.GetExtension(codeFileName).Equals(".vb", StringComparison.OrdinalIgnoreCase);
                string code = isVB
                    ? RoslynRpxConverter.SerializeToVB(report, className, out designerCode, out resources, "ARTemp")
                    : RoslynRpxConverter.SerializeToCSharp(report, className, out designerCode, out resources, "ARTemp");
                // Where the old code declares none of the layout's controls, the converter writes the
                // designer class's field declarations into it.
                if (getMemberVariables)
                {
                    var fields = isVB
                        ? Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(designerCode).GetRoot().DescendantNodes().OfType<Microsoft.CodeAnalysis.VisualBasic.Syntax.FieldDeclarationSyntax>().Select(f => f.ToString())
                        : Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(designerCode).GetRoot().DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.FieldDeclarationSyntax>().Select(f => f.ToString());
                    // Field declarations are joined with CRLF plus two tabs, so each one after the
                    // first starts on its own line two tabs in.
                    memberVariables = string.Join("\r\n\t\t", fields);
                }
                if (!string.IsNullOrEmpty(resources))
                {
                    // Set only for non-empty resources, encoded with the caller's encoding.
                    resxData = encodingToWrite.GetBytes(resources);
                }
                return code;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
