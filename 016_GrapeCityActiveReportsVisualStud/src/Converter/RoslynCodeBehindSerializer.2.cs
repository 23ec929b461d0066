using GrapeCity.ActiveReports.RoslynSerializer;
using System;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public sealed class RoslynCodeBehindSerializer : ICodeBehindSerializer
    {
        public static readonly RoslynCodeBehindSerializer Instance = new RoslynCodeBehindSerializer();

        private RoslynCodeBehindSerializer()
        {
        }

        /// <summary>
        /// Loads the RPX layout and produces the InitializeComponent code for the code file's
        /// language. The class name is taken from the code file name.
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
            // memberVariables is never filled in here, whatever the value of getMemberVariables.
            memberVariables = string.Empty;

            try
            {
                var report = new SectionReport();
                using (var layoutStream = new FileStream(rpxFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (XmlReader reader = XmlReader.Create(layoutStream))
                {
                    report.LoadLayout(reader);
                }
                
                string className = Path.GetFileNameWithoutExtension(codeFileName);
                string? resources;
                // A .vb extension, in any case, selects Visual Basic; every other extension
                // produces C#.
                string code = Path.GetExtension(codeFileName).Equals(".vb", StringComparison.OrdinalIgnoreCase)
                    ? RoslynRpxConverter.SerializeToVB(report, className, out _, out resources, "ARTemp")
                    : RoslynRpxConverter.SerializeToCSharp(report, className, out _, out resources, "ARTemp");
                if (!string.IsNullOrEmpty(resources))
                {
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
