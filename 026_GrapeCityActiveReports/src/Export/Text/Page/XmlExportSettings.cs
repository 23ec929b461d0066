using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Xml.Xsl;
using GrapeCity.ActiveReports.Export.Xml.Page;
using System.Linq;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Options for XmlExport; a null settings argument is replaced by an instance with these
	/// defaults.
	/// </summary>
	public sealed class XmlExportSettings
	{
		/// <summary>
		/// Gets or sets if the output should be formatted. Formatted output is much longer with whitespace and linebreaks added to the output. Unformatted output might be easier in further processing.
		/// </summary>
		public bool Formatted { get; set; }

		/// <summary>
		/// When false (default) empty attributes are not outputted to xml.
		/// </summary>
		public bool WriteEmptyAttributes { get; set; }

	/// <summary>
	/// Specifies whether to output values for textboxes that contain constant-only values (that do not contain field or parameter or data set field references. In order to have all values output, textbox values are marked as <see cref="DataElementOutput.Output"/> for a whole report. If this option is set to <see langword="false"/>, those textboxes that do not contain dynamic values are marked as <see cref="DataElementOutput.Auto"/>, which will prevent their output. Default value is <see langword="false"/>.
	/// </summary>
    public bool OutputTextboxConstantValues { get; set; }

		/// <summary>
		/// If specified will be used as the default output format as well as override default Language settings
		/// </summary>
		public string DefaultDateFormat { get; set; }

		/// <summary>
		/// Passing an xslt stylesheet can help reformat the output from the XML to another format. You can reformat the XML to HTML or save it to some other text format like CSV or JSON. Put the stylesheet contents into this property.
		/// </summary>
		/// <seealso href="http://www.w3.org/Style/XSL/">Read more about XML stylesheets (xsl)</seealso>
		public string XslStylesheet { get; set; } = string.Empty;

		/// <summary>
		/// Defaults to true, unlike the other boolean options, which default to false.
		/// </summary>
		public bool OutputHiddenMatrixMembers { get; set; } = true;
	}
}
