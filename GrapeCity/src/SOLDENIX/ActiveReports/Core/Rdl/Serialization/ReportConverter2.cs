/*
 * Converts a page report model to and from its JSON design form. Export builds a
 * Json.Design.Report from a Report, and import rebuilds a Report from it, filling gaps with
 * defaults such as an 8.5in × 11in page and 0in margins. Both directions follow the same split. If
 * the report has any ReportSections, pages, bodies, headers and footers live in each section;
 * otherwise they sit at report level. A FixedPage found in a body is lifted out into its own
 * FixedPage on export and put back into the body as a report item on import.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade;
using GrapeCity.Enterprise.Data.Expressions;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Json = GrapeCity.ActiveReports.Rdl.Json;
	using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

	internal static class ReportConverter2
	{
		/// <summary>
		/// Export direction. An empty report name becomes "Report". The entries returned by
		/// ReportExtensions2.TransformReportItems are stored as TransformationInfo.
		/// </summary>
		public static Json.Design.Report ConvertReport(Report report)
		{
			// True as soon as one section exists. In that case report-level Page, Body, PageHeader
			// and PageFooter are left unset, and each section carries its own.
			bool hasMultipleReportSections = report.ReportSections.Count > 0;
			// Only the first FixedPage among the body's items is used. When one is found, the body
			// itself is not exported (see the else branch below).
			FixedPage fixedPage = report.Body?.ReportItems.OfType<FixedPage>().FirstOrDefault();
			TransformationInfoEntry[] transformationInfoEntries = ReportExtensions2.TransformReportItems(report);

			var convertedReport = new Json.Design.Report
			{
				Name = string.IsNullOrEmpty(report.Name) ? nameof(Report) : report.Name,
				Description = report.Description,
				Author = report.Author,
				Language = report.Language,
				DataElementName = report.DataElementName,
				DataElementStyle = report.DataElementStyle,
				StartPageNumber = report.StartPageNumber,
				DataSources = report.DataSources.ToArray(),
				DataSets = report.DataSets.Cast<DataSet>().ToArray(),
				DocumentMap = new Json.Design.DocumentMap
				{
					Source = report.DocumentMap.Source,
					NumberingStyle = report.DocumentMap.NumberingStyle,
					Levels = report.DocumentMap.Levels.Select(level => (NumberingStyle?)level.NumberingStyle).ToArray()
				},
				Width = report.Width,
				ReportParameters = ConvertReportParameters(report.ReportParameters),
				ReportSlicers = ConvertReportSlicers(report.ReportSlicers),
				Code = report.Code,
				Classes = report.Classes.ToArray(),
				CodeModules = report.CodeModules.Cast<string>().ToArray(),
				ConsumeContainerWhitespace = report.ConsumeContainerWhitespace,
				LocalizationResources = report.LocalizationResources.Select(locRes =>
						new Json.Design.LocalizationResource
						{
							Language = locRes.Key,
							Data = locRes.Value.Data.Select(kv => new Json.Design.LocalizationItem
							{
								Name = kv.Key, Value = kv.Value
							}).ToArray()
						})
					.ToArray(),
				TransformationInfo = transformationInfoEntries,
				ThemeUri = report.ThemeUri,
				Themes = report.Themes.Cast<string>().ToArray(),
				LayoutOrder = report.LayoutOrder,
				ReportSections = report.ReportSections.Select(section => ConvertReportSection(report, section)).ToArray(),
				CollateBy = report.CollateBy,
				ReportParts = report.ReportParts?.ToArray(),
				Libraries = report.Libraries?.ToArray()
			};

			// Single-layout path. An invalid page width, height or column spacing is replaced with
			// 8.5in, 11in or 0.5in. A margin that prints as "0in" is written as null so the JSON
			// omits it, and import turns a null margin back into 0in. Body.Columns is stored on
			// the Page, which is where import reads it back from.
			if (!hasMultipleReportSections)
			{
				// page configuration
				convertedReport.Page = new Json.Design.Page
				{
					PageWidth = report.PageWidth.IsValid ? report.PageWidth : (Length)"8.5in",
					PageHeight = report.PageHeight.IsValid ? report.PageHeight : (Length)"11in",
					LeftMargin = report.LeftMargin.ToString() != "0in" ? report.LeftMargin : null,
					RightMargin = report.RightMargin.ToString() != "0in" ? report.RightMargin : null,
					TopMargin = report.TopMargin.ToString() != "0in" ? report.TopMargin : null,
					BottomMargin = report.BottomMargin.ToString() != "0in" ? report.BottomMargin : null,
					Columns = report.Body.Columns,
					ColumnSpacing = report.Body.ColumnSpacing.IsValid ? report.Body.ColumnSpacing : (Length)"0.5in"
				};

				if (fixedPage == null)
				{
					// The enum's default value is written as null so it is omitted. On import, a
					// null orientation leaves the new Report's own value in place.
					convertedReport.Page.PaperOrientation = report.PaperOrientation == default
						? null
						: (PaperOrientation?)report.PaperOrientation;

					// The fixed names "PageHeader" and "PageFooter" are given here. Section export
					// prefixes them with the section name.
					convertedReport.PageHeader = ConvertPageHeaderFooter(report.PageHeader, nameof(Report.PageHeader));
					convertedReport.PageFooter = ConvertPageHeaderFooter(report.PageFooter, nameof(Report.PageFooter));
					convertedReport.Body = new Json.Design.BodySection
					{
						Height = report.Body.Height,
						Type = "section",
						Name = nameof(Report.Body),
						ReportItems = report.Body.ReportItems.ToArray(),
						Style = report.Body.Style
					};
				}
				else
				{
					// With a fixed page, no Body section is written and the fixed page's Pages
					// carry the content. Grouping, sorting and filters go through
					// ReportModelConverter.
					convertedReport.Body = null;

					// move fixedpage to report level
					convertedReport.FixedPage = new Json.Design.FixedPage()
					{
						DataSetName = fixedPage.DataSetName,
						Group = ReportModelConverter.ConvertGrouping(fixedPage.Grouping),
						SortExpressions = ReportModelConverter.ConvertSorting(fixedPage.Sorting),
						Filters = ReportModelConverter.ConvertFilters(fixedPage.Filters),
						DataElementName = fixedPage.DataElementName,
						DataElementOutput = fixedPage.DataElementOutput,
						Pages = fixedPage.Pages.ToArray()
					};
				}
			}
			else
			{
				// Sections supply their own pages, so there is no report-level page.
				convertedReport.Page = null;
			}

			// Custom properties are passed through as the same collection, not copied into an
			// array.
			convertedReport.CustomProperties = report.CustomProperties;

			var embeddedImages = new List<EmbeddedImage>();
			for (int i = 0; i < report.EmbeddedImages.Count; i++)
			{
				// This modifies the source report's images in place: every "\r\n" is removed from
				// ImageData, so "AB\r\nCD" becomes "ABCD". The input model changes as a side
				// effect of exporting it.
				report.EmbeddedImages[i].ImageData = report.EmbeddedImages[i].ImageData.Replace("\r\n", "");
				embeddedImages.Add(report.EmbeddedImages[i]);
			}
			convertedReport.EmbeddedImages = embeddedImages.ToArray();

			// The method group resolves to the ConvertLayer(Layer) overload, which returns a
			// Json.Design.Layer.
			convertedReport.Layers = report.Layers.Select(ConvertLayer).ToArray();
			return convertedReport;
		}

		/// <summary>
		/// Exports one section. Its Type is FixedPage when the body holds a FixedPage and Section
		/// otherwise, and only the matching content is written. Body, header and footer names get
		/// the section name as a prefix. For example, section "Section1" gives "Section1_Body",
		/// "Section1_PageHeader" and "Section1_PageFooter", which keeps names distinct across
		/// sections.
		/// </summary>
		private static Json.Design.ReportSection ConvertReportSection(Report report, PageReportModel.ReportSection section)
		{
			var fixedPage = section.Body.ReportItems.OfType<FixedPage>().FirstOrDefault();
			var convertedSection = new Json.Design.ReportSection
			{
				Type = fixedPage == null ? Json.Design.ReportSectionType.Section : Json.Design.ReportSectionType.FixedPage,
				Page = ConvertSectionPage(section.Page),
				Width = section.Width,
				DataElementName = section.DataElementName,
				DataElementOutput = section.DataElementOutput,
				Name = section.Name,
				Label = section.Label,
				Visibility = section.Visibility
			};

			if (fixedPage == null)
			{
				// Headers and footers come from section.Page, not from the section itself,
				// mirroring import, which puts them back on Page.
				convertedSection.Body = ConvertBody(section.Body);
				convertedSection.PageHeader = ConvertPageHeaderFooter(section.Page.PageHeader, nameof(Report.PageHeader));
				convertedSection.PageFooter = ConvertPageHeaderFooter(section.Page.PageFooter, nameof(Report.PageFooter));

				if (convertedSection.Body != null)
				{
					convertedSection.Body.Name = section.Name + "_" + convertedSection.Body.Name;
				}

				if (convertedSection.PageHeader != null)
				{
					convertedSection.PageHeader.Name = section.Name + "_" + convertedSection.PageHeader.Name;
				}

				if (convertedSection.PageFooter != null)
				{
					convertedSection.PageFooter.Name = section.Name + "_" + convertedSection.PageFooter.Name;
				}
			}
			else
			{
				convertedSection.FixedPage = new Json.Design.FixedPage()
				{
					DataSetName = fixedPage.DataSetName,
					Group = ReportModelConverter.ConvertGrouping(fixedPage.Grouping),
					SortExpressions = ReportModelConverter.ConvertSorting(fixedPage.Sorting),
					Filters = ReportModelConverter.ConvertFilters(fixedPage.Filters),
					DataElementName = fixedPage.DataElementName,
					DataElementOutput = fixedPage.DataElementOutput,
					Pages = fixedPage.Pages.ToArray()
				};
			}

			return convertedSection;
		}

		/// <summary>
		/// Builds the same "section"-typed body shape that the single-layout path of ConvertReport
		/// builds inline, always named "Body".
		/// </summary>
		private static Json.Design.BodySection ConvertBody(Body body)
			=> new Json.Design.BodySection
			{
				Height = body.Height,
				Type = "section",
				Name = nameof(Report.Body),
				ReportItems = body.ReportItems.ToArray(),
				Style = body.Style
			};

		/// <summary>
		/// Uses the same size, margin and column-spacing fallbacks as report-level export.
		/// PaperOrientation is copied as-is here, including its default value.
		/// </summary>
		private static Json.Design.Page ConvertSectionPage(ReportSectionPage page)
			=> new Json.Design.Page()
			{
				PaperOrientation = page.PaperOrientation,
				PageWidth = page.PageWidth.IsValid ? page.PageWidth : (Length)"8.5in",
				PageHeight = page.PageHeight.IsValid ? page.PageHeight : (Length)"11in",
				LeftMargin = page.LeftMargin.ToString() != "0in" ? page.LeftMargin : null,
				RightMargin = page.RightMargin.ToString() != "0in" ? page.RightMargin : null,
				TopMargin = page.TopMargin.ToString() != "0in" ? page.TopMargin : null,
				BottomMargin = page.BottomMargin.ToString() != "0in" ? page.BottomMargin : null,
				Columns = page.Columns,
				ColumnSpacing = page.ColumnSpacing.IsValid ? page.ColumnSpacing : (Length)"0.5in"
			};

		/// <summary>
		/// Import direction. Null strings become empty strings or library defaults from
		/// ReportDefaults2. Collections are filled only from non-null arrays.
		/// </summary>
		public static Report ConvertReport(Json.Design.Report report)
		{
			// The null-conditional comparison is false when ReportSections is null, so a missing
			// array is treated as a single-layout report.
			bool hasMultipleReportSections = report.ReportSections?.Length > 0;
			Json.Design.BodySection body = report.Body;

			var result = new Report
			{
				Name = report.Name,
				Description = report.Description ?? string.Empty,
				Author = report.Author ?? string.Empty,
				Language = report.Language ?? ExpressionInfo.EmptyString,
				DataElementName = report.DataElementName ?? "Report",
				DataElementStyle = report.DataElementStyle ?? ChartDefaults.ReportDataElementStyle,
				Code = report.Code ?? string.Empty,
				ConsumeContainerWhitespace = report.ConsumeContainerWhitespace ?? ChartDefaults.ConsumeWhiteSpace,
				CollateBy = report.CollateBy ?? ChartDefaults.CollateBy
			};

			if (hasMultipleReportSections)
			{
				foreach (Json.Design.ReportSection section in report.ReportSections)
					result.ReportSections.Add(ConvertReportSection(section));

				// ReportParts are imported only when sections exist, while Libraries below are
				// imported in either layout.
				if (report.ReportParts != null)
				{
					result.ReportParts = new ReportPartsCollection();
					result.ReportParts.AddRange(report.ReportParts);
				}
			}

			if (report.Libraries != null)
			{
				result.Libraries = new LibrariesCollection();
				result.Libraries.AddRange(report.Libraries);
			}

			if (report.DocumentMap != null)
			{
				// A missing map style or source uses ReportDefaults2. Any null level entry becomes
				// a level with LevelNumberingStyle.
				result.DocumentMap.NumberingStyle = report.DocumentMap.NumberingStyle ?? ChartDefaults.NumberingStyle;
				result.DocumentMap.Source = report.DocumentMap.Source ?? ChartDefaults.DocumentMapSource;
				if (report.DocumentMap.Levels != null)
					result.DocumentMap.Levels.AddRange(report.DocumentMap.Levels.Select(
						level => new DocumentMapLevel
						{
							NumberingStyle = level ?? ChartDefaults.LevelNumberingStyle,
						}));
			}

			// Clears whatever the new Report starts with, so only the JSON's images remain, in
			// their original order.
			result.EmbeddedImages.Clear();
			if (report.EmbeddedImages != null)
				foreach (var image in report.EmbeddedImages)
				{
					result.EmbeddedImages.Add(image);
				}

			if (report.Themes != null)
				result.Themes.AddRange(report.Themes);

			if (!string.IsNullOrEmpty(report.ThemeUri))
				result.ThemeUri = report.ThemeUri;

			// A missing start page number means numbering starts at 1.
			result.StartPageNumber = report.StartPageNumber.GetValueOrDefault(1);

			result.DataSources.AddRange(report.DataSources ?? Enumerable.Empty<DataSource>());

			if (report.DataSets != null)
				foreach (var dataSet in report.DataSets)
				{
					result.DataSets.Add(dataSet);
				}

			result.CustomProperties.AddRange(report.CustomProperties ?? Enumerable.Empty<CustomPropertyDefinition>());
			result.ReportParameters.AddRange(report.ReportParameters ?? Enumerable.Empty<ReportParameter>());
			result.ReportSlicers.AddRange(report.ReportSlicers ?? Enumerable.Empty<ReportSlicer>());

			// In this layout report.Page is dereferenced without a null check, and without a fixed
			// page so is report.Body. Both must be present for single-layout JSON.
			if (!hasMultipleReportSections)
			{
				result.Width = report.Width ?? (Length)"6.5in";
				result.PageHeader = ConvertPageHeaderFooter(report.PageHeader);
				result.PageFooter = ConvertPageHeaderFooter(report.PageFooter);
				Json.Design.Page page = report.Page;
				// Orientation is set only when given. Section import instead infers it from width
				// and height.
				if (page.PaperOrientation.HasValue)
					result.PaperOrientation = page.PaperOrientation.Value;
				result.PageWidth = page.PageWidth ?? (Length)"8.5in";
				result.PageHeight = page.PageHeight ?? (Length)"11in";
				result.LeftMargin = page.LeftMargin ?? (Length)"0in";
				result.RightMargin = page.RightMargin ?? (Length)"0in";
				result.TopMargin = page.TopMargin ?? (Length)"0in";
				result.BottomMargin = page.BottomMargin ?? (Length)"0in";

				if (report.FixedPage == null)
				{
					// Columns and column spacing are read from Page, where export stored them.
					// Missing values give 1 column and Length.Zero spacing, not the 0.5in that
					// export substitutes.
					result.Body = new Body
					{
						Height = body.Height ?? (Length)"2in",
						Style = body.Style ?? new Style(),
						Columns = page.Columns.GetValueOrDefault(1),
						ColumnSpacing = page.ColumnSpacing ?? Length.Zero
					};
					result.Body.ReportItems.AddRange(body.ReportItems ?? Enumerable.Empty<ReportItem>());
				}
				else
				{
					// The fixed page is placed back into a body whose height equals the page
					// height (11in if unset), and the body has an empty style.
					result.Body = new Body
					{
						Height = page.PageHeight ?? (Length)"11in",
						Style = new Style()
					};

					// A nameless fixed page is called "FixedPage1". A null grouping falls back to
					// a new Grouping, and null filters become an empty array before conversion.
					var fixedPage = new FixedPage()
					{
						Name = !string.IsNullOrEmpty(report.FixedPage.Name) ? report.FixedPage.Name : "FixedPage1",
						DataSetName = report.FixedPage.DataSetName ?? string.Empty,
						Grouping = ReportModelConverter.ConvertGrouping(report.FixedPage.Group) ?? new Grouping(),
						DataElementName = report.FixedPage.DataElementName ?? string.Empty,
						DataElementOutput = report.FixedPage.DataElementOutput ?? ChartDefaults.DataElementOutput
					};

					fixedPage.Pages.AddRange(report.FixedPage.Pages ?? Enumerable.Empty<Page>());

					fixedPage.Sorting.AddRange(ReportModelConverter.ConvertSorting(report.FixedPage.SortExpressions));

					fixedPage.Filters.AddRange(ReportModelConverter.ConvertFilters(report.FixedPage.Filters ?? new Json.Design.Filter[0]));

					result.Body.ReportItems.Add(fixedPage);
				}
			}

			// A layer named "default" is not added. Its settings are copied onto the Report's
			// existing DefaultLayer through the void overload. All other layers are added as new
			// ones, so [default, L1] updates DefaultLayer and adds only L1.
			if (report.Layers != null)
			{
				ICollection<Json.Design.Layer> layers = report.Layers.ToList();

				var defaultLayer = report.Layers.FirstOrDefault(layer => layer.Name == "default");
				if (defaultLayer != null)
				{
					ConvertLayer(result.Layers.DefaultLayer, defaultLayer);
					layers.Remove(defaultLayer);
				}

				result.Layers.AddRange(layers.Select(ConvertLayer).ToArray());
			}

			// Resources with no data entries are skipped. For the rest, the collection's language
			// indexer supplies the entry, and each name/value pair is added to it.
			report.LocalizationResources?.ForEach(locRes =>
			{
				if (locRes.Data.Length == 0)
					return;

				var locResource = result.LocalizationResources[locRes.Language];
				locRes.Data.ForEach(d => locResource.AddResourceValue(d.Name, d.Value));
			});

			if (report.Classes != null && report.Classes.Length > 0)
				result.Classes.AddRange(report.Classes);

			if (report.CodeModules != null && report.CodeModules.Length > 0)
				result.CodeModules.AddRange(report.CodeModules);

			// When a custom property named "LayoutOrder" exists, report.LayoutOrder is not applied
			// and the Report keeps its own value. That property is also removed from the imported
			// custom properties, so it does not survive as an ordinary property.
			var layoutOrderCustomProperty = report.CustomProperties?.FirstOrDefault(prop => prop.Name == "LayoutOrder");

			if (layoutOrderCustomProperty == null)
			{
				result.LayoutOrder = report.LayoutOrder;
			}
			else
			{
				result.LayoutOrder = result.LayoutOrder;
				result.CustomProperties.Remove(layoutOrderCustomProperty);
			}

			return result;
		}

		/// <summary>
		/// Imports one section. Label falls back to DisplayName, and a missing Visibility becomes a
		/// new one. For Section type, section.Body must be present. For any other type,
		/// section.FixedPage and section.Page must be present.
		/// </summary>
		private static PageReportModel.ReportSection ConvertReportSection(Json.Design.ReportSection section)
		{
			var pageReportSection = new PageReportModel.ReportSection
			{
				Name = section.Name,
				Page = ConvertReportSectionPage(section.Page),
				Width = section.Width,
				DataElementName = section.DataElementName,
				DataElementOutput = section.DataElementOutput,
				Label = section.Label ?? section.DisplayName,
				Visibility = section.Visibility ?? new Visibility()
			};

			if (section.Type == Json.Design.ReportSectionType.Section)
			{
				pageReportSection.Body = new Body
				{
					Height = section.Body.Height ?? (Length)"2in",
					Style = section.Body.Style ?? new Style()
				};
				// Headers and footers are attached to the section's Page, which
				// ConvertReportSectionPage has already created above.
				pageReportSection.Page.PageHeader = ConvertPageHeaderFooter(section.PageHeader);
				pageReportSection.Page.PageFooter = ConvertPageHeaderFooter(section.PageFooter);
				pageReportSection.Body.ReportItems.AddRange(section.Body.ReportItems ?? Enumerable.Empty<ReportItem>());
			}
			else
			{
				// As at report level, the fixed page goes into a body whose height is the page
				// height. Here a null grouping is passed through without a fallback.
				pageReportSection.Body = new Body
				{
					Height = section.Page.PageHeight ?? (Length)"11in",
					Style = new Style()
				};

				var fixedPage = new FixedPage()
				{
					Name = !string.IsNullOrEmpty(section.FixedPage.Name) ? section.FixedPage.Name : "FixedPage1",
					DataSetName = section.FixedPage.DataSetName ?? string.Empty,
					Grouping = ReportModelConverter.ConvertGrouping(section.FixedPage.Group),
					DataElementName = section.FixedPage.DataElementName ?? string.Empty,
					DataElementOutput = section.FixedPage.DataElementOutput ?? ChartDefaults.DataElementOutput
				};

				fixedPage.Pages.AddRange(section.FixedPage.Pages ?? Enumerable.Empty<Page>());

				fixedPage.Sorting.AddRange(ReportModelConverter.ConvertSorting(section.FixedPage.SortExpressions));

				fixedPage.Filters.AddRange(ReportModelConverter.ConvertFilters(section.FixedPage.Filters ?? new Json.Design.Filter[0]));

				pageReportSection.Body.ReportItems.Add(fixedPage);
			}

			return pageReportSection;
		}

		/// <summary>
		/// Builds a section page with the same fallbacks as report-level import: 8.5in × 11in, 0in
		/// margins, 1 column and zero spacing. A missing orientation is inferred from the final
		/// size. For example, width 11in and height 8.5in gives Landscape, while equal or taller
		/// pages give Portrait.
		/// </summary>
		private static ReportSectionPage ConvertReportSectionPage(Json.Design.Page page)
		{
			var result = new ReportSectionPage()
			{
				PageWidth = page.PageWidth ?? (Length)"8.5in",
				PageHeight = page.PageHeight ?? (Length)"11in",
				LeftMargin = page.LeftMargin ?? (Length)"0in",
				RightMargin = page.RightMargin ?? (Length)"0in",
				TopMargin = page.TopMargin ?? (Length)"0in",
				BottomMargin = page.BottomMargin ?? (Length)"0in",
				Columns = page.Columns.GetValueOrDefault(1),
				ColumnSpacing = page.ColumnSpacing ?? Length.Zero
			};

			if (page.PaperOrientation.HasValue)
				result.PaperOrientation = page.PaperOrientation.Value;
			else
				result.PaperOrientation = result.PageWidth > result.PageHeight
					? PaperOrientation.Landscape
					: PaperOrientation.Portrait;

			return result;
		}

		/// <summary>
		/// Updates an existing layer in place and leaves its Name untouched. Missing flags become
		/// false, transparency takes the type's default, TargetDevice becomes All, and both
		/// visibility flags become true.
		/// </summary>
		private static void ConvertLayer(Layer result, Json.Design.Layer source)
		{
			result.DesignerLock = source.DesignerLock.GetValueOrDefault();
			result.TargetDevice = source.TargetDevice.GetValueOrDefault(TargetDevices.All);
			result.DesignerTransparency = source.DesignerTransparency.GetValueOrDefault();
			result.DesignerVisible = source.DesignerVisible.GetValueOrDefault(true);
			result.DesignerDataFieldVisible = source.DesignerDataFieldVisible.GetValueOrDefault(true);
		}

		/// <summary>
		/// Export counterpart used by the Select in ConvertReport. It copies every layer setting,
		/// including the name.
		/// </summary>
		private static Json.Design.Layer ConvertLayer(Layer source)
		{
			return new Json.Design.Layer()
			{
				DesignerLock = source.DesignerLock,
				Name = source.Name,
				TargetDevice = source.TargetDevice,
				DesignerTransparency = source.DesignerTransparency,
				DesignerVisible = source.DesignerVisible,
				DesignerDataFieldVisible = source.DesignerDataFieldVisible
			};
		}

		/// <summary>
		/// Creates a new layer with the JSON name and the same fallbacks as the in-place overload
		/// above.
		/// </summary>
		private static Layer ConvertLayer(Json.Design.Layer source)
		{
			return new Layer()
			{
				Name = source.Name,
				DesignerLock = source.DesignerLock.GetValueOrDefault(),
				TargetDevice = source.TargetDevice.GetValueOrDefault(TargetDevices.All),
				DesignerTransparency = source.DesignerTransparency.GetValueOrDefault(),
				DesignerVisible = source.DesignerVisible.GetValueOrDefault(true),
				DesignerDataFieldVisible = source.DesignerDataFieldVisible.GetValueOrDefault(true)
			};
		}

		/// <summary>
		/// A null or empty slicer collection becomes null, so the JSON omits slicers entirely.
		/// </summary>
		private static ReportSlicer[] ConvertReportSlicers(ReportSlicersCollection sourceSlicersCollection)
		{
			if (sourceSlicersCollection == null || sourceSlicersCollection.Count <= 0)
			{
				return null;
			}
			
			return sourceSlicersCollection.ToArray();
		}

		/// <summary>
		/// Copies the parameters by index into a new array. An empty collection gives an empty
		/// array rather than null, unlike slicers.
		/// </summary>
		private static ReportParameter[] ConvertReportParameters(ReportParameterCollection reportParameterCollection)
		{
			var reportParameters = new ReportParameter[reportParameterCollection.Count];
			for (var i = 0; i < reportParameterCollection.Count; i++)
				reportParameters[i] = reportParameterCollection[i];
			return reportParameters;
		}

		/// <summary>
		/// Returns null for a missing header or footer so the JSON omits it. The caller supplies
		/// the name, and the type tag is always "pagesection".
		/// </summary>
		private static Json.Design.PageSection ConvertPageHeaderFooter(PageHeaderFooter source, string name)
		{
			if (source == null)
				return null;

			return new Json.Design.PageSection
			{
				Type = "pagesection",
				Name = name,
				Height = source.Height,
				PrintOnFirstPage = source.PrintOnFirstPage,
				PrintOnLastPage = source.PrintOnLastPage,
				Style = source.Style,
				ReportItems = source.ReportItems.ToArray()
			};
		}

		/// <summary>
		/// A missing height becomes 0.25in and a missing style becomes new. Printing on the first
		/// and last page defaults to true when unspecified.
		/// </summary>
		private static PageHeaderFooter ConvertPageHeaderFooter(Json.Design.PageSection source)
		{
			if (source == null)
				return null;

			var result = new PageHeaderFooter
			{
				Height = source.Height ?? (Length)"0.25in",
				PrintOnFirstPage = source.PrintOnFirstPage.GetValueOrDefault(true),
				PrintOnLastPage = source.PrintOnLastPage.GetValueOrDefault(true),
				Style = source.Style ?? new Style()
			};
			result.ReportItems.AddRange(source.ReportItems ?? Enumerable.Empty<ReportItem>());
			return result;
		}
	}
}
