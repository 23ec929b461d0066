/*
 * Converts report definitions both ways between the page report object model and the JSON design
 * model. The model-to-JSON ConvertReport copies report-level settings and runs the report upgrade,
 * keeping its transformation info. It converts each report section through
 * SectionConverterContext, and a report without sections gets one Page plus either a body with
 * page header and footer or a fixed page. The JSON-to-model ConvertReport fills a new model report
 * held by ReportBuilder, using ReportDefaults2 or fixed lengths wherever a JSON value is missing.
 * Helper pairs such as CreatePage/CreateModelPage, CreatePageSection/CreatePageHeaderFooter and
 * CreateLayer/CreateModelLayer mirror each other for pages, headers and footers, and layers.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rdl.Json.Design;
	using GrapeCity.ActiveReports.Rdl.Tools;
	using GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade;
	using GrapeCity.Enterprise.Data.Expressions;
	using System.Collections.Generic;
	using System.Linq;
	using FixedPage = GrapeCity.ActiveReports.Rdl.Json.Design.FixedPage;
	using Page = GrapeCity.ActiveReports.Rdl.Json.Design.Page;
	using Report = GrapeCity.ActiveReports.Rdl.Json.Design.Report;
	using ReportSection = GrapeCity.ActiveReports.Rdl.Json.Design.ReportSection;
	
	/// <summary>
	/// Stateless converter; each overload builds a fresh result object, so calls need no ordering
	/// and share no state between them.
	/// </summary>
	internal static class ReportConverter
	{
		/// <summary>
		/// Builds the JSON design report from a model report, reading everything through a context
		/// object so the section lambda can reach the same report.
		/// </summary>
		public static Report ConvertReport(GrapeCity.ActiveReports.PageReportModel.Report report)
		{
			ReportConverter.SectionConverterContext context = new ReportConverter.SectionConverterContext();
			context.report = report;
			// Both the section check and the fixed page lookup are taken before UpgradeReport runs
			// on the same report. Only the first FixedPage among the body's items is used; Body
			// being null gives null here.
			bool hasSections = context.report.ReportSections.Count > 0;
			GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage = context.report.Body?.ReportItems.OfType<GrapeCity.ActiveReports.PageReportModel.FixedPage>().FirstOrDefault();
			// The entries returned by the upgrade are not used until the end, where they are
			// stored as TransformationInfo on the result.
			TransformationInfoEntry[] transformationInfo = ReportCopyExtensions.UpgradeReport(context.report);
			Report toReport = new Report()
			{
				Name = string.IsNullOrEmpty(context.report.Name) ? "Report" : context.report.Name,
				Description = context.report.Description,
				Author = context.report.Author,
				Language = context.report.Language,
				DataElementName = context.report.DataElementName,
				DataElementStyle = context.report.DataElementStyle,
				StartPageNumber = context.report.StartPageNumber,
				DataSources = context.report.DataSources.ToArray(),
				DataSets = context.report.DataSets.Cast<GrapeCity.ActiveReports.PageReportModel.DataSet>().ToArray()
			};
			
			// Each document map level keeps only its numbering style, wrapped as nullable. The
			// reverse conversion turns a null level back into ReportDefaults2.LevelNumberingStyle.
			toReport.DocumentMap = new GrapeCity.ActiveReports.Rdl.Json.Design.DocumentMap()
			{
				Source = context.report.DocumentMap.Source,
				NumberingStyle = context.report.DocumentMap.NumberingStyle,
				Levels = context.report.DocumentMap.Levels.Select((GrapeCity.ActiveReports.PageReportModel.DocumentMapLevel level) => {
					return new System.Nullable<GrapeCity.ActiveReports.PageReportModel.NumberingStyle>(level.NumberingStyle);
				}).ToArray()
			};
			
			toReport.Width = context.report.Width;
			// Parameters are always an array, even an empty one, while slicers become null when
			// there are none (see GetSlicers).
			toReport.ReportParameters = ReportConverter.GetParameters(context.report.ReportParameters);
			toReport.ReportSlicers = ReportConverter.GetSlicers(context.report.ReportSlicers);
			toReport.Code = context.report.Code;
			toReport.Classes = context.report.Classes.ToArray();
			toReport.CodeModules = context.report.CodeModules.Cast<string>().ToArray();
			toReport.ConsumeContainerWhitespace = context.report.ConsumeContainerWhitespace;
			// The localization dictionary is flattened: each key becomes a resource Language, and
			// each of its name/value pairs becomes a LocalizationItem in an array.
			toReport.LocalizationResources = context.report.LocalizationResources.Select((System.Collections.Generic.KeyValuePair<string, GrapeCity.ActiveReports.PageReportModel.LocalizationResource> loc) => {
				return new GrapeCity.ActiveReports.Rdl.Json.Design.LocalizationResource()
				{
					Language = loc.Key,
					Data = (
					from entry in loc.Value.Data
					select new GrapeCity.ActiveReports.Rdl.Json.Design.LocalizationItem()
					{
						Name = entry.Key,
						Value = entry.Value
					}).ToArray()
				};
			}).ToArray();
			toReport.TransformationInfo = transformationInfo;
			toReport.Themes = context.report.Themes.ToArray();
			toReport.LayoutOrder = context.report.LayoutOrder;
			// Each model section goes through the context's ConvertSection, which forwards to
			// CreateSection.
			toReport.ReportSections = (
			from reportSection in context.report.ReportSections
			select context.ConvertSection(reportSection)).ToArray();
			toReport.CollateBy = context.report.CollateBy;
			// Null-conditional copies: missing parts or libraries stay null instead of turning
			// into empty arrays.
			toReport.ReportParts = context.report.ReportParts?.ToArray();
			toReport.Libraries = context.report.Libraries?.ToArray();
			// Without report sections the page layout lives on the report itself and is emitted as
			// a single Page. With sections, each section carries its own page and Page is left
			// null.
			if (!hasSections)
			{
				Page page = new Page();
				Length pageWidth = context.report.PageWidth;
				// An invalid page width falls back to 8.5in and an invalid height to 11in, so the
				// emitted Page always holds usable page dimensions.
				page.PageWidth = new System.Nullable<Length>(pageWidth.IsValid ? context.report.PageWidth : (Length)"8.5in");
				pageWidth = context.report.PageHeight;
				page.PageHeight = new System.Nullable<Length>(pageWidth.IsValid ? context.report.PageHeight : (Length)"11in");
				pageWidth = context.report.LeftMargin;
				// A margin whose text form is exactly "0in" is replaced by the Length built from a
				// null string, so zero margins are not written as that value. Any other value,
				// such as "0.5in", is copied as is.
				page.LeftMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? context.report.LeftMargin : (Length)(string)null));
				pageWidth = context.report.RightMargin;
				page.RightMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? context.report.RightMargin : (Length)(string)null));
				pageWidth = context.report.TopMargin;
				page.TopMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? context.report.TopMargin : (Length)(string)null));
				pageWidth = context.report.BottomMargin;
				page.BottomMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? context.report.BottomMargin : (Length)(string)null));
				// Body is read here without a null check, so this branch needs the report to have
				// a body.
				page.Columns = new System.Nullable<int>(context.report.Body.Columns);
				pageWidth = context.report.Body.ColumnSpacing;
				// An invalid column spacing falls back to 0.5in. Note that the reverse conversion
				// defaults a missing spacing to Length.Zero.
				page.ColumnSpacing = new System.Nullable<Length>((pageWidth.IsValid ? context.report.Body.ColumnSpacing : (Length)"0.5in"));
				toReport.Page = page;
				// A report with no fixed page item gets the ordinary body, page header and page
				// footer. Otherwise the fixed page replaces the body and no header or footer is
				// emitted.
				if (fixedPage == null)
				{
					Page currentPage = toReport.Page;
					GrapeCity.ActiveReports.PageReportModel.PaperOrientation? paperOrientation = null;
					// Portrait is left as null, so only a non-portrait orientation is written. The
					// reverse conversion only sets orientation when a value is present.
					if (context.report.PaperOrientation != GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Portrait)
					{
						paperOrientation = context.report.PaperOrientation;
					}
					currentPage.PaperOrientation = paperOrientation;
					// Null header or footer stays null (see CreatePageSection); the names
					// "PageHeader" and "PageFooter" are fixed at the report level.
					toReport.PageHeader = ReportConverter.CreatePageSection(context.report.PageHeader, "PageHeader");
					toReport.PageFooter = ReportConverter.CreatePageSection(context.report.PageFooter, "PageFooter");
					toReport.Body = new BodySection()
					{
						Height = context.report.Body.Height,
						Type = "section",
						Name = "Body",
						ReportItems = context.report.Body.ReportItems.ToArray(),
						Style = context.report.Body.Style
					};
				}
				else
				{
					// Body is cleared explicitly so the JSON holds either a body or a fixed page,
					// not both.
					toReport.Body = null;
					// Grouping, sorting and filters go through ReportItemConverter. Data set name,
					// data element settings and pages are copied directly from the found fixed
					// page item.
					toReport.FixedPage = new FixedPage()
					{
						DataSetName = fixedPage.DataSetName,
						Group = ReportItemConverter.ConvertGrouping(fixedPage.Grouping),
						SortExpressions = ReportItemConverter.ConvertSorting(fixedPage.Sorting),
						Filters = ReportItemConverter.ConvertFilters(fixedPage.Filters),
						DataElementName = fixedPage.DataElementName,
						DataElementOutput = fixedPage.DataElementOutput,
						Pages = fixedPage.Pages.ToArray()
					};
				}
			}
			else
			{
				toReport.Page = null;
			}
			toReport.CustomProperties = context.report.CustomProperties;
			List<EmbeddedImage> embeddedImages = new List<EmbeddedImage>();
			// This loop edits the source report's images in place: each image's ImageData has its
			// CRLF pairs removed before the same image object is added to the result.
			for (int i = 0; i < context.report.EmbeddedImages.Count; i++)
			{
				context.report.EmbeddedImages[i].ImageData = context.report.EmbeddedImages[i].ImageData.Replace("\r\n", "");
				embeddedImages.Add(context.report.EmbeddedImages[i]);
			}
			toReport.EmbeddedImages = embeddedImages.ToArray();
			// Every model layer is mapped through CreateLayer, the default layer included. The
			// reverse conversion treats the one named "default" specially.
			toReport.Layers = context.report.Layers.Select(new System.Func<GrapeCity.ActiveReports.PageReportModel.Layer, GrapeCity.ActiveReports.Rdl.Json.Design.Layer>(ReportConverter.CreateLayer)).ToArray();
			return toReport;
		}

		/// <summary>
		/// Converts one model section. Its type is decided by whether the section body holds a
		/// FixedPage item: with one it becomes a FixedPage section, without one a Body section.
		/// </summary>
		private static ReportSection CreateSection(GrapeCity.ActiveReports.PageReportModel.Report report, GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage1 = section.Body.ReportItems.OfType<GrapeCity.ActiveReports.PageReportModel.FixedPage>().FirstOrDefault();
			ReportSection toSection = new ReportSection()
			{
				Type = (fixedPage1 == null ? ReportSectionType.Body : ReportSectionType.FixedPage),
				Page = ReportConverter.CreatePage(section.Page),
				Width = section.Width,
				DataElementName = section.DataElementName,
				DataElementOutput = section.DataElementOutput,
				Name = section.Name,
				Label = section.Label,
				Visibility = section.Visibility
			};
			// Body sections carry a body, page header and footer. Fixed page sections carry only
			// the converted fixed page, in the same way as the report-level branch.
			if (fixedPage1 == null)
			{
				toSection.Body = ReportConverter.CreateBody(section.Body);
				toSection.PageHeader = ReportConverter.CreatePageSection(section.Page.PageHeader, "PageHeader");
				toSection.PageFooter = ReportConverter.CreatePageSection(section.Page.PageFooter, "PageFooter");
				// Part names are prefixed with the section name so parts from different sections
				// stay distinct. A section named "Section1" yields "Section1_Body",
				// "Section1_PageHeader" and "Section1_PageFooter".
				if (toSection.Body != null)
				{
					toSection.Body.Name = string.Concat(section.Name, "_", toSection.Body.Name);
				}
				if (toSection.PageHeader != null)
				{
					toSection.PageHeader.Name = string.Concat(section.Name, "_", toSection.PageHeader.Name);
				}
				if (toSection.PageFooter != null)
				{
					toSection.PageFooter.Name = string.Concat(section.Name, "_", toSection.PageFooter.Name);
				}
			}
			else
			{
				toSection.FixedPage = new FixedPage()
				{
					DataSetName = fixedPage1.DataSetName,
					Group = ReportItemConverter.ConvertGrouping(fixedPage1.Grouping),
					SortExpressions = ReportItemConverter.ConvertSorting(fixedPage1.Sorting),
					Filters = ReportItemConverter.ConvertFilters(fixedPage1.Filters),
					DataElementName = fixedPage1.DataElementName,
					DataElementOutput = fixedPage1.DataElementOutput,
					Pages = fixedPage1.Pages.ToArray()
				};
			}
			return toSection;
		}

		/// <summary>
		/// Wraps a model body as a JSON section of type "section" with the fixed name "Body".
		/// CreateSection later prefixes that name with the section name.
		/// </summary>
		private static BodySection CreateBody(GrapeCity.ActiveReports.PageReportModel.Body body)
		{
			return new BodySection()
			{
				Height = body.Height,
				Type = "section",
				Name = "Body",
				ReportItems = body.ReportItems.ToArray(),
				Style = body.Style
			};
		}
		
		/// <summary>
		/// Same fallbacks as the report-level page: 8.5in width, 11in height, 0.5in column spacing,
		/// and "0in" margins replaced. Unlike the report level, orientation is always written here,
		/// Portrait included.
		/// </summary>
		private static Page CreatePage(GrapeCity.ActiveReports.PageReportModel.ReportSectionPage pageSection)
		{
			Page page = new Page();
			Length pageWidth = pageSection.PageWidth;
			page.PageWidth = new System.Nullable<Length>(pageWidth.IsValid ? pageSection.PageWidth : (Length)"8.5in");
			pageWidth = pageSection.PageHeight;
			page.PageHeight = new System.Nullable<Length>(pageWidth.IsValid ? pageSection.PageHeight : (Length)"11in");
			pageWidth = pageSection.LeftMargin;
			page.LeftMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? pageSection.LeftMargin : (Length)(string)null));
			pageWidth = pageSection.RightMargin;
			page.RightMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? pageSection.RightMargin : (Length)(string)null));
			pageWidth = pageSection.TopMargin;
			page.TopMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? pageSection.TopMargin : (Length)(string)null));
			pageWidth = pageSection.BottomMargin;
			page.BottomMargin = new System.Nullable<Length>((pageWidth.ToString() != "0in" ? pageSection.BottomMargin : (Length)(string)null));
			page.Columns = new System.Nullable<int>(pageSection.Columns);
			pageWidth = pageSection.ColumnSpacing;
			page.ColumnSpacing = new System.Nullable<Length>((pageWidth.IsValid ? pageSection.ColumnSpacing : (Length)"0.5in"));
			page.PaperOrientation = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.PaperOrientation>(pageSection.PaperOrientation);
			return page;
		}
		
		/// <summary>
		/// Builds a model report from a JSON design report. Missing values are filled with
		/// ReportDefaults2 values or fixed defaults, so partial JSON still yields a complete model.
		/// </summary>
		public static GrapeCity.ActiveReports.PageReportModel.Report ConvertReport(Report report)
		{
			ReportConverter.ReportBuilder builder = new ReportConverter.ReportBuilder();
			// A null or empty section array both count as no sections; that choice selects the
			// single-page layout path further down.
			bool hasSections = (report.ReportSections == null ? false : report.ReportSections.Length != 0);
			BodySection section = report.Body;

			builder.result = new GrapeCity.ActiveReports.PageReportModel.Report()
			{
				Name = report.Name
			};
			builder.result.Description = report.Description ?? string.Empty;
			builder.result.Author = report.Author ?? string.Empty;
			builder.result.Language = report.Language ?? ExpressionInfo.EmptyString;
			// A missing data element name defaults to "Report", and the other missing strings
			// default to empty.
			builder.result.DataElementName = report.DataElementName ?? "Report";
			System.Nullable<GrapeCity.ActiveReports.PageReportModel.DataElementStyle> dataElementStyle = report.DataElementStyle;
			builder.result.DataElementStyle = (dataElementStyle.HasValue ? dataElementStyle.GetValueOrDefault() : ReportDefaults2.ReportDataElementStyle);
			builder.result.Code = report.Code ?? string.Empty;
			System.Nullable<bool> consumeContainerWhitespace = report.ConsumeContainerWhitespace;
			builder.result.ConsumeContainerWhitespace = (consumeContainerWhitespace.HasValue ? consumeContainerWhitespace.GetValueOrDefault() : ReportDefaults2.ConsumeWhiteSpace);
			System.Nullable<CollateBy> collateBy = report.CollateBy;
			builder.result.CollateBy = (collateBy.HasValue ? collateBy.GetValueOrDefault() : ReportDefaults2.CollateBy);
			// Report parts are only copied when the report has sections. Libraries, handled next,
			// are copied in either case.
			if (hasSections)
			{
				ReportSection[] reportSections = report.ReportSections;
				for (int i = 0; i < reportSections.Length; i++)
				{
					builder.result.ReportSections.Add(ReportConverter.CreateModelSection(reportSections[i]));
				}
				if (report.ReportParts != null)
				{
					builder.result.ReportParts = new GrapeCity.ActiveReports.PageReportModel.ReportPartsCollection();
					builder.result.ReportParts.AddRange<GrapeCity.ActiveReports.PageReportModel.ReportPartsCollection, GrapeCity.ActiveReports.PageReportModel.ReportPart>(report.ReportParts);
				}
			}
			if (report.Libraries != null)
			{
				builder.result.Libraries = new GrapeCity.ActiveReports.PageReportModel.LibrariesCollection();
				builder.result.Libraries.AddRange<GrapeCity.ActiveReports.PageReportModel.LibrariesCollection, GrapeCity.ActiveReports.PageReportModel.PartsLibraryReference>(report.Libraries);
			}
			// Without a JSON document map the result keeps whatever document map it was created
			// with. With one, missing numbering style and source take ReportDefaults2 values.
			if (report.DocumentMap != null)
			{
				GrapeCity.ActiveReports.PageReportModel.DocumentMap documentMap = builder.result.DocumentMap;
				System.Nullable<NumberingStyle> numberingStyle = report.DocumentMap.NumberingStyle;
				documentMap.NumberingStyle = (numberingStyle.HasValue ? numberingStyle.GetValueOrDefault() : ReportDefaults2.NumberingStyle);
				System.Nullable<DocumentMapSource> source = report.DocumentMap.Source;
				documentMap.Source = (source.HasValue ? source.GetValueOrDefault() : ReportDefaults2.DocumentMapSource);
				if (report.DocumentMap.Levels != null)
				{
					builder.result.DocumentMap.Levels.AddRange(
						from l in report.DocumentMap.Levels
						select new GrapeCity.ActiveReports.PageReportModel.DocumentMapLevel()
						{
							NumberingStyle = l ?? ReportDefaults2.LevelNumberingStyle
						});
				}
			}
			// Cleared first so the result holds exactly the JSON images, in their order. A null
			// image array leaves it empty.
			builder.result.EmbeddedImages.Clear();
			IEnumerable<EmbeddedImage> embeddedImages = report.EmbeddedImages;
			foreach (EmbeddedImage embeddedImage in embeddedImages ?? Enumerable.Empty<EmbeddedImage>())
			{
				builder.result.EmbeddedImages.Add(embeddedImage);
			}
			if (report.Themes != null)
			{
				builder.result.Themes.AddRange(report.Themes);
			}
			// A missing start page number becomes 1.
			builder.result.StartPageNumber = report.StartPageNumber.GetValueOrDefault(1);
			DataSourceCollection dataSources = builder.result.DataSources;
			IEnumerable<GrapeCity.ActiveReports.PageReportModel.DataSource> dataSources1 = report.DataSources;
			// Null JSON collections are replaced by empty sequences, so each AddRange in this run
			// of calls is safe on missing data.
			dataSources.AddRange<DataSourceCollection, GrapeCity.ActiveReports.PageReportModel.DataSource>(dataSources1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.DataSource>());
			if (report.DataSets != null)
			{
				GrapeCity.ActiveReports.PageReportModel.DataSet[] dataSets = report.DataSets;
				for (int j = 0; j < dataSets.Length; j++)
				{
					builder.result.DataSets.Add(dataSets[j]);
				}
			}
			CustomPropertyDefinitionCollection customProperties = builder.result.CustomProperties;
			IEnumerable<GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition> customProperties1 = report.CustomProperties;
			customProperties.AddRange(customProperties1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition>());
			ReportParameterCollection reportParameters = builder.result.ReportParameters;
			IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportParameter> reportParameters1 = report.ReportParameters;
			reportParameters.AddRange<ReportParameterCollection, GrapeCity.ActiveReports.PageReportModel.ReportParameter>(reportParameters1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportParameter>());
			ReportSlicersCollection reportSlicers = builder.result.ReportSlicers;
			IEnumerable<ReportSlicer> reportSlicers1 = report.ReportSlicers;
			reportSlicers.AddRange<ReportSlicersCollection, ReportSlicer>(reportSlicers1 ?? Enumerable.Empty<ReportSlicer>());
			// Single-page path: report.Page is dereferenced without a check, so it must be present
			// whenever there are no sections.
			if (!hasSections)
			{
				System.Nullable<Length> width = report.Width;
				// A missing report width defaults to 6.5in. The page defaults to 8.5in by 11in
				// with all margins "0in".
				builder.result.Width = (width.HasValue ? width.GetValueOrDefault() : (Length)"6.5in");
				Page page = report.Page;
				GrapeCity.ActiveReports.PageReportModel.PaperOrientation? paperOrientation = page.PaperOrientation;
				if (paperOrientation.HasValue)
				{
					builder.result.PaperOrientation = page.PaperOrientation.Value;
				}
				builder.result.PageHeader = ReportConverter.CreatePageHeaderFooter(report.PageHeader);
				builder.result.PageFooter = ReportConverter.CreatePageHeaderFooter(report.PageFooter);
				System.Nullable<Length> pageWidth = page.PageWidth;
				builder.result.PageWidth = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"8.5in");
				pageWidth = page.PageHeight;
				builder.result.PageHeight = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"11in");
				pageWidth = page.LeftMargin;
				builder.result.LeftMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
				pageWidth = page.RightMargin;
				builder.result.RightMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
				pageWidth = page.TopMargin;
				builder.result.TopMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
				pageWidth = page.BottomMargin;
				builder.result.BottomMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
				// No fixed page means an ordinary body. Its height defaults to 2in, its column
				// count to 1 and its spacing to zero, and it needs report.Body, since section is
				// read directly.
				if (report.FixedPage == null)
				{
					GrapeCity.ActiveReports.PageReportModel.Body body = new GrapeCity.ActiveReports.PageReportModel.Body();
					pageWidth = section.Height;
					body.Height = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"2in");
					body.Style = section.Style ?? new GrapeCity.ActiveReports.PageReportModel.Style();
					body.Columns = page.Columns.GetValueOrDefault(1);
					pageWidth = page.ColumnSpacing;
					body.ColumnSpacing = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : Length.Zero);
					builder.result.Body = body;
					GrapeCity.ActiveReports.PageReportModel.ReportItemCollection reportItems = builder.result.Body.ReportItems;
					IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> items = section.ReportItems;
					reportItems.AddRange(items ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>());
				}
				else
				{
					// A fixed page report gets a body as tall as the page (11in if unset) whose
					// only item is a FixedPage. That item is named "FixedPage1" when no name is
					// given, and a null grouping becomes an empty Grouping.
					GrapeCity.ActiveReports.PageReportModel.Body body = new GrapeCity.ActiveReports.PageReportModel.Body();
					pageWidth = page.PageHeight;
					body.Height = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"11in");
					body.Style = new GrapeCity.ActiveReports.PageReportModel.Style();
					builder.result.Body = body;
					GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage = new GrapeCity.ActiveReports.PageReportModel.FixedPage()
					{
						Name = (!string.IsNullOrEmpty(report.FixedPage.Name) ? report.FixedPage.Name : "FixedPage1"),
						DataSetName = report.FixedPage.DataSetName ?? string.Empty,
						Grouping = ReportItemConverter.ConvertGrouping(report.FixedPage.Group) ?? new GrapeCity.ActiveReports.PageReportModel.Grouping(),
						DataElementName = report.FixedPage.DataElementName ?? string.Empty
					};
					DataElementOutput? dataElementOutput = report.FixedPage.DataElementOutput;
					fixedPage.DataElementOutput = (dataElementOutput.HasValue ? dataElementOutput.GetValueOrDefault() : ReportDefaults2.DataElementOutput);
					PageCollection pages = fixedPage.Pages;
					IEnumerable<GrapeCity.ActiveReports.PageReportModel.Page> pages1 = report.FixedPage.Pages;
					pages.AddRange<PageCollection, GrapeCity.ActiveReports.PageReportModel.Page>(pages1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.Page>());
					fixedPage.Sorting.AddRange(ReportItemConverter.ConvertSorting(report.FixedPage.SortExpressions));
					// Null filters are replaced by an empty array before conversion; sorting is
					// passed as given.
					fixedPage.Filters.AddRange<System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.Filter>, GrapeCity.ActiveReports.PageReportModel.Filter>(ReportItemConverter.ConvertFilters(report.FixedPage.Filters ?? new GrapeCity.ActiveReports.Rdl.Json.Design.Filter[0]));
					builder.result.Body.ReportItems.Add(fixedPage);
				}
			}
			// Layers are copied to a list so the default one can be taken out without touching the
			// JSON array. The layer named "default" updates the model's existing DefaultLayer
			// rather than being added. For layers "default" and "L1", the default layer is updated
			// and only "L1" is added.
			if (report.Layers != null)
			{
				ICollection<GrapeCity.ActiveReports.Rdl.Json.Design.Layer> layers = report.Layers.ToList<GrapeCity.ActiveReports.Rdl.Json.Design.Layer>();
				GrapeCity.ActiveReports.Rdl.Json.Design.Layer layer = report.Layers.FirstOrDefault((GrapeCity.ActiveReports.Rdl.Json.Design.Layer l) => {
					return l.Name == "default";
				});
				if (layer != null)
				{
					ReportConverter.UpdateLayer(builder.result.Layers.DefaultLayer, layer);
					layers.Remove(layer);
				}
				builder.result.Layers.AddRange<LayerCollection, GrapeCity.ActiveReports.PageReportModel.Layer>(layers.Select(new System.Func<GrapeCity.ActiveReports.Rdl.Json.Design.Layer, GrapeCity.ActiveReports.PageReportModel.Layer>(ReportConverter.CreateModelLayer)).ToArray<GrapeCity.ActiveReports.PageReportModel.Layer>());
			}
			if (report.LocalizationResources != null)
			{
				// Resources with no entries are skipped. Each other resource is looked up through
				// the collection indexer by language and receives every name/value pair. A null
				// Data array would throw at the length check.
				report.LocalizationResources.ForEach((GrapeCity.ActiveReports.Rdl.Json.Design.LocalizationResource dsLoc) => {
					if (dsLoc.Data.Length == 0)
					{
						return;
					}
					GrapeCity.ActiveReports.PageReportModel.LocalizationResource item = builder.result.LocalizationResources[dsLoc.Language];
					dsLoc.Data.ForEach((GrapeCity.ActiveReports.Rdl.Json.Design.LocalizationItem entry) => {
						item.AddResourceValue(entry.Name, entry.Value);
					});
				});
			}
			// Classes and code modules are only added when the arrays are non-null and non-empty.
			if (report.Classes != null)
			{
				if (report.Classes.Length > 0)
				{
					builder.result.Classes.AddRange(report.Classes);
				}
			}
			if (report.CodeModules != null)
			{
				if (report.CodeModules.Length > 0)
				{
					builder.result.CodeModules.AddRange(report.CodeModules);
				}
			}
			CustomPropertyDefinitionCollection customPropertyDefinitionCollections = report.CustomProperties;
			// Custom properties were copied earlier. A definition named "LayoutOrder" is removed
			// from the copied set again, and in that case the JSON LayoutOrder is not applied, so
			// the result keeps its existing value.
			GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition layoutOrderProperty = (customPropertyDefinitionCollections == null ? null : customPropertyDefinitionCollections.FirstOrDefault((GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition p) => {
				return p.Name == "LayoutOrder";
			}));
			if (layoutOrderProperty != null)
			{
				builder.result.LayoutOrder = builder.result.LayoutOrder;
				builder.result.CustomProperties.Remove(layoutOrderProperty);
			}
			else
			{
				builder.result.LayoutOrder = report.LayoutOrder;
			}
			return builder.result;
		}
		
		/// <summary>
		/// Converts one JSON section into a model section. Type Body fills the section body and
		/// hangs the header and footer on the section page. Any other type builds a fixed page and
		/// needs report.FixedPage to be present.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.ReportSection CreateModelSection(ReportSection report)
		{
			GrapeCity.ActiveReports.PageReportModel.ReportSection reportSection = new GrapeCity.ActiveReports.PageReportModel.ReportSection()
			{
				Name = report.Name,
				Page = ReportConverter.CreateModelPage(report.Page),
				Width = report.Width,
				DataElementName = report.DataElementName,
				DataElementOutput = report.DataElementOutput,
				Label = report.Label ?? report.DisplayName,
				Visibility = report.Visibility ?? new GrapeCity.ActiveReports.PageReportModel.Visibility()
			};
			if (report.Type == ReportSectionType.Body)
			{
				GrapeCity.ActiveReports.PageReportModel.Body body = new GrapeCity.ActiveReports.PageReportModel.Body();
				System.Nullable<Length> height = report.Body.Height;
				// A missing body height defaults to 2in, as at the report level; report.Body must
				// be present for Body sections.
				body.Height = (height.HasValue ? height.GetValueOrDefault() : (Length)"2in");
				body.Style = report.Body.Style ?? new GrapeCity.ActiveReports.PageReportModel.Style();
				reportSection.Body = body;
				reportSection.Page.PageHeader = ReportConverter.CreatePageHeaderFooter(report.PageHeader);
				reportSection.Page.PageFooter = ReportConverter.CreatePageHeaderFooter(report.PageFooter);
				GrapeCity.ActiveReports.PageReportModel.ReportItemCollection reportItems = reportSection.Body.ReportItems;
				IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> reportItems1 = report.Body.ReportItems;
				reportItems.AddRange(reportItems1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>());
			}
			else
			{
				GrapeCity.ActiveReports.PageReportModel.Body body = new GrapeCity.ActiveReports.PageReportModel.Body();
				System.Nullable<Length> pageHeight = report.Page.PageHeight;
				// The fixed page body takes the page height (11in if unset). Unlike the
				// report-level path, no empty Grouping is substituted here if the converted
				// grouping is null.
				body.Height = (pageHeight.HasValue ? pageHeight.GetValueOrDefault() : (Length)"11in");
				body.Style = new GrapeCity.ActiveReports.PageReportModel.Style();
				reportSection.Body = body;
				GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage = new GrapeCity.ActiveReports.PageReportModel.FixedPage()
				{
					Name = (!string.IsNullOrEmpty(report.FixedPage.Name) ? report.FixedPage.Name : "FixedPage1"),
					DataSetName = report.FixedPage.DataSetName ?? string.Empty,
					Grouping = ReportItemConverter.ConvertGrouping(report.FixedPage.Group),
					DataElementName = report.FixedPage.DataElementName ?? string.Empty
				};
				DataElementOutput? dataElementOutput = report.FixedPage.DataElementOutput;
				fixedPage.DataElementOutput = (dataElementOutput.HasValue ? dataElementOutput.GetValueOrDefault() : ReportDefaults2.DataElementOutput);
				PageCollection pages = fixedPage.Pages;
				IEnumerable<GrapeCity.ActiveReports.PageReportModel.Page> pages1 = report.FixedPage.Pages;
				pages.AddRange<PageCollection, GrapeCity.ActiveReports.PageReportModel.Page>(pages1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.Page>());
				fixedPage.Sorting.AddRange(ReportItemConverter.ConvertSorting(report.FixedPage.SortExpressions));
				fixedPage.Filters.AddRange<System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.Filter>, GrapeCity.ActiveReports.PageReportModel.Filter>(ReportItemConverter.ConvertFilters(report.FixedPage.Filters ?? new GrapeCity.ActiveReports.Rdl.Json.Design.Filter[0]));
				reportSection.Body.ReportItems.Add(fixedPage);
			}
			return reportSection;
		}
		
		/// <summary>
		/// Turns a JSON page into a section page: 8.5in by 11in, "0in" margins, one column and zero
		/// spacing when values are missing.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.ReportSectionPage CreateModelPage(Page page)
		{
		    GrapeCity.ActiveReports.PageReportModel.ReportSectionPage reportSectionPage = new GrapeCity.ActiveReports.PageReportModel.ReportSectionPage();
		    System.Nullable<Length> pageWidth = page.PageWidth;
		    reportSectionPage.PageWidth = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"8.5in");
		    pageWidth = page.PageHeight;
		    reportSectionPage.PageHeight = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"11in");
		    pageWidth = page.LeftMargin;
		    reportSectionPage.LeftMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
		    pageWidth = page.RightMargin;
		    reportSectionPage.RightMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
		    pageWidth = page.TopMargin;
		    reportSectionPage.TopMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
		    pageWidth = page.BottomMargin;
		    reportSectionPage.BottomMargin = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : (Length)"0in");
		    reportSectionPage.Columns = page.Columns.GetValueOrDefault(1);
		    pageWidth = page.ColumnSpacing;
		    reportSectionPage.ColumnSpacing = (pageWidth.HasValue ? pageWidth.GetValueOrDefault() : Length.Zero);
		    // Without an explicit orientation it is inferred from the size. An 11in by 8.5in page
		    // gives Landscape, while equal or taller sizes give Portrait.
		    GrapeCity.ActiveReports.PageReportModel.PaperOrientation? paperOrientation = page.PaperOrientation;
		    if (paperOrientation.HasValue)
		      reportSectionPage.PaperOrientation = page.PaperOrientation.Value;
		    else
		      reportSectionPage.PaperOrientation = reportSectionPage.PageWidth > reportSectionPage.PageHeight ? GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Landscape : GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Portrait;
		    return reportSectionPage;
		}

		
		/// <summary>
		/// Overwrites the settings of an existing model layer, leaving its name alone. Missing
		/// values become: lock false, target device All, transparency 0, visible true, data field
		/// visible true.
		/// </summary>
		private static void UpdateLayer(GrapeCity.ActiveReports.PageReportModel.Layer layer, GrapeCity.ActiveReports.Rdl.Json.Design.Layer jsonLayer)
		{
			layer.DesignerLock = jsonLayer.DesignerLock.GetValueOrDefault();
			layer.TargetDevice = jsonLayer.TargetDevice.GetValueOrDefault(GrapeCity.ActiveReports.PageReportModel.TargetDevices.All);
			layer.DesignerTransparency = jsonLayer.DesignerTransparency.GetValueOrDefault();
			layer.DesignerVisible = jsonLayer.DesignerVisible.GetValueOrDefault(true);
			layer.DesignerDataFieldVisible = jsonLayer.DesignerDataFieldVisible.GetValueOrDefault(true);
		}
		
		/// <summary>
		/// Every field is wrapped as nullable, so the JSON layer always carries explicit values,
		/// defaults included.
		/// </summary>
		private static GrapeCity.ActiveReports.Rdl.Json.Design.Layer CreateLayer(GrapeCity.ActiveReports.PageReportModel.Layer layer)
		{
			return new GrapeCity.ActiveReports.Rdl.Json.Design.Layer()
			{
				DesignerLock = new System.Nullable<bool>(layer.DesignerLock),
				Name = layer.Name,
				TargetDevice = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.TargetDevices>(layer.TargetDevice),
				DesignerTransparency = new System.Nullable<float>(layer.DesignerTransparency),
				DesignerVisible = new System.Nullable<bool>(layer.DesignerVisible),
				DesignerDataFieldVisible = new System.Nullable<bool>(layer.DesignerDataFieldVisible)
			};
		}
		
		/// <summary>
		/// Builds a new model layer with the same defaults as UpdateLayer, taking the name from the
		/// JSON.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.Layer CreateModelLayer(GrapeCity.ActiveReports.Rdl.Json.Design.Layer jsonLayer)
		{
			return new GrapeCity.ActiveReports.PageReportModel.Layer()
			{
				Name = jsonLayer.Name,
				DesignerLock = jsonLayer.DesignerLock.GetValueOrDefault(),
				TargetDevice = jsonLayer.TargetDevice.GetValueOrDefault(GrapeCity.ActiveReports.PageReportModel.TargetDevices.All),
				DesignerTransparency = jsonLayer.DesignerTransparency.GetValueOrDefault(),
				DesignerVisible = jsonLayer.DesignerVisible.GetValueOrDefault(true),
				DesignerDataFieldVisible = jsonLayer.DesignerDataFieldVisible.GetValueOrDefault(true)
			};
		}
		
		/// <summary>
		/// A null or empty slicer collection becomes null rather than an empty array.
		/// </summary>
		private static ReportSlicer[] GetSlicers(ReportSlicersCollection objs)
		{
			if (objs == null || objs.Count == 0)
			{
				return null;
			}
			return objs.ToArray();
		}

		/// <summary>
		/// Copies parameters by index into an array of the same size; objs must be non-null, and an
		/// empty collection gives an empty array.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.ReportParameter[] GetParameters(ReportParameterCollection objs)
		{
			GrapeCity.ActiveReports.PageReportModel.ReportParameter[] reportParameter = new GrapeCity.ActiveReports.PageReportModel.ReportParameter[objs.Count];
			for (int i = 0; i < objs.Count; i++)
			{
				reportParameter[i] = objs[i];
			}
			return reportParameter;
		}

		/// <summary>
		/// Null in, null out. Otherwise the JSON part gets type "pagesection" and the caller's
		/// name.
		/// </summary>
		private static PageSection CreatePageSection(GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter section, string name)
		{
			if (section == null)
			{
				return null;
			}
			return new PageSection()
			{
				Type = "pagesection",
				Name = name,
				Height = section.Height,
				PrintOnFirstPage = section.PrintOnFirstPage,
				PrintOnLastPage = section.PrintOnLastPage,
				Style = section.Style,
				ReportItems = section.ReportItems.ToArray()
			};
		}

		/// <summary>
		/// Null in, null out. Otherwise missing values default to a 0.25in height, printing on the
		/// first and last page, a new Style and no items.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter CreatePageHeaderFooter(PageSection section)
		{
			if (section == null)
			{
				return null;
			}
			GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter pageHeaderFooter = new GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter();
			System.Nullable<Length> height = section.Height;
			pageHeaderFooter.Height = (height.HasValue ? height.GetValueOrDefault() : (Length)"0.25in");
			pageHeaderFooter.PrintOnFirstPage = section.PrintOnFirstPage.GetValueOrDefault(true);
			pageHeaderFooter.PrintOnLastPage = section.PrintOnLastPage.GetValueOrDefault(true);
			pageHeaderFooter.Style = section.Style ?? new GrapeCity.ActiveReports.PageReportModel.Style();
			GrapeCity.ActiveReports.PageReportModel.ReportItemCollection reportItems = pageHeaderFooter.ReportItems;
			IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> reportItems1 = section.ReportItems;
			reportItems.AddRange(reportItems1 ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>());
			return pageHeaderFooter;
		}

		/// <summary>
		/// Holds the source report for the model-to-JSON conversion, so section conversion inside
		/// the query can pass it along.
		/// </summary>
		private sealed class SectionConverterContext
		{
			public GrapeCity.ActiveReports.PageReportModel.Report report;
			public SectionConverterContext()
			{
			}

			internal ReportSection ConvertSection(GrapeCity.ActiveReports.PageReportModel.ReportSection section)
			{
				return ReportConverter.CreateSection(this.report, section);
			}
		}

		/// <summary>
		/// Holds the model report being built; the localization lambdas reach the result through
		/// this object.
		/// </summary>
		private sealed class ReportBuilder
		{
			public GrapeCity.ActiveReports.PageReportModel.Report result;
			public ReportBuilder()
			{
			}
		}
	}
}
