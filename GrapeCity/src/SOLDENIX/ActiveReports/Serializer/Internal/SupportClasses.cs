/*
 * Provides fixed assembly names, namespace names and type names as strings, along with builders
 * for assembly display names. It also reads product details from the executing assembly, offers
 * two lookup helpers over CodeDOM trees, and defines a component serializer that rewrites
 * designer-generated code. During Serialize, the serializer registers a nested provider with the
 * serialization manager for the length of the base serializer call, so that byte-array properties
 * go to the invariant resource set and are read back through a variable named resources. After the
 * base component serializer returns, Serialize drops or rewrites particular property assignments
 * in the resulting statements. Deserialize runs the base serializer first and then restores
 * properties from resources.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;

namespace GrapeCity.ActiveReports.Serializer.Internal
{
	#region Version specific

    /// <summary>
    /// Concatenating constants gives a constant, so every full name below that appends
    /// PublicKeyToken is still a compile-time constant. Changing the token therefore updates all of
    /// them together.
    /// </summary>
    internal static class AssemblyNames2
    {
        /// <summary>
        /// This token is appended to every full name built in this class, both in the constants
        /// below and in both GetAssemblyFullName overloads.
        /// </summary>
        public const string PublicKeyToken = "cc4967777c49a3ff";

        public const string BlendAssemblyName = "Blend";
        public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

        /// <summary>
        /// This full display name carries its own version and token, so it is written out whole
        /// rather than built through GetAssemblyFullName.
        /// </summary>
        public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

        /// <summary>
        /// Each of these AssemblyInfo strings spells out its key inline instead of using PublicKey
        /// or GetAssemblyInfo, so a key change has to be made in every one of them separately.
        /// </summary>
        public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        // Version specific assembly info for reflection
        public const string CoreAssembly = "SOLDENIX.ActiveReports, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        /// <summary>
        /// Each full name joins the simple name, the fixed version, a neutral culture and the
        /// shared token in the standard display-name layout.
        /// </summary>
        public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;

        public const string prefix = "SOLDENIX";

        /// <summary>
        /// These are simple names with no version, culture or token, unlike the full names above.
        /// They fit comparisons against an assembly's simple name rather than its full display
        /// name.
        /// </summary>
        public const string WebViewerCommonAssemblyName = "SOLDENIX.ActiveReports.Web.Viewer";
        public const string WebFormsViewerAssemblyName = "SOLDENIX.ActiveReports.Web";
        public const string MVC5ViewerAssemblyName = "SOLDENIX.ActiveReports.Aspnet.Viewer";
        public const string CoreMVCViewerAssemblyName = "SOLDENIX.ActiveReports.Aspnetcore.Viewer";

        public const string MVC5DesignerAssemblyName = "SOLDENIX.ActiveReports.Aspnet.Designer";
        public const string CoreMVCDesignerAssemblyName = "SOLDENIX.ActiveReports.Aspnetcore.Designer";

        public const string BlazorViewerAssemblyName = "SOLDENIX.ActiveReports.Blazor.Viewer";
        public const string BlazorDesignerAssemblyName = "SOLDENIX.ActiveReports.Blazor.Designer";

        public const string VSPackageAssemblyName = "SOLDENIX.ActiveReports.VisualStudio";

        public const string WebFormsViewerDesignAssemblyName = "SOLDENIX.ActiveReports.Web.Design";

        public const string DesignAssemblyName = "SOLDENIX.ActiveReports.Design.Win";
        public const string WpfViewerAssemblyName = "SOLDENIX.ActiveReports.Viewer.Wpf";
        public const string ViewerAssemblyName = "SOLDENIX.ActiveReports.Viewer.Win";
        public const string ViewerCommonAssemblyName = "SOLDENIX.ActiveReports.Viewer.Common";
        public const string ChartAssemblyName = "SOLDENIX.ActiveReports.Chart";
        public const string ChartWinAssemblyName = "SOLDENIX.ActiveReports.Chart.Win";
        public const string InteropAssemblyName = "SOLDENIX.ActiveReports.Interop";
        public const string CoreAssemblyName = "SOLDENIX.ActiveReports";
        public const string WinCoreAssemblyName = "SOLDENIX.ActiveReports.Win";
        public const string WinPdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf.Win";
        public const string WinImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image.Win";
        public const string CodeDomAssemblyName = "SOLDENIX.ActiveReports.Serializer";

        // Export Assemblies
        public const string ExcelAssemblyName = "SOLDENIX.ActiveReports.Export.Excel";
        public const string SpreadBuilderAssemblyName = "SOLDENIX.ActiveReports.SpreadBuilder";
        public const string WordAssemblyName = "SOLDENIX.ActiveReports.Export.Word";
        public const string HtmlAssemblyName = "SOLDENIX.ActiveReports.Export.Html";
        public const string XmlAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string CsvAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string JsonAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string TxtAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string PdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf";
        public const string ImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image";
        public const string RdfAssemblyName = "SOLDENIX.ActiveReports.Export.Rdf";

        // QueryDesigner Assemblies
        public const string VQDAssemblyName = "SOLDENIX.ActiveReports.QueryDesigner";

        // Core Assemblies
        public const string DataProvidersCoreAssemblyName = "SOLDENIX.ActiveReports.Core.DataProviders";
        public const string DataProvidersExcelCoreAssemblyName = "SOLDENIX.ActiveReports.Core.DataProviders.Excel";
        public const string RdlCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Rdl";
        public const string RenderingCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Rendering";
        public const string DrawingGdiCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Drawing.Gdi";
        public const string DocumentDrawingGdiAssemblyName = "SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi";
        public const string DrawingGcCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Drawing.Gc";
        public const string ExcelCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Excel.Page";
        public const string WordCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Word.Page";
        public const string HtmlCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Html.Page";
        public const string TextCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Text.Page";
        public const string PdfCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Pdf.Page";
        public const string ImageCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Image.Page";
        public const string SvgCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Svg.Page";
        public const string ScriptingAssemblyName = "SOLDENIX.ActiveReports.Core.Scripting";
        public const string CoreDocumentAssemblyName = "SOLDENIX.ActiveReports.Core.Document";

        /// <summary>
        /// The executable names use the same version and token layout as the library full names,
        /// but they are written inline instead of through GetAssemblyFullName.
        /// </summary>
        public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string ViewerExeAssemblyName = "ActiveReports.Viewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;
        public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;

        /// <summary>
        /// Namespaces and full type names are stored as text. Renaming or moving any of those types
        /// leaves these strings stale, and nothing here checks them.
        /// </summary>
        public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";

        public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
        public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
        public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";
        public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";
        public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";
        public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";
        public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";
        public const string PageReportClass = "GrapeCity.ActiveReports.PageReport";
        public const string DesignSiteClass = "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
        public const string UOleObjectClass = "GrapeCity.ActiveReports.Interop.UOleObject";
        public const string ARControlClass = "GrapeCity.ActiveReports.SectionReportModel.ARControl";
        public const string DdrControlClass = "GrapeCity.ActiveReports.PageReportModel.ReportComponent";
        public const string WinViewerClass = "GrapeCity.ActiveReports.Viewer.Win.Viewer";
        public const string WinDesignerClass = "GrapeCity.ActiveReports.Design.Designer";
        public const string WebViewerControlClass = "GrapeCity.ActiveReports.Web.WebViewer";
        public const string WebViewerClass = "GrapeCity.ActiveReports.Aspnet.WebViewer";
        public const string WebDesignerClass = "GrapeCity.ActiveReports.Aspnet.WebDesigner";
        public const string WpfViewerClass = "GrapeCity.ActiveReports.Viewer.Wpf.Viewer";
        public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";

        //Output Devices:
        public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
        public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
        public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
        public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
        public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";

        public const string ExcelTDClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";

        //Rendering Extensions:
        public const string ExcelREClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
        public const string WordREClass = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
        public const string HtmlREClass = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
        public const string XmlREClass = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
        public const string CsvREClass = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
        public const string JsonREClass = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
        public const string TxtREClass = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";
        public const string PdfREClass = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
        public const string ImageREClass = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";
        public const string RdfREClass = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";

        /// <summary>
        /// This is the full key text. GetAssemblyInfo appends it, while the full-name builders use
        /// the short token instead.
        /// </summary>
        public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        /// <summary>
        /// Builds the public-key form. For "Foo" the result is "Foo, PublicKey=" followed by the
        /// key text, with no version or culture part.
        /// </summary>
        public static string GetAssemblyInfo(string name)
        {
            return name + ", PublicKey=" + PublicKey;
        }

        /// <summary>
        /// Builds a full display name at this class's fixed version. For "Foo" the result is "Foo,
        /// Version=", then that version, then ", Culture=neutral, PublicKeyToken=" and the token.
        /// </summary>
        public static string GetAssemblyFullName(string name)
        {
            return name + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + AssemblyNames2.PublicKeyToken;
        }

        /// <summary>
        /// Uses the same layout with a caller-chosen version inserted verbatim. Nothing validates
        /// it, so "Foo" with "2.0" yields "Foo, Version=2.0, Culture=neutral, PublicKeyToken=" plus
        /// the token, exactly as given.
        /// </summary>
        public static string GetAssemblyFullName(string name, string version)
        {
            return name + ", Version=" + version + ", Culture=neutral, PublicKeyToken=" + AssemblyNames2.PublicKeyToken;
        }
    }
	#endregion
	#region Version independent extra

	/// <summary>
	/// The non-constant fields here are computed once, when the type is first initialized. Static
	/// initializers run in declaration order, and the registry key at the end relies on that order.
	/// </summary>
	internal static class ProductInfo
	{
		// Description info
		public const string ProductName = "ActiveReports";

		// Version
		public static int MajorVersion =
			System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;

		// Version-agnostic sales/support emails
		public const string SalesEmail = "sales@vendor.example";
		public const string SupportEmail = "support@vendor.example";

		// Company Information (used for Registry hive)
		public static string CompanyName =
			System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];

		private static string GetCopyright()
		{
			var loc = System.Reflection.Assembly.GetExecutingAssembly().Location;
			if (string.IsNullOrEmpty(loc))
				return null;
			return System.Diagnostics.FileVersionInfo.GetVersionInfo(loc)?.LegalCopyright;
		}

		/// <summary>
		/// Evaluated once at type initialization, so a later change to the file on disk is not
		/// seen.
		/// </summary>
		public static string Copyright = GetCopyright();

		// Registry Hives
		public const string SoftwareKeyPrefix = "SOFTWARE\\";
		/// <summary>
		/// Prefix for the 32-bit view of the SOFTWARE registry key on 64-bit Windows.
		/// </summary>
		public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";
		/// <summary>
		/// Combines CompanyName, which is the text before the first dot of the executing assembly's
		/// full name, with the major version. For a full name starting "X.Y" at major version 7,
		/// the value is "X\", the fixed middle segment, then "\v7". This works only because
		/// CompanyName and MajorVersion are declared above it; moved higher, the initializer would
		/// read null and 0.
		/// </summary>
		public static string ActiveReportsKey = CompanyName + "\\ActiveReports\\v" + MajorVersion;
	}

	#endregion

    /// <summary>
    /// Both lookups return the first match by exact, case-sensitive name, and null when nothing
    /// matches.
    /// </summary>
    internal static class CodeDomExtensions
	{
		/// <summary>
		/// Returns null for a null declaration instead of throwing. Constructors and entry points
		/// derive from CodeMemberMethod, so they are candidates too. With overloads, the first one
		/// in member order wins.
		/// </summary>
		public static CodeMemberMethod FindMethod(this CodeTypeDeclaration codeTypeDeclaration, string methodName)
		{
			return(codeTypeDeclaration == null)
				? null
				: codeTypeDeclaration.Members.OfType<CodeMemberMethod>()
				.FirstOrDefault(x => x.Name == methodName);
		}

		/// <summary>
		/// Searches only the top level of the collection, not statements nested in conditions,
		/// loops or try blocks. There is no null guard here, and Enumerable.OfType throws
		/// ArgumentNullException for a null collection.
		/// </summary>
		public static CodeVariableDeclarationStatement FindVariableDeclaration(
			this CodeStatementCollection statementCollection, string varName)
		{
			return statementCollection.OfType<CodeVariableDeclarationStatement>()
				.FirstOrDefault(x => x.Name == varName);
		}
	}
}

namespace GrapeCity.ActiveReports.Serializer
{
		/// <summary>
		/// ControlCodeDomSerializer - Used to remove Control value properties
		/// that will interfere with the dynamic feature set - properties serialized
		/// to confile time only.
		/// </summary>
		public class ControlCodeDomSerializer : CodeDomSerializer
		{
			/// <summary>
			/// Returns the base component serializer's output, post-processed when it is a
			/// CodeStatementCollection. Any other result is passed back unchanged.
			/// </summary>
			public override object Serialize(IDesignerSerializationManager manager, object value)
			{
				// The provider stays registered only for the base call, so property serializers
				// requested during that call are wrapped by ByteArrayMemberSerializer. The same
				// singleton is passed to Remove so the manager can match the instance it was
				// given.
				manager.AddSerializationProvider(DesignerSerializationProvider2.Instance);
				object codeObject;
				try {
					codeObject = GetBaseSerializer(manager).Serialize(manager, value);
				}
				finally {
					// This runs even when the base serializer throws, so a failed serialization
					// does not leave the provider registered on the manager.
					manager.RemoveSerializationProvider(DesignerSerializationProvider2.Instance);
				}
				var c = (codeObject as CodeStatementCollection);
				if (c != null) {
					// Assignments are indexed by property name alone, whatever object the property
					// belongs to. If one name is assigned twice, only the last assignment is
					// stored here, and the earlier one is never examined or removed.
					Dictionary<string, CodeAssignStatement> assigns = new Dictionary<string, CodeAssignStatement>(c.Count);
					List<CodeAssignStatement> toRemove = new List<CodeAssignStatement>();
					foreach (CodeStatement s in c) {
						CodeAssignStatement a = s as CodeAssignStatement;
						if (a != null) {
							CodePropertyReferenceExpression pRef = a.Left as CodePropertyReferenceExpression;
							if (pRef != null) {
								assigns[pRef.PropertyName] = a;
							}
						}
					}
					// htmlSet decides between Html and RTF below. A literal right side is read
					// directly; for a method-call right side, the component's live Html value is
					// read instead. Whitespace counts as unset, so Html = "  " leaves htmlSet
					// false.
					bool htmlSet = false;
					CodeAssignStatement s2;
					if (assigns.TryGetValue("Html", out s2)) {
						object v = null;
						if (s2.Right is CodePrimitiveExpression) {
							v = ((CodePrimitiveExpression)s2.Right).Value;
						}
						else if (s2.Right is CodeMethodInvokeExpression) {
							v = TypeDescriptor.GetProperties(value)["Html"]?.GetValue(value);
						}
						htmlSet = v != null && !string.IsNullOrWhiteSpace(v.ToString());
					}
					foreach (KeyValuePair<string, CodeAssignStatement> kvp in assigns) {
						CodeAssignStatement a = kvp.Value;
						CodePropertyReferenceExpression pRef = (CodePropertyReferenceExpression)a.Left;
						switch (pRef.PropertyName) {
							// These five assignments are always dropped, whatever their values.
							case "ShrinkToFit":
							case "TextJustify":
							case "VerticalText":
							case "VerticalAlignment":
							case "Kinsoku":
								toRemove.Add(a);
								continue;
							// ImageData and ImageBytes, and Encoding further down, are also
							// dropped unconditionally.
							case "ImageData":
								toRemove.Add(a);
								continue;
							case "ImageBytes":
								toRemove.Add(a);
								continue;
							// Html is dropped when htmlSet is false and RTF when it is true, so if
							// both are assigned exactly one of them survives. ImageBase64String
							// and the surviving one then go through resources.
							case "ImageBase64String":
							case "RTF":
							case "Html":
								if (pRef.PropertyName == "Html" && !htmlSet) {
									toRemove.Add(a);
									continue;
								}
								if (pRef.PropertyName == "RTF" & htmlSet) {
									toRemove.Add(a);
									continue;
								}
								// The resource key joins the component's name and the property
								// name with a dot, for example "label1.RTF".
								string thisName = manager.GetName(value) + "." + pRef.PropertyName;
								// A literal value is written to the invariant resources, and the
								// assignment is rewritten in place to read it back through
								// resources.GetString with the same key. The statement itself
								// stays in the collection.
								if (a.Right is CodePrimitiveExpression) {
									object v = (a.Right as CodePrimitiveExpression).Value;
									this.SerializeResourceInvariant(manager, thisName, v);
									CodeMethodInvokeExpression mInvoke = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("resources"), "GetString");
									mInvoke.Parameters.Add(new CodePrimitiveExpression(thisName));
									a.Right = mInvoke;
								}
								else if (a.Right is CodeMethodInvokeExpression) {
									var prop = TypeDescriptor.GetProperties(value)[pRef.PropertyName];
									object v = null;
									if (prop != null) {
										v = prop.GetValue(value);
									}
									if (v == null) {
										continue;
									}
									this.SerializeResourceInvariant(manager, thisName, v);
								}
								continue;
							case "Encoding":
								toRemove.Add(a);
								continue;
							// These assignments are dropped only when the right side is a literal
							// whose value is null or renders as an empty string; any other
							// expression is kept.
							case "OutputFormat":
							case "AztecOptions":
							case "DataMatrixOptions":
							case "MicroQRCodeOptions":
							case "MicroPDF417Options":
							case "QRCodeOptions":
							case "Code49Options":
							case "PDF417Options":
							case "GS1CompositeOptions":
							case "Code128Options":
							case "MaxiCodeOptions":
							case "RssExpandedStackedOptions":
								if (a.Right is CodePrimitiveExpression) {
									if (string.IsNullOrEmpty((a.Right as CodePrimitiveExpression).Value?.ToString()))
										toRemove.Add(a);
								}

								continue;
						}
					}

					// Removal happens after the whole scan over assigns. Remove finds each
					// statement in c by reference.
					foreach (CodeAssignStatement assignToRemove in toRemove) {
						c.Remove(assignToRemove);
					}
				}
				return codeObject;
			}

			/// <summary>
			/// A null result from the base serializer is returned as is, without touching
			/// resources. Otherwise, properties stored in the invariant resources for this
			/// component are applied to it, and the null filter means no attribute filtering.
			/// </summary>
			public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
			{
				var value = GetBaseSerializer(manager).Deserialize(manager, codeObject);
				if (value == null)
					return null;
				DeserializePropertiesFromResources(manager, value, null);
				return value;
			}

			/// <summary>
			/// Gets the base serializer for components
			/// </summary>
			/// <param name="manager"></param>
			/// <returns></returns>
			private static CodeDomSerializer GetBaseSerializer(
				IDesignerSerializationManager manager)
			{
				// Requests the serializer registered for Component rather than for the value's own
				// type. The cast is a direct one, so a serializer of another type raises
				// InvalidCastException.
				return (CodeDomSerializer)manager.GetSerializer(typeof(Component),
					typeof(CodeDomSerializer));
			}

			// Define a custom serialization factory that supports resource serialization
			private class DesignerSerializationProvider2 : IDesignerSerializationProvider
			{
				/// <summary>
				/// There is one shared instance, so the Add and Remove calls in Serialize refer to
				/// the same object. The private constructor keeps it the only instance.
				/// </summary>
				public static readonly IDesignerSerializationProvider Instance = new DesignerSerializationProvider2();

				private DesignerSerializationProvider2()
				{
				}

				/// <summary>
				/// Returning null leaves the manager's current choice in place. With no current
				/// serializer there is nothing to wrap. Only member serializers requested for
				/// property descriptors are wrapped, and an existing wrapper is never wrapped a
				/// second time.
				/// </summary>
				public object GetSerializer(IDesignerSerializationManager manager,
					object currentSerializer, Type objectType, Type serializerType)
				{
					if (currentSerializer == null) {
						return null;
					}
					if (serializerType == typeof(MemberCodeDomSerializer)) {
						if (typeof(PropertyDescriptor).IsAssignableFrom(objectType)) {
							if (!(currentSerializer is ByteArrayMemberSerializer)) {
								return new ByteArrayMemberSerializer((MemberCodeDomSerializer)currentSerializer);
							}
						}
					}
					return null;
				}

				/// <summary>
				/// Wraps another member serializer. Byte-array properties are handled here, while
				/// every other property and every ShouldSerialize query go to the wrapped
				/// serializer.
				/// </summary>
				internal sealed class ByteArrayMemberSerializer : MemberCodeDomSerializer
				{
					private readonly MemberCodeDomSerializer _memberCodeDomSerializer;

					public ByteArrayMemberSerializer(MemberCodeDomSerializer memberCodeDomSerializer)
					{
						this._memberCodeDomSerializer = memberCodeDomSerializer;
					}

					/// <summary>
					/// For a byte-array property, stores the bytes in the invariant resources under
					/// a key such as "picture1.Data" and emits owner.Property =
					/// (byte[])resources.GetObject(key). A null value, or an owner that cannot be
					/// turned into an expression, emits nothing and stores nothing, because both
					/// checks come before the resource write.
					/// </summary>
					public override void Serialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor, CodeStatementCollection statements)
					{
						PropertyDescriptor prop = (PropertyDescriptor)descriptor;
						if (prop.PropertyType == typeof(byte[])) {
							object val = prop.GetValue(value);
							if (val == null) {
								return;
							}
							CodeExpression left = this.SerializeToExpression(manager, value);
							if (left == null) {
								return;
							}
							string simpleName = manager.GetName(value) + "." + prop.Name;
							this.SerializeResourceInvariant(manager, simpleName, val);
							CodePropertyReferenceExpression r = new CodePropertyReferenceExpression(left, prop.Name);
							CodeMethodInvokeExpression mInvoke = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("resources"), "GetObject");
							mInvoke.Parameters.Add(new CodePrimitiveExpression(simpleName));
							CodeExpression right = new CodeCastExpression(typeof(byte[]), mInvoke);
							statements.Add(new CodeAssignStatement(r, right));
						}
						else {
							_memberCodeDomSerializer.Serialize(manager, value, descriptor, statements);
						}
					}

					public override bool ShouldSerialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor)
					{
						// Delegates entirely, so the wrapper never changes whether a property is
						// written, only how it is written.
						return _memberCodeDomSerializer.ShouldSerialize(manager, value, descriptor);
					}
				}
			}
		}
}
