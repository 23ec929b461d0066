/*
 * Maps each report model type to the attributes that tie it to the designer. Each entry holds a
 * DesignerAttribute naming its IDesigner class and a ToolboxItemAttribute saying whether the type
 * is offered as a toolbox item; toolbox entries also carry a GuidAttribute. Report items such as
 * text boxes, check boxes, images, lines, charts, lists, tables, tablixes, matrices, maps and
 * subreports are toolbox items. Structural parts such as the body, page header and footer, report
 * sections, fixed pages, part items and the report itself are not. The table is built once, when
 * the static class is first touched, and is exposed only through a read-only interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Holds no state beyond the static table. The dictionary is filled by a collection
	/// initializer, which calls Add for each entry, so a type listed twice throws during type
	/// initialization. The first access to the class would then fail with
	/// TypeInitializationException.
	/// </summary>
	internal static class ComponentsDesigners
	{
		/// <summary>
		/// Every entry with ToolboxItemAttribute(true) also carries a GuidAttribute, and every
		/// entry with false omits one. Two chart definition types both map to DvChartDesigner,
		/// given as an assembly-qualified name string, so that DesignerAttribute holds the name
		/// rather than the Type object. The PageReportModel chart uses ChartDesigner, and Container
		/// uses RectangleDesigner. Keys are matched as exact types, so a lookup with a derived type
		/// finds no entry.
		/// </summary>
		internal static readonly IReadOnlyDictionary<Type, Attribute[]> Attributes = new Dictionary<Type, Attribute[]>
		{
			{ typeof(OverflowPlaceHolder), new Attribute[]{
				new DesignerAttribute(typeof(OverflowPlaceHolderDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("C71EE87B-52EF-4825-B9E1-4167B7E3D62C")
			} },
			{ typeof(TextBox), new Attribute[]{
				new DesignerAttribute(typeof(TextBoxDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("592AA1C1-2107-4ac7-8BEA-CE66F095127E")
			} },
			{ typeof(CheckBox), new Attribute[]{
				new DesignerAttribute(typeof(CheckBoxDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("ff30d263-e117-49c2-bc50-4182622f7348")
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Chart), new Attribute[]{
				new DesignerAttribute(typeof(ChartDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("9E0C6736-C8F1-405d-8B75-8379FA1E4616")
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.DV.Chart), new Attribute[]{
				new DesignerAttribute(typeof(DvChartDesigner).AssemblyQualifiedName, typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("453F5A5C-7A2E-4155-BB94-E424A13C31CA")
			} },
			{ typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), new Attribute[]{
				new DesignerAttribute(typeof(DvChartDesigner).AssemblyQualifiedName, typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Container), new Attribute[]{
				new DesignerAttribute(typeof(RectangleDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("3494A278-8EA0-4865-A20B-38F0A5A57C96")
			} },
			{ typeof(Image), new Attribute[]{
				new DesignerAttribute(typeof(ImageDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("10D9A4E6-C63B-446f-A425-315D96CDCDF0")
			} },
			{ typeof(Line), new Attribute[]{
				new DesignerAttribute(typeof(LineDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("CAB14F40-A317-4ee1-A5AF-71A9CFD3363C")
			} },
			{ typeof(List), new Attribute[]{
				new DesignerAttribute(typeof(ListDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("EA68A8E3-585C-4b67-8ED7-A9D19D500369")
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Map), new Attribute[]{
				new DesignerAttribute(typeof(MapDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("C71EE87B-52EF-4825-B9E1-4167B7E3D63C")
			} },
			{ typeof(Shape), new Attribute[]{
				new DesignerAttribute(typeof(ShapeDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("B882FB7F-A6F0-400e-B8AF-5454A672F777")
			} },
			{ typeof(Subreport), new Attribute[]{
				new DesignerAttribute(typeof(SubreportDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("710B3EB6-0933-4098-9382-E405A297D811")
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Table), new Attribute[]{
				new DesignerAttribute(typeof(TableDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("62973262-00FD-4c70-B467-49340866D2E2")
			} },
			{ typeof(TableOfContents), new Attribute[]{
				new DesignerAttribute(typeof(TocDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("E1E8F2E8-E41C-431D-BDBB-75F4EF32BB6E")
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Tablix), new Attribute[]{
				new DesignerAttribute(typeof(TablixDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("59129545-0638-417B-B8B3-261A11213585")
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Matrix), new Attribute[]{
				new DesignerAttribute(typeof(MatrixDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(true),
				new GuidAttribute("4F375A6C-1356-40ee-827A-D57C8695B438")
			} },
			{ typeof(PageHeaderFooter), new Attribute[]{
				new DesignerAttribute(typeof(HeaderFooterDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(Body), new Attribute[]{
				new DesignerAttribute(typeof(BodyDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(CustomReportItem), new Attribute[]{
				new DesignerAttribute(typeof(CustomReportItemDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.FixedPage), new Attribute[]{
				new DesignerAttribute(typeof(FixedPageDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(ReportSection), new Attribute[]{
				new DesignerAttribute(typeof(ReportSectionDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(GrapeCity.ActiveReports.PageReportModel.Report), new Attribute[]{
				new DesignerAttribute(typeof(ReportDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
			{ typeof(PartItem), new Attribute[]{
				new DesignerAttribute(typeof(PartItemDesigner), typeof(IDesigner)),
				new ToolboxItemAttribute(false)
			} },
		};
	}
}
