/*
 * Converts between a Report object and its Report element in report-definition XML. ReadCore walks
 * the children of the Report element and sends each child name to one of three places: a direct
 * text parse, a private reader in this class, or a surrogate serializer taken from the
 * serialization context. After the walk it copies report page settings into a leading fixed page
 * and moves a "Theme" custom property into the theme list. WriteCore goes the other way and writes
 * mostly only values that differ from their defaults, choosing between a section-based layout and
 * a single-body layout. The document-map schema built in the constructor is used in both
 * directions, and the line and column fields hold the position of the child element currently
 * being read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{

    /// <exclude/>
    internal sealed class ReportSerializer : ObjectSerializer
    {
        /// <summary>
        /// Overwritten at the start of every child element in ReadCore. Passed to ValueValidator so
        /// that a bad StartPageNumber or AutoRefresh value is reported at the position of its
        /// element.
        /// </summary>
        private int m_currentLine;
        private int m_currentColumn;
        /// <summary>
        /// Schema-driven serializer for the report's DocumentMap. It is built once per serializer
        /// instance. ReadCore uses it for the DocumentMap child, and WriteCore uses it as its last
        /// step.
        /// </summary>
        private readonly SerializerSchema m_documentMapSerializer;
        public ReportSerializer(RdlSerializationContext manager)
            : base(manager)
        {
            m_documentMapSerializer = new SerializerSchema();
            // This namespace is used only by the document-map schema. Level elements are named
            // inside it as well.
            XNamespace xn = XNamespace.Get("http://schemas.calrorenamics.com/reporting/2005/02/reportdefinition");
            // Maps the DocumentMap element to three child elements bound to Source, NumberingStyle
            // and the Levels list. Each list entry is described by the Level registration below.
            m_documentMapSerializer.Element<DocumentMap>(xn)
            .Elements()
                .Add<DocumentMapSource>(x => x.Source)
                .Add<NumberingStyle>(x => x.NumberingStyle)
                .Add<List<DocumentMapLevel>>(x => x.Levels)
            .End();

            // A Level entry carries only its NumberingStyle child. Any other data on
            // DocumentMapLevel takes no part in this schema.
            m_documentMapSerializer.Element<DocumentMapLevel>(xn + "Level")
               .Elements()
                .Add<NumberingStyle>(x => x.NumberingStyle)
            .End();
        }

        /// <summary>
        ///     Gets the name of the Report element.
        /// </summary>
        public override string ElementName => "Report";

        public override Type ObjectType => typeof(Report);

        /// <summary>
        ///     Reads an element representing a Report from an XmlReader.
        /// </summary>
        protected override object ReadCore(RdlXmlReader reader)
		{
            // Returns null without moving the reader when the current node is not a Report start
            // element in the context's namespace.
            if (!reader.IsStartElement("Report", Manager2.NamespaceUri))
                return null; // only interested in "Report"

            // The report exists before any child is read, so each case below fills this object.
            // Collection properties are appended to with AddRange rather than replaced.
            var report = (Report)Manager2.CreateComponent(typeof(Report));

            // Non-element nodes are skipped, which includes the end tags left behind by the cases
            // below. The walk stops only at an end tag whose local name is Report.
            while (reader.Read())
            {
                XmlNodeType nt = reader.NodeType;
                if (nt != XmlNodeType.Element)
                {
                    if (nt == XmlNodeType.EndElement && ElementName == reader.LocalName)
                        break;

                    continue;
                }

                // Taken before a case reads the element's content, so any validation error points
                // at the start of the child element rather than at its end.
                m_currentLine = reader.LineNumber;
                m_currentColumn = reader.LinePosition;

                // There is no default case. An unrecognized child is not skipped: the loop steps
                // into its content and treats its descendants the way it treats direct children.
                switch (reader.LocalName)
                {
					case "LocalizationResources":
						// Fills the report's existing localization collection one language at a
						// time.
						ReadLocalizationResources(reader, report.LocalizationResources);
						break;
                    case "ReportThemes":
						{
							report.Themes.AddRange(ReadThemes(reader));
                        }
                        break;
                    case "CollateBy":
                        try
                        {
                            // Enum.Parse is case-sensitive and also accepts numeric text, so "2"
                            // gives (CollateBy)2. An unknown name throws ArgumentException, which
                            // is caught here, and CollateBy keeps its previous value.
                            report.CollateBy = (CollateBy)Enum.Parse(typeof(CollateBy), reader.ReadString());
                        }
                        catch (ArgumentException) { }
                        break;
                    case "DocumentMap":
                        // Delegates the whole DocumentMap subtree to the schema serializer, which
                        // fills the report's existing DocumentMap in place.
                        m_documentMapSerializer.Read(reader, report.DocumentMap);
                        break;
                    case "StartPageNumber":
                        // Any int is accepted. Non-numeric text goes to the validator together
                        // with the recorded position.
                        report.StartPageNumber = ValueValidator.ValidateInteger(reader.ReadString(), "StartPageNumber",
                            int.MinValue, int.MaxValue, m_currentLine, m_currentColumn);
                        break;
                    case "Layers":
						// Each Layer child becomes a new Layer added to the report. See
						// ProcessLayers.
						ProcessLayers(report, reader);
                        break;
                    case "DefaultLayer":
						// Passing true means the existing default layer is changed in place, and
						// any Name child inside it is ignored.
						ProcessRdlLayer(reader, report.Layers.DefaultLayer, true);
                        break;
					case "ReportStyleSheet":
						// Reads the StyleSheetSource and StyleSheetValue children directly onto
						// the report.
						ProcessReportStyleSheet(reader, report);
						break;
					case "EmbeddedStyleSheets":
						report.EmbeddedStyleSheets.AddRange(ReadEmbeddedStyleSheets(reader));
						break;
					case "Name":
                        report.Name = reader.ReadString();
                        break;
                    case "LayoutOrder":
                        // When the text cannot be read as a PagesLayoutOrder, ZOrder is passed as
                        // the fallback value.
                        report.LayoutOrder = ReaderExtensions.ReadEnum<PagesLayoutOrder>(reader, PagesLayoutOrder.ZOrder, false);
                        break;
                    case "Description":
                        report.Description = reader.ReadString();
                        break;
                    case "Author":
						report.Author = reader.ReadString();
						break;
					case "AutoRefresh":
                        // The lower bound of 0 rejects negative refresh values. The upper bound is
                        // int.MaxValue.
                        report.AutoRefresh = ValueValidator.ValidateInteger(reader.ReadString(), "AutoRefresh",
                            0, int.MaxValue, m_currentLine, m_currentColumn);
                        break;
                    case "DataSources":
                        // The surrogate read can return null, so an empty sequence is substituted
                        // before AddRange.
                        report.DataSources.AddRange(ReadSurrogateNamed<DataSourceCollection>("DataSources", reader) ?? Enumerable.Empty<DataSource>());
                        break;
                    case "DataSets":
                        report.DataSets.AddRange(ReadSurrogateNamed<List<DataSet>>("DataSets", reader) ?? Enumerable.Empty<IDataSet>());
                        break;
                    case "Body":
                        report.Body = ReadSurrogate<Body>(reader);
                        break;
                    case "ReportParameters":
                        report.ReportParameters.AddRange(ReadSurrogateNamed<ReportParameterCollection>("ReportParameters", reader) ?? Enumerable.Empty<ReportParameter>());
                        break;

                    case "Custom":
                        report.Custom = ReadSurrogate<Custom>(reader);
                        break;
                    case "Code":
                        // Line endings in the embedded code are normalized as it is loaded.
                        report.Code = LineEndings.NormalizeLineEndings(reader.ReadString());
                        break;
                    case "Width":
                        // Width, PageWidth and every margin are limited to 0 through 160.
                        // PageHeight is the exception, with an upper bound of 1000.
                        report.Width = ValueValidator.ValidateLength(reader.ReadString(), "Width", 0f, 160f);
                        break;
                    case "PageHeader":
                        report.PageHeader = ReadSurrogate<PageHeaderFooter>(reader);
                        break;
                    case "PageFooter":
                        report.PageFooter = ReadSurrogate<PageHeaderFooter>(reader);
                        break;
                    case "PageHeight":
                        report.PageHeight = ValueValidator.ValidateLength(reader.ReadString(), "PageHeight", 0f, 1000f);
                        break;
                    case "PageWidth":
                        report.PageWidth = ValueValidator.ValidateLength(reader.ReadString(), "PageWidth", 0f, 160f);
                        break;
                    case "Libraries":
                        report.Libraries = ReadSurrogateNamed<LibrariesCollection>("Libraries", reader);
                        break;
                    case "ReportParts":
                        report.ReportParts = ReadSurrogateNamed<ReportPartsCollection>("ReportParts", reader);
                        break;
                    case "ReportSlicers":
                        report.ReportSlicers = ReadSurrogateNamed<ReportSlicersCollection>("ReportSlicers", reader);
                        break;
                    case "LeftMargin":
                        report.LeftMargin = ValueValidator.ValidateLength(reader.ReadString(), "LeftMargin", 0f, 160f);
                        break;
                    case "RightMargin":
                        report.RightMargin = ValueValidator.ValidateLength(reader.ReadString(), "RightMargin", 0f, 160f);
                        break;
                    case "TopMargin":
                        report.TopMargin = ValueValidator.ValidateLength(reader.ReadString(), "TopMargin", 0f, 160f);
                        break;
                    case "BottomMargin":
                        report.BottomMargin = ValueValidator.ValidateLength(reader.ReadString(), "BottomMargin", 0f, 160f);
                        break;
                    case "InteractiveHeight":
                        // The interactive sizes have only a lower bound of 0.
                        report.InteractiveHeight = ValueValidator.ValidateLength(reader.ReadString(), "InteractiveHeight", 0f);
                        break;
                    case "InteractiveWidth":
                        report.InteractiveWidth = ValueValidator.ValidateLength(reader.ReadString(), "InteractiveWidth", 0f);
                        break;
                    case "EmbeddedImages":
                        report.EmbeddedImages.AddRange(ReadEmbeddedImages(reader));
                        break;
                    case "Language":
                        // Language is held as a parsed expression, not as plain text.
                        report.Language = ExpressionInfo.Parse(reader.ReadString());
                        break;
                    case "CodeModules":
                        report.CodeModules.AddRange(ReadCodeModules(reader));
                        break;
                    case "Classes":
                        report.Classes.AddRange(ReadClasses(reader));
                        break;
                    case "DataTransform":
                        report.DataTransform = reader.ReadString();
                        break;
                    case "DataSchema":
                        report.DataSchema = reader.ReadString();
                        break;
                    case "DataElementName":
                        report.DataElementName = reader.ReadString();
                        break;
                    case "DataElementStyle":
                        {
                            // The position is captured before ReadString moves the reader, so the
                            // error below reports where the element starts.
                            int line = reader.LineNumber, col = reader.LinePosition;
                            try
                            {
                                string sr = reader.ReadString();
                                DataElementStyle des;
                                // The short forms "Element" and "Attribute" map to the Normal
                                // variants. Any other text must be an exact member name or a
                                // number. Unlike CollateBy, bad text here is reported as an
                                // invalid data type instead of being ignored.
                                switch (sr)
                                {
                                    case "Element":
                                        des = DataElementStyle.ElementNormal;
                                        break;
                                    case "Attribute":
                                        des = DataElementStyle.AttributeNormal;
                                        break;
                                    default:
                                        des = (DataElementStyle)Enum.Parse(typeof(DataElementStyle), sr);
                                        break;
                                }
                                report.DataElementStyle = des;
                            }
                            catch (ArgumentException)
                            {
                                ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, line, col);
                            }
                        }
                        break;
                    case "CustomProperties":
                        // The report's own collection is pushed onto the context stack just before
                        // the surrogate read. Unlike the other collection cases, nothing is added
                        // here from a returned value.
                        Manager2.Context.Push(report.CustomProperties);
                        ReadSurrogateNamed<CustomPropertyDefinitionCollection>("CustomProperties", reader);
                        break;
                    case "ConsumeContainerWhitespace":
                        report.ConsumeContainerWhitespace = reader.ReadBool();
                        break;
                    case "ReportSections":
                        // Unlike DataSources and the other collection cases, the surrogate result
                        // is passed straight to AddRange with no empty-sequence fallback.
                        report.ReportSections.AddRange(ReadSurrogateNamed<ReportSectionsCollection>("ReportSections", reader));
                        break;
                }
            }

            // Runs after every child has been read, so it uses the report's final page size and
            // margins whatever order the elements came in. Only the first body item is checked for
            // a FixedPage.
            if (report.Body != null && report.Body.ReportItems.Count > 0)
            {
                var fixedPage = report.Body.ReportItems[0] as FixedPage;
                if (fixedPage != null)
                {
                    foreach (Page p in fixedPage.Pages)
                    {
                        // Size is copied only when both Width and Height are empty. For example, a
                        // page with Width set and Height empty keeps its own size and orientation.
                        // Each margin below is filled on its own when it is empty.
                        if (p.Width == Length.Empty && p.Height == Length.Empty)
                        {
                            p.PaperOrientation = report.PaperOrientation;
                            p.Width = report.PageWidth;
                            p.Height = report.PageHeight;
                        }
                        if (p.TopMargin == Length.Empty)
                            p.TopMargin = report.TopMargin;
                        if (p.LeftMargin == Length.Empty)
                            p.LeftMargin = report.LeftMargin;
                        if (p.BottomMargin == Length.Empty)
                            p.BottomMargin = report.BottomMargin;
                        if (p.RightMargin == Length.Empty)
                            p.RightMargin = report.RightMargin;
                    }
                }
            }

			// Runs last, so ReportThemes and CustomProperties have both been read whatever their
			// order in the file.
			ReadTheme(report);
			return report;
        }

		/// <summary>
		/// Converts a "Theme" custom property into a theme entry, but only when the file had no
		/// themes of its own. The property is then removed, so a later write does not emit it as a
		/// custom property as well.
		/// </summary>
		private static void ReadTheme(Report report)
		{
			if (report.Themes.Count > 0)
				return;

			var theme = report.CustomProperties["Theme"];
			if (theme != null)
			{
				report.Themes.Add((string)theme.Value);
				report.CustomProperties.Remove(theme);
			}
		}

		/// <summary>
		/// The outer loop treats every child element of Classes as a class. The inner loop reads
		/// that class's ClassName and InstanceName until it reaches a Class end tag.
		/// </summary>
		private CodeClassCollection ReadClasses(RdlXmlReader helper)
        {
            string element = helper.LocalName;
            var col = new CodeClassCollection();
            while (helper.Read())
            {
                XmlNodeType nt = helper.NodeType;
                if (nt != XmlNodeType.Element)
                {
                    if (nt == XmlNodeType.EndElement && helper.LocalName == element)
                        break;

                    continue;
                }

                // Otherwise, it's an element
                var c = new CodeClass();
                // Unknown children inside a class are ignored. A name that is missing keeps the
                // value CodeClass starts with.
                while (helper.Read())
                {
                    nt = helper.NodeType;
                    if (nt != XmlNodeType.Element)
                    {
                        if (nt == XmlNodeType.EndElement && helper.LocalName == "Class")
                            break;

                        continue;
                    }

                    // Otherwise, it's an element
                    switch (helper.LocalName)
                    {
                        case "ClassName":
                            c.ClassName = helper.ReadString();
                            break;
                        case "InstanceName":
                            c.InstanceName = helper.ReadString();
                            break;
                    }
                }
                // The class is added whether or not either name was found.
                col.Add(c);
            }
            return col;
        }

        /// <summary>
        /// Each child element's text becomes one module, in document order, whatever the child's
        /// name. An empty child adds an empty string.
        /// </summary>
        private string[] ReadCodeModules(RdlXmlReader xtr)
        {
            string element = xtr.LocalName;
            var sc = new StringCollection();
            while (xtr.Read())
            {
                XmlNodeType nt = xtr.NodeType;
                if (nt != XmlNodeType.Element)
                {
                    if (nt == XmlNodeType.EndElement && xtr.LocalName == element)
                        break;

                    continue;
                }

                // Otherwise, it's an element
                string s = "";
                s = xtr.ReadString();
                sc.Add(s);
            }
            // Copied into an array because the caller appends the result with AddRange.
            string[] a = new string[sc.Count];
            sc.CopyTo(a, 0);
            return a;
        }

        /// <summary>
        /// Reads each EmbeddedImage child through the surrogate registered for EmbeddedImage. Skip
        /// consumes the whole subtree of any other child.
        /// </summary>
        private EmbeddedImageCollection ReadEmbeddedImages(RdlXmlReader reader)
        {
            string el = reader.LocalName;
            var list = new EmbeddedImageCollection();
            while (reader.Read())
            {
                XmlNodeType nt = reader.NodeType;
                if (nt != XmlNodeType.Element)
                {
                    if (nt == XmlNodeType.EndElement && reader.LocalName == el)
                        break;

                    continue;
                }

                var eis = Manager2.Surrogates.GetSurrogate(typeof(EmbeddedImage));

                if (reader.LocalName == "EmbeddedImage")
                {
                    // A surrogate result that is not an EmbeddedImage, including null, is dropped
                    // and not added to the list.
                    var ei = eis.Read(reader) as EmbeddedImage;

                    if (ei != null)
                        list.Add(ei);
                }
                else reader.Skip();
            }
            return list;
        }

		/// <summary>
		/// Same pattern as ReadEmbeddedImages, applied to EmbeddedStyleSheet children and the
		/// surrogate registered for that type.
		/// </summary>
		private IEnumerable<EmbeddedStyleSheet> ReadEmbeddedStyleSheets(RdlXmlReader reader)
		{
			string el = reader.LocalName;
			var list = new List<EmbeddedStyleSheet>();
			while (reader.Read())
			{
				XmlNodeType nt = reader.NodeType;
				if (nt != XmlNodeType.Element)
				{
					if (nt == XmlNodeType.EndElement && reader.LocalName == el)
						break;

					continue;
				}

				var eis = Manager2.Surrogates.GetSurrogate(typeof(EmbeddedStyleSheet));

				if (reader.LocalName == "EmbeddedStyleSheet")
				{
					var ei = eis.Read(reader) as EmbeddedStyleSheet;

					if (ei != null)
						list.Add(ei);
				}
				else reader.Skip();
			}
			return list;
		}

		/// <summary>
		/// The loop is driven by IsAtNamedElementEnd with the name "Layers". Only children named
		/// Layer produce a layer, and each one is appended to the report's layers in document
		/// order.
		/// </summary>
		private void ProcessLayers(Report report, RdlXmlReader reader)
		{
			while (IsAtNamedElementEnd(reader, "Layers"))
			{
				if (string.Equals(reader.LocalName, "Layer"))
				{
					var layer = ProcessRdlLayer(report, reader);
					report.Layers.Add(layer);
				}
			}
		}

		/// <summary>
		/// Builds a new non-default layer from the Layer element the reader is on.
		/// </summary>
		private Layer ProcessRdlLayer(Report report, RdlXmlReader reader)
		{
			var layer = new Layer();
			ProcessRdlLayer(reader, layer, false);
			return layer;
		}


		//reads all layer data until you reach the end of a series of Layer tags.
		private void ProcessRdlLayer(RdlXmlReader reader, Layer layer, bool isDefault)
		{
			// The first two switches use continue and the third uses break. Both lead to the next
			// loop iteration. Unknown element names change nothing.
			while (IsAtNamedElementEnd(reader, isDefault ? "DefaultLayer" : "Layer"))
			{
				switch (reader.LocalName)
				{
					case ReportElementNames.Name:
                        // A default layer keeps its own name, so a Name child found inside
                        // DefaultLayer is ignored.
                        if (isDefault) continue;
						layer.Name = reader.ReadString();
						continue;
				}

				switch (reader.LocalName)
				{
					case ReportElementNames.TargetDevice:
						// The layer's current TargetDevice is passed as the fallback, so
						// unreadable text leaves it unchanged.
						layer.TargetDevice = ReaderExtensions.ReadEnum(reader, layer.TargetDevice, false);
						continue;
				}

				switch (reader.LocalName)
				{
					case ReportElementNames.DesignerLock:
						layer.DesignerLock = reader.ReadBool();
						break;
					case ReportElementNames.DesignerVisible:
						layer.DesignerVisible = reader.ReadBool();
						break;
					case ReportElementNames.DesignerDataFieldVisible:
						layer.DesignerDataFieldVisible = reader.ReadBool();
						break;
					case ReportElementNames.DesignerTransparency:
						// XmlConvert.ToSingle throws on text that is not a valid XML float.
						// Nothing here catches that.
						layer.DesignerTransparency = XmlConvert.ToSingle(reader.ReadString());
						break;
				}
			}
		}

		/// <summary>
		/// Collects the text of each child element, whatever its name, as one theme entry in
		/// document order. Empty entries are kept; WriteThemes drops them on output.
		/// </summary>
		private string[] ReadThemes(RdlXmlReader reader)
		{
			var col = new StringCollection();
			string endElement = reader.LocalName;
			while (reader.Read())
			{
				XmlNodeType nt = reader.NodeType;
				if (nt != XmlNodeType.Element)
				{
					if (nt == XmlNodeType.EndElement && reader.LocalName == endElement)
						break;

					continue;
				}
				// Otherwise, it's an element				
				col.Add(reader.ReadString());//theme uri
			}
			string[] collection = new string[col.Count];
			col.CopyTo(collection, 0);
			return collection;
		}

		/// <summary>
		/// Returns as soon as it meets the end tag of the element it started on.
		/// </summary>
		private void ProcessReportStyleSheet(RdlXmlReader reader, Report report)
		{
			var endElement = reader.LocalName;

			while (reader.Read())
			{
				XmlNodeType nt = reader.NodeType;
				if (nt != XmlNodeType.Element)
				{
					if (nt == XmlNodeType.EndElement && reader.LocalName == endElement)
						return;

					continue;
				}
				// Otherwise, it's an element
				switch (reader.LocalName)
				{
					case "StyleSheetSource":
						// Unlike CollateBy, an unknown source name is not caught here, so the
						// ArgumentException from Enum.Parse reaches the caller.
						report.StyleSheetSource = (StyleSheetSource)Enum.Parse(typeof(StyleSheetSource), reader.ReadString());
						break;
					case "StyleSheetValue":
						// The text becomes StyleSheetValue through the explicit conversion from
						// string to ExpressionInfo.
						report.StyleSheetValue = (ExpressionInfo)reader.ReadString();
						break;
				}
			}
		}

		private void ReadLocalizationResources(RdlXmlReader reader, LocalizationResourceCollection lrc)
		{
			string ls = reader.LocalName;
			// An empty element produces no end-tag node. Without this return, the loop below would
			// keep reading past it into the report's following siblings.
			if (reader.IsEmptyElement)
				return;

			while (reader.Read())
			{
				XmlNodeType nt = reader.NodeType;
				if (nt != XmlNodeType.Element)
				{
					if (nt == XmlNodeType.EndElement && reader.LocalName == ls)
						break;

					continue;
				}

				// Otherwise, it's an element
				if (reader.LocalName == "LocalizationResource")
				{
					// A resource with no Language attribute, or an empty one, is skipped as a
					// whole.
					string lang = reader.GetAttribute("Language");
                    if (string.IsNullOrEmpty(lang))
                    {
                        reader.Skip();
                        continue;
                    }
					// The resource for this language is taken from the collection's indexer and
					// then filled in place.
					var resource = lrc[lang];
					ReadLocalizationResource(reader, resource);
				}
                else reader.Skip();
            }

		}

		/// <summary>
		/// Only Data children contribute values. Any other child is skipped whole.
		/// </summary>
		private void ReadLocalizationResource(RdlXmlReader reader, LocalizationResource resource)
		{
			string ls = reader.LocalName;
			while (reader.Read())
			{
				XmlNodeType nt = reader.NodeType;
				if (nt != XmlNodeType.Element)
				{
					if (nt == XmlNodeType.EndElement && reader.LocalName == ls)
						break;

					continue;
				}

				// Otherwise, it's an element
				if (reader.LocalName == "Data")
                    ReadLocalizationResourceData(reader, resource);
                else reader.Skip();
            }
		}

		/// <summary>
		/// Collects one Name/Value pair. Value defaults to an empty string, and a pair without a
		/// usable name is dropped. For example, a Data element holding only Name "Title" adds Title
		/// with the value "". A repeated Name or Value inside one Data element overwrites the
		/// earlier one.
		/// </summary>
		private void ReadLocalizationResourceData(RdlXmlReader reader, LocalizationResource resource)
		{
			string ls = reader.LocalName;
			string name = null;
			string value = string.Empty;
			while (reader.Read())
			{
				XmlNodeType nt = reader.NodeType;
				if (nt != XmlNodeType.Element)
				{
					if (nt == XmlNodeType.EndElement && reader.LocalName == ls)
						break;

					continue;
				}

				// Otherwise, it's an element
				switch (reader.LocalName)
				{
					case "Name":
						name = reader.ReadString();
						break;
					case "Value":
						value = reader.ReadString();
						break;
					default:
						reader.Skip();
						break;
				}
			}
			if (!string.IsNullOrEmpty(name))
				resource.AddResourceValue(name, value);
		}

		/// <summary>
		/// Margins equal to this value are left out on write, the same as undefined margins.
		/// </summary>
		private static readonly Length ZERO_LENGTH = Length.Zero;

		/// <summary>
		///     Write one Report to an XmlWriter.
		/// </summary>
		protected override void WriteCore(object item, XmlWriter helper)
		{
			// A null item writes nothing at all, not even an empty Report element.
			if (item == null)
            {
                return;
            }

			Report report = (Report)item;
			helper.WriteStartElement(ElementName, Manager2.NamespaceUri);
			// Each scalar below is written only when it differs from its default. A value left out
			// comes back on read as whatever the new report starts with.
			if (report.Author.Length > 0)
				helper.WriteElementString("Author", report.Author);
			// AutoRefresh is compared with the default supplied by the serialization context, not
			// with a constant.
			if (report.AutoRefresh != Manager2.Defaults.AutoRefreshDefault)
				helper.WriteElementString("AutoRefresh", XmlConvert.ToString(report.AutoRefresh));
			if (!string.IsNullOrEmpty(report.Name))
				helper.WriteDDElementString("Name", report.Name, Manager2);
			if (report.LayoutOrder != default(PagesLayoutOrder))
				helper.WriteDDElementString("LayoutOrder", report.LayoutOrder.ToString(), Manager2);

			// When sections are present, they replace the whole single-body block: header, body,
			// footer, margins, page size and Width are not written for the report.
			if (report.ReportSections.Count > 0)
				WriteSurrogateNamed(report.ReportSections, "ReportSections", helper);
			else
			{
            
				if (report.PageHeader != null)
				{
					// Header and footer are written by the same surrogate, so the name pushed onto
					// the context is the only thing in this call that tells them apart.
					Manager2.Context.Push("PageHeader");
                    WriteSurrogateNamed(report.PageHeader, "PageHeaderFooter", helper);
				}
				if (report.Body != null)
				{
					Manager2.Context.Push("Body");
					WriteSurrogateNamed(report.Body, "Body", helper);
				}

				if (report.PageFooter != null)
				{
					Manager2.Context.Push("PageFooter");
					WriteSurrogateNamed(report.PageFooter, "PageHeaderFooter", helper);
				}

				// A margin is written only when it is defined and not zero.
				if (!report.BottomMargin.IsUndefined && report.BottomMargin != ZERO_LENGTH)
					helper.WriteElementString("BottomMargin", (string)report.BottomMargin);

				if (!report.LeftMargin.IsUndefined && report.LeftMargin != ZERO_LENGTH)
					helper.WriteElementString("LeftMargin", (string)report.LeftMargin);

				if (!report.RightMargin.IsUndefined && report.RightMargin != ZERO_LENGTH)
					helper.WriteElementString("RightMargin", (string)report.RightMargin);

				if (!report.TopMargin.IsUndefined && report.TopMargin != ZERO_LENGTH)
					helper.WriteElementString("TopMargin", (string)report.TopMargin);

				// Page height and width are written whenever they are defined, including when they
				// are zero.
				if (!report.PageHeight.IsUndefined)
					helper.WriteElementString("PageHeight", (string)report.PageHeight);

				if (!report.PageWidth.IsUndefined)
					helper.WriteElementString("PageWidth", (string)report.PageWidth);

				// Interactive sizes are written only when they differ from the page sizes. For
				// example, page width "8.5in" with interactive width "8.5in" writes no
				// InteractiveWidth element.
				if (report.InteractiveWidth != report.PageWidth)
					helper.WriteElementString("InteractiveWidth", (string)report.InteractiveWidth);

				if (report.InteractiveHeight != report.PageHeight)
					helper.WriteElementString("InteractiveHeight", (string)report.InteractiveHeight);

				// Width is always written in the single-body layout, even when it is empty or
				// zero.
				helper.WriteElementString("Width", (string)report.Width);
			}

			if (report.Code.Length > 0)
				helper.WriteElementString("Code", report.Code);
			// DataElementName is left out when it is empty or equal to "Report".
			if (report.DataElementName.Length > 0 && report.DataElementName != "Report")
				helper.WriteElementString("DataElementName", report.DataElementName);
			// ToString gives the member name, and the reader's Enum.Parse accepts member names, so
			// every non-default style round-trips.
			if (report.DataElementStyle != DataElementStyle.AttributeNormal)
				helper.WriteElementString("DataElementStyle", report.DataElementStyle.ToString());
			if (report.DataSchema.Length > 0)
				helper.WriteElementString("DataSchema", report.DataSchema);
			if (report.DataTransform.Length > 0)
				helper.WriteElementString("DataTransform", report.DataTransform);
			if (report.Description.Length > 0)
				helper.WriteElementString("Description", report.Description);
			if (report.Language != ExpressionInfo.EmptyString)
				helper.WriteElementString("Language", report.Language.ToString());
			if (report.StartPageNumber != 1)
				helper.WriteDDElementString("StartPageNumber", XmlConvert.ToString(report.StartPageNumber), Manager2);
			// Compared with the report's own default property rather than with a fixed value.
			if (report.ConsumeContainerWhitespace != report.ConsumeContainerWhitespaceDefaultValue)
				helper.WriteElementString("ConsumeContainerWhitespace", report.ConsumeContainerWhitespace.ToString());

			if (report.ReportParameters != null)
				WriteSurrogateNamed(report.ReportParameters, "ReportParameters", helper);
			if (report.ReportSlicers != null)
				WriteSurrogateNamed(report.ReportSlicers, "ReportSlicers", helper);
			if (report.Classes != null)
				WriteClasses(report.Classes, helper);
			if (report.EmbeddedImages != null)
				WriteEmbeddedImages(report.EmbeddedImages, helper);
			if (report.EmbeddedStyleSheets != null)
				WriteEmbeddedStyleSheets(report.EmbeddedStyleSheets, helper);

			if (report.DataSources != null)
				WriteSurrogateNamed(report.DataSources, "DataSources", helper);
			if (report.DataSets != null)
				WriteSurrogateNamed(report.DataSets.Cast<DataSet>().ToList(), "DataSets", helper);
            
			// Written only when at least one language holds at least one entry.
			if (report.LocalizationResources.Count > 0 && report.LocalizationResources.Any(kvp => kvp.Value.Count > 0))
				WriteLocalizationResources(report.LocalizationResources, helper);
			if (report.CollateBy != default(CollateBy))
				helper.WriteDDElementString("CollateBy", report.CollateBy.ToString(), Manager2);

			if (report.Layers.Count > 0)
				WriteRdlLayers(report.Layers, helper);

			if (report.Custom.InnerXML.Length > 0)
			{
				// The Custom block is written through a surrogate looked up by name and namespace.
				// If no surrogate is found, it is silently left out.
				var surrogate = Manager2.Surrogates.GetSurrogate("Custom", NamespaceURI, true);
				if (surrogate != null)
					surrogate.Write(report.Custom, helper);
			}
			if(report.CustomProperties.Count > 0)
			{
				// In a merged report, a custom property named MasterReport is not written back.
				// The name match ignores case.
				var customPropertyDefinitions = report.IsMerged ? report.CustomProperties.Where(x => !x.Name.Equals("MasterReport", StringComparison.InvariantCultureIgnoreCase)) : report.CustomProperties;
				WriteSurrogateNamed(customPropertyDefinitions, "CustomProperties", helper);	
			}
			if (report.CodeModules != null)
				WriteCodeModules(report.CodeModules, helper);
			if (report.Themes != null)
				WriteThemes(report.Themes, helper);
			if (report.Libraries != null)
				WriteSurrogateNamed(report.Libraries, "Libraries", helper);
			if (report.ReportParts != null)
				WriteSurrogateNamed(report.ReportParts, "ReportParts", helper);
			// WriteReportStyleSheet decides for itself whether anything is written.
			WriteReportStyleSheet(report, helper);
			// The document map is written last, and only when it differs from its default state.
			if (!report.DocumentMap.IsDefault())
				m_documentMapSerializer.Write(helper, report.DocumentMap);


			helper.WriteEndElement();
		}

		/// <summary>
		/// Entries that are null or empty are dropped, so ReadThemes never sees them. Each entry is
		/// written as a ThemeUri element.
		/// </summary>
		private void WriteThemes(StringCollection themes, XmlWriter helper)
		{
			if (themes == null || themes.Count == 0)
				return;
			helper.WriteDDStartElement("ReportThemes", Manager2);
			foreach (string theme in themes)
			{
				if (!string.IsNullOrEmpty(theme))
					helper.WriteElementString("ThemeUri", theme);
			}
			helper.WriteEndElement();
		}

		private void WriteReportStyleSheet(Report report, XmlWriter helper)
		{
			// External is treated as the default source. With that source and an empty value, no
			// ReportStyleSheet element is written at all.
			if (report.StyleSheetSource == StyleSheetSource.External && report.StyleSheetValue == ExpressionInfo.EmptyString)
				return;
			helper.WriteDDStartElement("ReportStyleSheet", Manager2);
			if (report.StyleSheetSource != StyleSheetSource.External)
				helper.WriteElementString("StyleSheetSource", report.StyleSheetSource.ToString());
			if (report.StyleSheetValue != ExpressionInfo.EmptyString)
				helper.WriteElementString("StyleSheetValue", (string)report.StyleSheetValue);
			helper.WriteEndElement();
		}

		/// <summary>
		/// Languages with no entries are skipped, matching the check made before this method is
		/// called.
		/// </summary>
		private void WriteLocalizationResources(LocalizationResourceCollection lr, XmlWriter helper)
		{
			helper.WriteDDStartElement("LocalizationResources", Manager2);
			foreach (var pair in lr)
			{
				if(pair.Value.Count > 0)
					WriteLocalizationResource(pair.Key, pair.Value, helper);
			}
			helper.WriteEndElement();
		}

		private void WriteRdlLayers(LayerCollection layers, XmlWriter helper)
		{
			var defaultLayer = layers.DefaultLayer;
			// The default layer is written only when one of its settings differs from the default:
			// unlocked, visible, data fields visible, transparency 0 and target All.
			if (defaultLayer.DesignerLock || !defaultLayer.DesignerVisible || !defaultLayer.DesignerDataFieldVisible || defaultLayer.DesignerTransparency != 0 || defaultLayer.TargetDevice != TargetDevices.All)
				WriteRdlLayer(defaultLayer, helper, "DefaultLayer");
			// The Layers element is written only when the collection holds more than one layer.
			// Every layer named "default", in any letter case, is filtered out here and can only
			// be written through DefaultLayer.
			if (layers.Count > 1)
			{
				helper.WriteDDStartElement("Layers", Manager2);
				foreach (var layer in layers.Where(x=>!string.Equals(x.Name, "default", StringComparison.InvariantCultureIgnoreCase)))
					WriteRdlLayer(layer, helper, "Layer");

				helper.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes each setting only when it differs from its default. On read, a missing element
		/// leaves the layer's existing value in place.
		/// </summary>
		private void WriteRdlLayer(Layer layer, XmlWriter helper, string elementName)
		{
			if (layer == null)
				return;
			helper.WriteDDStartElement(elementName, Manager2);

			// A layer named "default", in any letter case, is written without a Name element, so a
			// file never carries that name for an ordinary Layer.
			if (!string.Equals(layer.Name, "default", StringComparison.InvariantCultureIgnoreCase))
				helper.WriteDDElementString(ReportElementNames.Name, layer.Name, Manager2);

			if (layer.TargetDevice != TargetDevices.All)
				helper.WriteDDElementString(ReportElementNames.TargetDevice, Convert.ToString(layer.TargetDevice), Manager2);

			if (layer.DesignerLock)
				helper.WriteDDElementString(ReportElementNames.DesignerLock, XmlConvert.ToString(layer.DesignerLock), Manager2);

	
			if (!layer.DesignerVisible)
				helper.WriteDDElementString(ReportElementNames.DesignerVisible, XmlConvert.ToString(layer.DesignerVisible), Manager2);

			if (!layer.DesignerDataFieldVisible)
				helper.WriteDDElementString(ReportElementNames.DesignerDataFieldVisible, XmlConvert.ToString(layer.DesignerDataFieldVisible), Manager2);

			// XmlConvert.ToString produces the format that XmlConvert.ToSingle accepts when the
			// value is read back.
			if (layer.DesignerTransparency != 0)
				helper.WriteDDElementString(ReportElementNames.DesignerTransparency, XmlConvert.ToString(layer.DesignerTransparency), Manager2);
			helper.WriteEndElement();
		}

		private void WriteLocalizationResource(string key, LocalizationResource lr, XmlWriter helper)
		{
			helper.WriteStartElement("LocalizationResource");
			// The Language attribute is required on read, so the collection key written here is
			// what brings the entries back.
			helper.WriteAttributeString("Language", key);
			foreach (var pair in lr.Data)
			{
				WriteLocalizationResourceData(pair.Key, pair.Value, helper);
			}
			helper.WriteEndElement();
		}

		private void WriteLocalizationResourceData(string key, string val, XmlWriter helper)
		{
			// Name and Value are always written, even when the value is empty, which matches the
			// reader's empty-string default for Value.
			helper.WriteStartElement("Data");
			helper.WriteElementString("Name", key);
			helper.WriteElementString("Value", val);
			helper.WriteEndElement();
		}

		private void WriteEmbeddedImages(EmbeddedImageCollection images, XmlWriter helper)
		{
			// An empty collection writes nothing, so on read the report keeps its starting image
			// collection.
			if (images == null || images.Count == 0)
				return;
			helper.WriteStartElement("EmbeddedImages");
			var eis = Manager2.Surrogates.GetSurrogate(typeof(EmbeddedImage));
			foreach (EmbeddedImage img in images)
				eis.Write(img, helper);
			helper.WriteEndElement();
		}

		private void WriteEmbeddedStyleSheets(List<EmbeddedStyleSheet> sheets, XmlWriter helper)
		{
			if (sheets == null || sheets.Count == 0)
				return;
			// Each sheet is written by the surrogate registered for EmbeddedStyleSheet, the same
			// one the reader uses.
			helper.WriteDDStartElement("EmbeddedStyleSheets", Manager2);
			var eis = Manager2.Surrogates.GetSurrogate(typeof(EmbeddedStyleSheet));
			foreach (var sheet in sheets)
				eis.Write(sheet, helper);
			helper.WriteEndElement();
		}

		private void WriteCodeModules(StringCollection sc, XmlWriter helper)
		{
			if (sc == null || sc.Count == 0)
				return;
			// Throw away default empty code module
			if (sc.Cast<string>().All(s => string.IsNullOrEmpty(s)))
				return;
			helper.WriteStartElement("CodeModules");
			foreach (string s in sc)
			{
				// Empty modules among non-empty ones are dropped, so the module count after a read
				// can be lower than before the write.
				if (s.Length > 0)
					helper.WriteElementString("CodeModule", s);
			}
			helper.WriteEndElement();
		}

		private void WriteClasses(CodeClassCollection cc, XmlWriter helper)
		{
			if (cc == null || cc.Count == 0)
				return;
			helper.WriteStartElement("Classes");
			foreach (CodeClass c in cc)
			{
				helper.WriteStartElement("Class");
				// A Class element is written even when both names are empty. The reader turns it
				// into a CodeClass whose values are the ones CodeClass starts with.
				if (c.ClassName.Length > 0)
					helper.WriteElementString("ClassName", c.ClassName);
				if (c.InstanceName.Length > 0)
					helper.WriteElementString("InstanceName", c.InstanceName);
				helper.WriteEndElement();
			}
			helper.WriteEndElement();
		}

		/// <summary>
		/// Element names shared by the layer reader and writer, so the names written and the names
		/// matched on read stay the same.
		/// </summary>
		private static class ReportElementNames
		{
			public const string Name = "Name";
			public const string TargetDevice = "TargetDevice";
			public const string DesignerLock = "DesignerLock";
			public const string DesignerVisible = "DesignerVisible";
			public const string DesignerTransparency = "DesignerTransparency";
			public const string DesignerDataFieldVisible = "DesignerDataFieldVisible";
		}
	}
}
