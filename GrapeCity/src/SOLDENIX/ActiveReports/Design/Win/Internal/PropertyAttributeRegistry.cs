/*
 * Builds a static table of design-time attributes (type converters, UI editors, default values,
 * length units and expression base types), keyed by component type and property name, and hands
 * them out through CreateAttributes. The static constructor fills the table once through
 * Initialize, which uses centimetres or inches according to the designer culture service; some
 * properties are fixed to "pt" whatever the culture. Every registration ends in
 * AddPropertyAttribute, which appends to the array stored under its (type, name) key, so repeated
 * registrations build up in call order. AddTypeConverter adds extra attributes based on its
 * arguments, such as an editor chosen from the converter type. CreateAttributes tries the exact
 * key first, then a fixed list of base types, and never returns null.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Descriptors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Design;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using Pdf417Type = GrapeCity.ActiveReports.Rendering.Components.Barcode.Pdf417Type;
using BarCodeCaptionPosition = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;
using DvChart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
using TableRow = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow;
using TableColumn = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableColumn;
using MatrixRow = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixRow;
using MatrixColumn = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixColumn;
using BarcodeConstants = GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants;
using MicroQRVersion = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.MicroQRVersion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;

	/// <summary>
	/// All of its own members are static. The table is filled by the static constructor before any
	/// member is first used.
	/// </summary>
	internal sealed class PropertyAttributeRegistry
	{
		/// <summary>
		/// This is only a starting size. Hashtable grows on its own, so going past it costs a
		/// rehash, not a failure.
		/// </summary>
		private const int DEFAULTCAPACITY = 200;

		/// <summary>
		/// Maps PropertyKey to Attribute[]. Only AddPropertyAttribute writes to it, and each add
		/// stores a fresh array rather than changing the old one in place.
		/// </summary>
		static readonly Hashtable AttributeTable;
		/// <summary>
		/// Composite key of component type and property name. Equality is exact on both parts, so a
		/// key for a base type never matches a derived type. CreateAttributes makes its own
		/// fallback lookups for that reason.
		/// </summary>
		private sealed class PropertyKey
		{
			private readonly string propertyName;
			private readonly Type componentType;

			/// <summary>
			/// Both arguments must be non-null, because GetHashCode dereferences each of them and
			/// Hashtable calls it on every lookup and store.
			/// </summary>
			public PropertyKey(Type componentType, string propertyName)
			{
				this.componentType = componentType;
				this.propertyName = propertyName;
			}

			/// <summary>
			/// XOR of the two hashes. Equal keys always give equal hashes because Equals compares
			/// the same two parts, and Equals sorts out collisions between different keys.
			/// </summary>
			public override int GetHashCode()
			{
				return this.propertyName.GetHashCode() ^ this.componentType.GetHashCode();
			}

			/// <summary>
			/// Any object that is not a PropertyKey, including null, compares unequal. Hashtable
			/// calls this override, not the private overload, when it probes.
			/// </summary>
			public override bool Equals(object obj)
			{
				return obj is PropertyKey && Equals((PropertyKey)obj);
			}

			/// <summary>
			/// Names are compared ordinally, so matching is case-sensitive and does not depend on
			/// culture: "Value" and "value" are different keys. Types must be the same Type;
			/// inheritance does not count here.
			/// </summary>
			private bool Equals(PropertyKey other)
			{
				if (other == null)
				{
					return false;
				}

				return string.CompareOrdinal(other.propertyName, this.propertyName) == 0 && this.componentType.Equals(other.componentType);
			}
		} //class PropertyKey

		/// <summary>
		/// Runs once, on first use of the class. If GlobalServices has no DesignerCultureService at
		/// that moment, Initialize is skipped and the table stays empty, so CreateAttributes
		/// returns empty arrays for every query.
		/// </summary>
		static PropertyAttributeRegistry()
		{
			AttributeTable = new Hashtable(DEFAULTCAPACITY);
			
			// The "as" cast gives null both when the service is missing and when it has some other
			// type.
			var culture =  GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService; 
			if(culture !=null)
			{
				// IsMetric picks the unit string passed to every registration that takes the unit
				// parameter: true gives "cm", false gives "in".
				Initialize(culture.IsMetric ? "cm" : "in"); 
			}
		}
		/// <summary>
		/// Registers the designer's attributes in one pass. Call order matters only within one key,
		/// because attributes build up in that key's array in call order; registrations for
		/// different keys are independent. The culture unit applies only where a call passes unit,
		/// and calls that pass "pt" keep points in either culture.
		/// </summary>
		private static void Initialize(string unit)
		{
			//Report
			AddTypeConverter(typeof(Report), nameof(Report.Language), typeof(LanguageExpressionInfoConverter), DesignerDefaults.Language);
			AddDefaultValue(typeof(Report), nameof(Report.AutoRefresh), DesignerDefaults.AutoRefresh);

			//Design
			AddDefaultValue(typeof(ReportDesigner), nameof(ReportDesigner.GridMode), DesignerDefaults.GridMode);
			// GridSpacing is registered for both the designer and the Report model. Lookups are
			// exact by type, so one entry would not serve the other.
			AddTypeConverter(typeof(ReportDesigner), nameof(ReportDesigner.GridSpacing), typeof(LengthConverter), DesignerDefaults.GridSpacing, null, unit);
			AddTypeConverter(typeof(Report), "GridSpacing", typeof(LengthConverter), DesignerDefaults.GridSpacing, null, unit);
			AddTypeConverter(typeof(Report), nameof(Report.PageWidth), typeof(LengthConverter), null, null, unit);
			// Page height uses AutoLengthConverter rather than LengthConverter.
			// PageDesignSize.Height further down is registered the same way.
			AddTypeConverter(typeof(Report), nameof(Report.PageHeight), typeof(AutoLengthConverter), null, null, unit);
			AddDefaultValue(typeof(ReportDesigner), nameof(ReportDesigner.SnapToGrid), DesignerDefaults.SnapToGrid);
			AddDefaultValue(typeof(ReportDesigner), nameof(ReportDesigner.SnapToLines), DesignerDefaults.SnapToLines);
			AddDefaultValue(typeof(Report), nameof(Report.CollateBy), DesignerDefaults.CollateBy);

			//Section
			AddTypeConverter(typeof(SectionDesigner), "ComponentSize", typeof(SizeRootConverter), null, null, unit);

			// Fixed to points rather than the culture unit, so the marker size shows in pt for
			// both metric and imperial settings.
			AddTypeConverter(typeof(DesignMarker), nameof(DesignMarker.Size), typeof(NullableLengthConverter), null, null, "pt");

			//Body
			AddDefaultValue(typeof(Body), nameof(Body.Columns), DesignerDefaults.Columns);
			// Passing unit as the last argument selects the six-parameter overload, which adds a
			// DefaultLengthUnitAttribute as well as the converter and the default value.
			AddTypeConverter(typeof(Body), nameof(Body.ColumnSpacing), typeof(LengthConverter), DesignerDefaults.ColumnSpacing, null, unit);

			//Query
			AddTypeConverter(typeof(Query), nameof(Query.CommandText), typeof(StringExpressionInfoConverter));
			AddTypeConverter(typeof(Query), nameof(Query.CommandType), typeof(CommandTypeConverter));

			//ConnectionProperties
			AddTypeConverter(typeof(ConnectionProperties), nameof(ConnectionProperties.ConnectString), typeof(StringExpressionInfoConverter));

			//ReportItem
			AddTypeConverter(typeof(ReportItem), nameof(ReportItem.ToolTip), typeof(StringExpressionInfoConverter));
			// The FieldsList variants of the expression converters are used for Label and
			// Bookmark. Since AddTypeConverter picks the editor from the converter type, these get
			// ExpressionInfoUITypeEditor only if they derive from ExpressionInfoConverterBase.
			AddTypeConverter(typeof(ReportItem), nameof(ReportItem.Label), typeof(FieldsListVariantExpressionInfoConverter));
			AddTypeConverter(typeof(ReportItem), nameof(ReportItem.Bookmark), typeof(FieldsListStringExpressionInfoConverter));
			AddTypeConverter(typeof(ReportItem), "RepeatWith", typeof(RepeatWithConverter));

			// ComponentLocation and ComponentSize are registered only on ReportItemDesigner. Item
			// designer subclasses with no entry of their own for these names reach them through
			// the ReportItemDesigner fallback in CreateAttributes.
			AddTypeConverter(typeof(ReportItemDesigner), "ComponentLocation", typeof(PositionRootConverter), null, null, unit);
			AddTypeConverter(typeof(ReportItemDesigner), "ComponentSize", typeof(SizeRootConverter), null, null, unit);

			AddTypeConverter(typeof(DesignAction), nameof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignAction.Hyperlink), typeof(StringExpressionInfoConverter));
			AddTypeConverter(typeof(DesignAction), nameof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignAction.BookmarkLink), typeof(StringExpressionInfoConverter));
			AddTypeConverter(typeof(DesignAction), nameof(DesignAction.ReportName), typeof(ReportNameTypeConverter));
			// ActionRootConverter sends AddTypeConverter into the branch that adds
			// ActionUITypeEditor.
			AddTypeConverter(typeof(ReportItem), nameof(ReportItem.Action), typeof(ActionRootConverter));

			//TextBox
			AddTypeConverter(typeof(TextBoxDesigner), nameof(TextBox.Value), typeof(FieldsListVariantExpressionInfoConverter));
			AddDefaultValue(typeof(TextBox), nameof(TextBox.CanGrow), DesignerDefaults.CanGrow);
			AddDefaultValue(typeof(TextBox), nameof(TextBox.CanShrink), DesignerDefaults.CanShrink);

			//UserSort
			AddTypeConverter(typeof(TextBoxDesigner), "UserSort", typeof(UserSortRootConverter));
			AddTypeConverter(typeof(DesignUserSort), nameof(DesignUserSort.SortExpression), typeof(FieldsListVariantExpressionInfoConverter));
			AddTypeConverter(typeof(DesignUserSort), nameof(DesignUserSort.SortExpressionScope), typeof(SortExpressionScopeConverter));
			AddTypeConverter(typeof(DesignUserSort), nameof(DesignUserSort.SortTarget), typeof(SortTargetConverter));

			//Visibility
			AddTypeConverter(typeof(ToggleImage), nameof(ToggleImage.InitialState), typeof(BooleanExpressionInfoConverter));
			AddTypeConverter(typeof(Visibility), nameof(Visibility.ToggleItem), typeof(ToggleItemConverter));
			AddTypeConverter(typeof(Visibility), nameof(Visibility.Hidden), typeof(BooleanExpressionInfoConverter));
			// IComponent is the last fallback CreateAttributes tries, so these two entries serve
			// any component type that has no closer match for "Visibility" or
			// "ComponentVisibility".
			AddTypeConverter(typeof(IComponent), "Visibility", typeof(VisibilityRootConverter));
			AddTypeConverter(typeof(IComponent), "ComponentVisibility", typeof(VisibilityRootConverter));
			// This is the page report model TableColumn. It is fully qualified because the
			// TableColumn alias at the top of the file points to the designer class.
			AddTypeConverter(typeof(GrapeCity.ActiveReports.PageReportModel.TableColumn), "Visibility", typeof(VisibilityRootConverter));

			//Initial toggle state
			AddTypeConverter(typeof(TextBoxDesigner), nameof(TextBoxDesigner.InitialToggleState), typeof(EnumExpressionInfoConverter), DesignerDefaults.TextBoxInitialToggleState, typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextBoxDesigner.InitialToggleStateValue));

			//Check Alignment
			AddTypeConverter(typeof(CheckBox), nameof(CheckBox.CheckAlignment), typeof(EnumConverter), System.Drawing.ContentAlignment.MiddleLeft, typeof(System.Drawing.ContentAlignment));

			//Text
			AddTypeConverter(typeof(ReportItem), "NoRows", typeof(StringExpressionInfoConverter));

			//Grouping
			AddTypeConverter(typeof(Grouping), nameof(Grouping.Label), typeof(FieldsListStringExpressionInfoConverter));
			AddTypeConverter(typeof(Grouping), nameof(Grouping.Parent), typeof(FieldsListVariantExpressionInfoConverter));
			AddTypeConverter(typeof(SortBy), nameof(SortBy.SortExpression), typeof(VariantExpressionInfoConverter));

			// StaticMember
			AddTypeConverter(typeof(StaticMember), nameof(StaticMember.Label), typeof(VariantExpressionInfoConverter));

			//Title
			AddTypeConverter(typeof(Title), nameof(Title.Caption), typeof(StringExpressionInfoConverter));

			//DataPoint
			AddTypeConverter(typeof(DataValue), nameof(DataValue.Value), typeof(VariantExpressionInfoConverter));
			AddTypeConverter(typeof(DataLabel), nameof(DataLabel.Value), typeof(VariantExpressionInfoConverter));

			//Report Item Style
			AddTypeConverter(typeof(DesignRoundingRadius), nameof(DesignRoundingRadius.Default), typeof(LengthExpressionInfoConverter), DesignerDefaults.DefaultRoundingRadius, null, "pt");
			// Corner radii get no default value: a null default skips the DefaultValueAttribute,
			// leaving the unit, the converter and any editor chosen from the converter type.
			AddTypeConverter(typeof(DesignRoundingRadius), nameof(DesignRoundingRadius.TopLeft), typeof(NullableLengthExpressionInfoConverter),null, null, "pt");
			AddTypeConverter(typeof(DesignRoundingRadius), nameof(DesignRoundingRadius.TopRight), typeof(NullableLengthExpressionInfoConverter), null, null, "pt");
			AddTypeConverter(typeof(DesignRoundingRadius), nameof(DesignRoundingRadius.BottomLeft), typeof(NullableLengthExpressionInfoConverter), null, null, "pt");
			AddTypeConverter(typeof(DesignRoundingRadius), nameof(DesignRoundingRadius.BottomRight), typeof(NullableLengthExpressionInfoConverter), null, null, "pt");

			// The default is a DesignRoundingRadius object created here once and kept inside its
			// DefaultValueAttribute; the Shape registration on the next line builds a separate
			// instance. RoundingRadiusRootConverter selects ExpressionInfoUITypeEditor.
			AddTypeConverter(typeof(RectangleDesigner), nameof(RectangleDesigner.RoundingRadius), typeof(RoundingRadiusRootConverter), new DesignRoundingRadius(DesignerDefaults.DefaultRoundingRadius), null, "pt");
			AddTypeConverter(typeof(ShapeDesigner), nameof(ShapeDesigner.RoundingRadius), typeof(RoundingRadiusRootConverter), new DesignRoundingRadius(DesignerDefaults.DefaultRoundingRadius), null, "pt");
			AddTypeConverter(typeof(ShapeDesigner), nameof(ShapeDesigner.ShapeStyle), typeof(EnumExpressionInfoConverter), DesignerDefaults.DefaultShapeStyle, typeof(ShapeStyle));
			// ColorExpressionInfoConverter makes AddTypeConverter add ColorTypeEditor for this
			// property.
			AddTypeConverter(typeof(ShapeDesigner), "BorderColor", typeof(ColorExpressionInfoConverter), DesignerDefaults.DefaultBorderColor);
			AddTypeConverter(typeof(ShapeDesigner), "BorderStyle", typeof(EnumExpressionInfoConverter), DesignerDefaults.DefaultLineBorderStyle, typeof(LineStyle));
			AddTypeConverter(typeof(ShapeDesigner), "BorderWidth", typeof(LengthExpressionInfoConverter), DesignerDefaults.DefaultBorderWidth, null, "pt");
			AddTypeConverter(typeof(ShapeDesigner), nameof(ShapeDesigner.AccessibleInfo), typeof(StringExpressionInfoConverter));
			//Image
			AddTypeConverter(typeof(Image), nameof(Image.Value), typeof(ReportItemImageValueExpressionInfoConverter));

			// Added before the converter registration two lines down, so this EditorAttribute
			// comes first in the stored array. AddTypeConverter then appends the converter
			// attribute, and possibly another editor, after it.
			AddPropertyAttribute(typeof(ImageDesigner), nameof(Image.Value),
				new EditorAttribute(typeof(ImageItemValueEditor), typeof(UITypeEditor)));
			AddTypeConverter(typeof(ImageDesigner), nameof(Image.Value), typeof(ReportItemImageValueExpressionInfoConverter));

			AddTypeConverter(typeof(ImageDesigner), nameof(Image.MIMEType), typeof(MimeTypeExpressionInfoConverter));
			AddTypeConverter(typeof(ImageDesigner), nameof(ImageDesigner.HorizontalAlignment), typeof(EnumExpressionInfoConverter), DesignerDefaults.ImageHorizontalAlignment, typeof(HorizontalAlign));
			AddTypeConverter(typeof(ImageDesigner), nameof(ImageDesigner.VerticalAlignment), typeof(EnumExpressionInfoConverter), DesignerDefaults.ImageVerticalAlignment, typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.VerticalAlign));
			AddTypeConverter(typeof(ImageDesigner), nameof(Image.Sizing), typeof(ImageSizingConverter));
			AddTypeConverter(typeof(ImageDesigner), "AccessibleInfo", typeof(StringExpressionInfoConverter));
			// Default values here are keyed on the Image model type, while the converters above
			// are keyed on ImageDesigner; these are separate keys.
			AddDefaultValue(typeof(Image), nameof(Image.Sizing), DesignerDefaults.ImageSizing);
			AddDefaultValue(typeof(Image), nameof(Image.Source), DesignerDefaults.ImageSource);

			AddTypeConverter(typeof(DataSource), nameof(DataSource.DataSourceReference), typeof(SharedReferenceTypeConverter));

            //DataInstanceElementOutput
            AddTypeConverter(typeof(List), "DataInstanceElementOutput", typeof(DataInstanceElementOutputTypeConverter), DesignerDefaults.DataInstanceElementOutput);

            //DataElementOutput
            AddTypeConverter(typeof(ReportItem), "DataElementOutput", typeof(DataElementOutputTypeConverter), DesignerDefaults.DataElementOutput);

			//Line
			AddTypeConverter(typeof(LineDesigner), nameof(LineDesigner.EndPoint), typeof(DesignEndPointConverter));
			AddTypeConverter(typeof(LineDesigner), nameof(LineDesigner.LineStyle), typeof(EnumExpressionInfoConverter), DesignerDefaults.DefaultLineBorderStyle, typeof(LineStyle));
			AddTypeConverter(typeof(LineDesigner), nameof(LineDesigner.LineColor), typeof(ColorExpressionInfoConverter), DesignerDefaults.DefaultBorderColor);
			AddTypeConverter(typeof(LineDesigner), nameof(LineDesigner.LineWidth), typeof(LengthExpressionInfoConverter), DesignerDefaults.DefaultBorderWidth, null, "pt");
			AddTypeConverter(typeof(LineDesigner), nameof(LineDesigner.AccessibleInfo), typeof(StringExpressionInfoConverter));

			//TableRow
			AddTypeConverter(typeof(TableRow), nameof(TableRow.Height), typeof(LengthConverter), null, null, unit);
			// The alias at the top makes MatrixRow the designer class, and the fully qualified
			// nameof names the same property.
			AddTypeConverter(typeof(MatrixRow), nameof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixRow.Height), typeof(LengthConverter), null, null, unit);
			AddTypeConverter(typeof(TablixRowDescriptor), nameof(TablixRowDescriptor.Height), typeof(LengthConverter), null, null, unit);

			//TableColumn
			AddTypeConverter(typeof(TableColumn), nameof(TableColumn.Width), typeof(LengthConverter), null, null, unit);
			// Only a DefaultValueAttribute is stored for this key, holding the AutoWidth.None enum
			// value.
			AddDefaultValue(typeof(TableColumn), nameof(TableColumn.AutoWidth), AutoWidth.None);
			AddTypeConverter(typeof(MatrixColumn), nameof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixColumn.Width), typeof(LengthConverter), null, null, unit);
			AddTypeConverter(typeof(TablixColumnDescriptor), nameof(TablixColumnDescriptor.Width), typeof(LengthConverter), null, null, unit);

			//BandedList
			AddTypeConverter(typeof(BandDescriptor), nameof(BandDescriptor.Height), typeof(LengthConverter), null, null, unit);

			//Container/Parent
			AddTypeConverter(typeof(Container), nameof(Container.LinkToChild), typeof(LinkToChildConverter));
			AddTypeConverter(typeof(Container), nameof(Container.PageName), typeof(StringExpressionInfoConverter));
			// No default is passed, so the key holds the converter attribute, plus an editor only
			// if this converter type matches one of the editor branches.
			AddTypeConverter(typeof(Chart), nameof(Chart.PointWidth), typeof(NullableIntegerConverter));
			AddTypeConverter(typeof(List), nameof(List.DataSetName), typeof(DataSetNameConverter));

			//Grid
			AddTypeConverter(typeof(GridColumnDescriptor), nameof(GridColumnDescriptor.Width), typeof(LengthConverter), null, null, unit);
			AddTypeConverter(typeof(GridRowDescriptor), nameof(GridRowDescriptor.Height), typeof(LengthConverter), null, null, unit);

			AddTypeConverter(typeof(Table), nameof(Table.DataSetName), typeof(DataSetNameConverter));
			AddTypeConverter(typeof(Chart), nameof(Chart.DataSetName), typeof(DataSetNameConverter));
			AddTypeConverter(typeof(Matrix), nameof(Matrix.DataSetName), typeof(DataSetNameConverter));

			AddTypeConverter(typeof(Subreport), nameof(Subreport.PageName), typeof(StringExpressionInfoConverter));

			AddTypeConverter(typeof(Table), nameof(Table.PageName), typeof(StringExpressionInfoConverter));

			// Same key as the DataElementOutput registration above, so that key's array ends up
			// holding both DefaultValueAttributes in call order.
			AddDefaultValue(typeof(ReportItem), "DataElementOutput", DesignerDefaults.DataElementOutput);
			AddDefaultValue(typeof(ReportItem), "DetailDataElementOutput", DesignerDefaults.DetailDataElementOutput);
			AddDefaultValue(typeof(Matrix), nameof(Matrix.CellDataElementOutput), DesignerDefaults.CellDataElementOutput);
			AddDefaultValue(typeof(Matrix), nameof(Matrix.LayoutDirection), DesignerDefaults.LayoutDirection);
			AddDefaultValue(typeof(Matrix), nameof(Matrix.GroupsBeforeRowHeaders), DesignerDefaults.GroupsBeforeRowHeaders);

			AddDefaultValue(typeof(Report), "DataElementStyle", DesignerDefaults.DataElementStyleReport);
			AddDefaultValue(typeof(TextItem), "DataElementStyle", DesignerDefaults.DataElementStyleTextBox);

			AddDefaultValue(typeof(ReportItem), "PageBreakAtStart", DesignerDefaults.PageBreakAtStart);
			AddDefaultValue(typeof(ReportItem), "PageBreakAtEnd", DesignerDefaults.PageBreakAtEnd);
			AddDefaultValue(typeof(ReportItem), "KeepTogether", DesignerDefaults.KeepTogether);
			// String names are matched ordinally as written, so they must match the property names
			// exactly, including case.
			AddDefaultValue(typeof(TableDesigner), "RepeatHeaderOnNewPage", DesignerDefaults.RepeatHeaderOnNewPage);
			AddDefaultValue(typeof(TableDesigner), "RepeatFooterOnNewPage", DesignerDefaults.RepeatFooterOnNewPage);
			AddDefaultValue(typeof(TableRow), "RepeatOnNewPage", DesignerDefaults.RepeatOnNewPage);

			AddDefaultValue(typeof(Subreport), nameof(Subreport.MergeTransactions), DesignerDefaults.MergeTransactions);
			AddDefaultValue(typeof(Subreport), nameof(Subreport.SubstituteThemeOnSubreport), DesignerDefaults.SubstituteThemeOnSubreport);
			AddDefaultValue(typeof(Chart), nameof(Chart.Palette), DesignerDefaults.Palette);


			//Report Item Editors
			AddPropertyAttribute(typeof(Chart), nameof(Chart.ChartCustomPaletteColors), new EditorAttribute(typeof(ChartCustomPaletteColorsUiTypeEditor), typeof(UITypeEditor)));
			// DvChart comes from the alias at the top. Its key is separate from Chart's, and each
			// uses FiltersUiTypeEditor with its own type argument.
			AddPropertyAttribute(typeof(DvChart), nameof(DvChart.Filters), new EditorAttribute(typeof(FiltersUiTypeEditor<DvChart>), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Chart), nameof(Chart.Filters), new EditorAttribute(typeof(FiltersUiTypeEditor<Chart>), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(List), nameof(List.Filters), new EditorAttribute(typeof(FiltersUiTypeEditor<List>), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Matrix), nameof(Matrix.Filters), new EditorAttribute(typeof(FiltersUiTypeEditor<Matrix>), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Table), nameof(Table.Filters), new EditorAttribute(typeof(FiltersUiTypeEditor<Table>), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Report), nameof(Report.ReportParameters), new EditorAttribute(typeof(ReportParametersUiTypeEditor), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Report), nameof(Report.Classes), new EditorAttribute(typeof(ReportClassesUiTypeEditor), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Report), nameof(Report.EmbeddedImages), new EditorAttribute(typeof(ReportImagesUiTypeEditor), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(Report), nameof(Report.CodeModules), new EditorAttribute(typeof(ReportReferencesUiTypeEditor), typeof(UITypeEditor)));
			AddPropertyAttribute(typeof(SubreportDesigner), nameof(SubreportDesigner.Parameters), new EditorAttribute(typeof(SubreportParametersUiTypeEditor), typeof(UITypeEditor)));
 			AddPropertyAttribute(typeof(SubreportDesigner), nameof(SubreportDesigner.ReportName), new EditorAttribute(typeof(SubreportFileValueEditor), typeof(UITypeEditor)));

			//BandedList
			AddDefaultValue(typeof(BandDescriptor), "PageBreakAtStart", DesignerDefaults.PageBreakAtStart);
			AddDefaultValue(typeof(BandDescriptor), "PageBreakAtEnd", DesignerDefaults.PageBreakAtEnd);
			AddDefaultValue(typeof(BandDescriptor), "KeepTogether", DesignerDefaults.KeepTogether);
			// nameof(TextBox.CanGrow) yields only "CanGrow", so the key is (BandDescriptor,
			// "CanGrow"); TextBox only supplies the name.
			AddDefaultValue(typeof(BandDescriptor), nameof(TextBox.CanGrow), DesignerDefaults.CanGrow);
			AddDefaultValue(typeof(BandDescriptor), nameof(TextBox.CanShrink), DesignerDefaults.CanShrink);
			AddDefaultValue(typeof(BandedListDesigner), "PageBreakAtStart", DesignerDefaults.PageBreakAtStart);
			AddDefaultValue(typeof(BandedListDesigner), "PageBreakAtEnd", DesignerDefaults.PageBreakAtEnd);
			AddDefaultValue(typeof(BandedListDesigner), "KeepTogether", DesignerDefaults.KeepTogether);
			AddDefaultValue(typeof(BandedListDesigner), "PreventOrphanedHeader", DesignerDefaults.PreventOrphanedHeader);
			AddDefaultValue(typeof(BandedListDesigner), "PreventOrphanedFooter", DesignerDefaults.PreventOrphanedFooter);

			// The float literal matters: the attribute keeps a boxed float, and a boxed int 0
			// would not compare equal to a float value through Equals.
			AddDefaultValue(typeof(BarcodeDesigner), nameof(BarcodeDesigner.NWRatio), 0f);
			AddTypeConverter(typeof(SubreportDesigner), nameof(SubreportDesigner.OverflowName), typeof(OverflowNameConverter));

			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.Value), typeof(FieldsListStringExpressionInfoConverter));
			// Symbology gets SortedEnumConverter under two separate keys, the designer and
			// BarcodeComponent, because lookup does not move between those types.
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.Symbology), typeof(SortedEnumConverter));
			AddTypeConverter(typeof(BarcodeComponent), nameof(BarcodeComponent.Symbology), typeof(SortedEnumConverter));
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.AccessibleInfo), typeof(StringExpressionInfoConverter));
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.InvalidBarcodeText), typeof(FieldsListVariantExpressionInfoConverter));
			// BarHeight uses the culture unit, while NarrowBarWidth on the next line is fixed to
			// points.
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.BarHeight), typeof(NullableLengthConverter), null, null, unit);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.NarrowBarWidth), typeof(NullableLengthConverter), null, null, "pt");
			
			//QuietZone
			AddTypeConverter(typeof(DesignQuietZone), nameof(DesignQuietZone.Left), typeof(NullableLengthConverter), BarcodeConstants.QuietZoneDefault, null, unit);
			AddTypeConverter(typeof(DesignQuietZone), nameof(DesignQuietZone.Right), typeof(NullableLengthConverter), BarcodeConstants.QuietZoneDefault, null, unit);
			AddTypeConverter(typeof(DesignQuietZone), nameof(DesignQuietZone.Top), typeof(NullableLengthConverter), BarcodeConstants.QuietZoneTopDefault, null, unit);
			AddTypeConverter(typeof(DesignQuietZone), nameof(DesignQuietZone.Bottom), typeof(NullableLengthConverter), BarcodeConstants.QuietZoneBottomDefault, null, unit);
			// The composite default is built from the same constants as the per-side entries
			// above, so the whole-object default matches the member defaults.
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.QuietZone), typeof(QuietZoneConverter), new DesignQuietZone(BarcodeConstants.QuietZoneDefault, BarcodeConstants.QuietZoneDefault, BarcodeConstants.QuietZoneTopDefault, BarcodeConstants.QuietZoneBottomDefault), null, unit);

			
			AddTypeConverter(typeof(BarcodeComponent), nameof(BarcodeComponent.SupplementValue), typeof(FieldsListStringExpressionInfoConverter));

			// DesignerDefaults.BarcodeValue is reused as the default supplement value. The
			// SupplementOptions composite default further down is built from the same defaults.
			AddTypeConverter(typeof(DesignSupplementOptions), nameof(DesignSupplementOptions.Value), typeof(FieldsListStringExpressionInfoConverter), DesignerDefaults.BarcodeValue);
			AddTypeConverter(typeof(DesignSupplementOptions), nameof(DesignSupplementOptions.BarHeight), typeof(NullableLengthConverter), DesignerDefaults.BarcodeBarHeight, null, unit);
			AddTypeConverter(typeof(DesignSupplementOptions), nameof(DesignSupplementOptions.Spacing), typeof(NullableLengthConverter), DesignerDefaults.SupplementSpacingDefault, null, unit);
			AddDefaultValue(typeof(DesignSupplementOptions), nameof(DesignSupplementOptions.CaptionLocation),
				BarCodeCaptionPosition.Above);

			// Built from the same values as the member entries above: BarcodeValue, Above,
			// BarcodeBarHeight and SupplementSpacingDefault.
			AddTypeConverter(typeof(BarcodeDesigner),nameof(BarcodeDesigner.SupplementOptions), typeof(SupplementOptionsRootConverter), new DesignSupplementOptions(DesignerDefaults.BarcodeValue, BarCodeCaptionPosition.Above, DesignerDefaults.BarcodeBarHeight, DesignerDefaults.SupplementSpacingDefault), null, unit);
			// This uses the four-argument overload with no unit, so unlike most option root
			// converters here it gets no DefaultLengthUnitAttribute. The constructor argument 2 is
			// the same value as the RowCount default on the next line.
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.RssExpandedStacked), typeof(RssExpandedStackedOptionsRootConverter), new DesignRssExpandedStackedOptions(2));
			AddDefaultValue(typeof(DesignRssExpandedStackedOptions), nameof(DesignRssExpandedStackedOptions.RowCount), 2);

			// -1 is the default for both Columns and Rows, and the same value is passed twice to
			// the composite default on the Pdf417Options registration.
			AddDefaultValue(typeof(DesignPdf417Options), nameof(DesignPdf417Options.Columns), -1);
			AddDefaultValue(typeof(DesignPdf417Options), nameof(DesignPdf417Options.Rows), -1);
			AddDefaultValue(typeof(DesignPdf417Options), nameof(DesignPdf417Options.ErrorCorrectionLevel), ErrorCorrectionLevel.Level0);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.Pdf417Options), typeof(Pdf417OptionsRootConverter), new DesignPdf417Options(-1, -1, ErrorCorrectionLevel.Level0, Pdf417Type.Normal), null, unit);

			// These five member defaults are the same values, in the same order, that are passed
			// to the DesignMicroPdf417Options composite default below: Auto, ColumnPriorAuto, 0,
			// 0, 0.
			AddDefaultValue(typeof(DesignMicroPdf417Options), nameof(DesignMicroPdf417Options.CompactionMode), SymbolCompactionMode.Auto);
			AddDefaultValue(typeof(DesignMicroPdf417Options), nameof(DesignMicroPdf417Options.Version), SymbolVersion.ColumnPriorAuto);
			AddDefaultValue(typeof(DesignMicroPdf417Options), nameof(DesignMicroPdf417Options.SegmentIndex), 0);
			AddDefaultValue(typeof(DesignMicroPdf417Options), nameof(DesignMicroPdf417Options.SegmentCount), 0);
			AddDefaultValue(typeof(DesignMicroPdf417Options), "FileID", 0);

			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.MicroPDF417Options), typeof(MicroPDF417OptionsRootConverter), new DesignMicroPdf417Options(SymbolCompactionMode.Auto, SymbolVersion.ColumnPriorAuto, 0, 0, 0), null, unit);

			AddDefaultValue(typeof(DesignGS1CompositeOptions), nameof(DesignGS1CompositeOptions.Type), CompositeType.None);
			AddDefaultValue(typeof(DesignGS1CompositeOptions), nameof(DesignGS1CompositeOptions.Value), string.Empty);
			AddTypeConverter(typeof(BarcodeComponent), nameof(BarcodeComponent.GS1CompositeValue), typeof(FieldsListStringExpressionInfoConverter));

			// DesignGS1CompositeOptions.Value already has a DefaultValueAttribute of string.Empty
			// from above. This call appends the converter and a second DefaultValueAttribute
			// holding DesignerDefaults.BarcodeValue, so the key carries both, in that order.
			AddTypeConverter(typeof(DesignGS1CompositeOptions), nameof(DesignGS1CompositeOptions.Value), typeof(FieldsListStringExpressionInfoConverter), DesignerDefaults.BarcodeValue);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.GS1CompositeOptions), typeof(GS1CompositeOptionsRootConverter), new DesignGS1CompositeOptions(CompositeType.None, string.Empty), null, unit);

			// The seven QR defaults below match, in order, the arguments of the composite default
			// on the QRCodeOptions registration: false, 0, -1, L, Auto, Model2 and the default
			// code page.
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.Connection), false);
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.ConnectionNumber), 0);
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.Version), -1);
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.ErrorLevel), ErrorLevel.L);
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.Mask), Mask.Auto);
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.Model), Model.Model2);
			// Encoding gets a converter and then a default. The default holds the CodePage value
			// of BarCodeEncodingDefault, not the encoding object itself.
			AddTypeConverter(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.Encoding), typeof(EncodingTypeConverter));
			AddDefaultValue(typeof(DesignQRCodeOptions), nameof(DesignQRCodeOptions.Encoding), BarcodeConstants.BarCodeEncodingDefault.CodePage);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.QRCodeOptions), typeof(QRCodeOptionsRootConverter), new DesignQRCodeOptions(false, 0, -1, ErrorLevel.L,
				Mask.Auto, Model.Model2, BarcodeConstants.BarCodeEncodingDefault.CodePage), null, unit);

			// The Micro QR member defaults match the composite default passed on the
			// MicroQRCodeOptions registration: Auto, L, Auto and the default code page.
			AddDefaultValue(typeof(DesignMicroQRCodeOptions), nameof(DesignMicroQRCodeOptions.Version), MicroQRVersion.Auto);
			AddTypeConverter(typeof(DesignMicroQRCodeOptions), nameof(DesignMicroQRCodeOptions.ErrorLevel), typeof(MicroQRCodeErrorLevelEnumConverter));
			AddDefaultValue(typeof(DesignMicroQRCodeOptions), nameof(DesignMicroQRCodeOptions.ErrorLevel), MicroQRErrorLevel.L);
			AddDefaultValue(typeof(DesignMicroQRCodeOptions), nameof(DesignMicroQRCodeOptions.Mask), MicroQRMask.Auto);
			AddTypeConverter(typeof(DesignMicroQRCodeOptions), nameof(DesignMicroQRCodeOptions.Encoding), typeof(EncodingTypeConverter));
			AddDefaultValue(typeof(DesignMicroQRCodeOptions), nameof(DesignMicroQRCodeOptions.Encoding), BarcodeConstants.BarCodeEncodingDefault.CodePage);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.MicroQRCodeOptions), typeof(MicroQRCodeOptionsRootConverter), new DesignMicroQRCodeOptions(MicroQRVersion.Auto, MicroQRErrorLevel.L, MicroQRMask.Auto, BarcodeConstants.BarCodeEncodingDefault.CodePage), null, unit);

			AddDefaultValue(typeof(DesignMicroQRCodeOptions), "Mode", MaxiCodeMode.Mode4);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.MaxiCodeOptions), typeof(MaxiCodeOptionsRootConverter), new DesignMaxiCodeOptions(MaxiCodeMode.Mode4), null, unit);

			AddDefaultValue(typeof(DesignEan128Fnc1Options), nameof(DesignEan128Fnc1Options.ModuleSize), 0);
			AddDefaultValue(typeof(DesignEan128Fnc1Options), nameof(DesignEan128Fnc1Options.BarAdjust), 0);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.Ean128Fnc1Options), typeof(Ean128Fnc1OptionsRootConverter), new DesignEan128Fnc1Options(96, 0, 0), null, unit);
			AddDefaultValue(typeof(DesignCode49Options), nameof(DesignCode49Options.Grouping), false);
			AddDefaultValue(typeof(DesignCode49Options), nameof(DesignCode49Options.GroupNumber), 0);
			// The Aztec composite default is registered before its member defaults. Order between
			// different keys does not matter, because each key's array is independent. Its first
			// argument equals the ErrorCorrection default on the next line.
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.AztecOptions), typeof(AztecOptionsRootConverter), new DesignAztecOptions(33, 0, BarcodeConstants.BarCodeEncodingDefault.CodePage), null, unit);
			AddDefaultValue(typeof(DesignAztecOptions), nameof(DesignAztecOptions.ErrorCorrection), 33);
			AddDefaultValue(typeof(DesignAztecOptions), nameof(DesignAztecOptions.Layers), 0);
			AddTypeConverter(typeof(DesignAztecOptions), nameof(DesignAztecOptions.Encoding), typeof(EncodingTypeConverter));
			AddDefaultValue(typeof(DesignAztecOptions), nameof(DesignAztecOptions.Encoding), BarcodeConstants.BarCodeEncodingDefault.CodePage);
			// The composite default is built from the same values as the member entries that
			// follow: Auto, Auto, SquareAuto, ECC200, 0, 0, false and the default code page.
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.DataMatrixOptions), typeof(DataMatrixOptionsRootConverter), new DesignDataMatrixOptions(DataMatrixEcc000_140SymbolSize.Auto,
				DataMatrixEcc200EncodingMode.Auto, DataMatrixEcc200SymbolSize.SquareAuto, DataMatrixEccMode.ECC200,
				0, 0, false, BarcodeConstants.BarCodeEncodingDefault.CodePage), null, unit);
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.Ecc000_140SymbolSize), DataMatrixEcc000_140SymbolSize.Auto);
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.Ecc200EncodingMode), DataMatrixEcc200EncodingMode.Auto);
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.Ecc200SymbolSize), DataMatrixEcc200SymbolSize.SquareAuto);
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.EccMode), DataMatrixEccMode.ECC200);
			// The cast stores a boxed byte. An uncast 0 would be a boxed int, which Equals does
			// not treat as equal to a byte 0.
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.FileIdentifier), (byte)0);
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.StructureNumber), 0);
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.StructuredAppend), false);
			AddTypeConverter(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.Encoding), typeof(EncodingTypeConverter));
			AddDefaultValue(typeof(DesignDataMatrixOptions), nameof(DesignDataMatrixOptions.Encoding), BarcodeConstants.BarCodeEncodingDefault.CodePage);
			AddTypeConverter(typeof(BarcodeDesigner), nameof(BarcodeDesigner.Code49Options), typeof(Code49OptionsRootConverter), new DesignCode49Options(false, 0), null, unit);
			// Line end point coordinates reuse the location defaults that DesignPoint uses below.
			AddTypeConverter(typeof(DesignEndPoint), nameof(DesignEndPoint.Horizontal), typeof(LengthConverter), DesignerDefaults.LocationLeft, null, unit);
			AddTypeConverter(typeof(DesignEndPoint), nameof(DesignEndPoint.Vertical), typeof(LengthConverter), DesignerDefaults.LocationTop, null, unit);

			//Page
			AddTypeConverter(typeof(DesignMargins), nameof(DesignMargins.Left), typeof(LengthConverter), DesignerDefaults.Margins, null, unit);
			AddTypeConverter(typeof(DesignMargins), nameof(DesignMargins.Right), typeof(LengthConverter), DesignerDefaults.Margins, null, unit);
			AddTypeConverter(typeof(DesignMargins), nameof(DesignMargins.Top), typeof(LengthConverter), DesignerDefaults.Margins, null, unit);
			AddTypeConverter(typeof(DesignMargins), nameof(DesignMargins.Bottom), typeof(LengthConverter), DesignerDefaults.Margins, null, unit);
			AddTypeConverter(typeof(DesignPoint), nameof(DesignPoint.Left), typeof(LengthConverter), DesignerDefaults.LocationLeft, null, unit);
			AddTypeConverter(typeof(DesignPoint), nameof(DesignPoint.Top), typeof(LengthConverter), DesignerDefaults.LocationTop, null, unit);
			AddTypeConverter(typeof(DesignSize), nameof(DesignSize.Width), typeof(LengthConverter), DesignerDefaults.LocationLeft, null, unit);
			AddTypeConverter(typeof(DesignSize), nameof(DesignSize.Height), typeof(LengthConverter), DesignerDefaults.LocationTop, null, unit);
			AddTypeConverter(typeof(PageDesignSize), nameof(PageDesignSize.Width), typeof(LengthConverter), DesignerDefaults.LocationLeft, null, unit);
			// Height uses AutoLengthConverter, like Report.PageHeight, while Width uses
			// LengthConverter.
			AddTypeConverter(typeof(PageDesignSize), nameof(PageDesignSize.Height), typeof(AutoLengthConverter), DesignerDefaults.LocationTop, null, unit);

			//Table
			AddDefaultValue(typeof(TableDesigner), nameof(TableDesigner.NewSection), DesignerDefaults.NewSection);
			AddDefaultValue(typeof(MatrixDesigner), nameof(MatrixDesigner.NewSection), DesignerDefaults.NewSection);
			AddDefaultValue(typeof(ListDesigner), nameof(ListDesigner.NewSection), DesignerDefaults.NewSection);
			AddDefaultValue(typeof(BandedListDesigner), nameof(BandedListDesigner.NewSection), DesignerDefaults.NewSection);
			AddDefaultValue(typeof(TableDesigner), nameof(TableDesigner.PreventOrphanedFooter), DesignerDefaults.PreventOrphanedFooter);
			AddDefaultValue(typeof(TableDesigner), nameof(TableDesigner.PreventOrphanedHeader), DesignerDefaults.TablePreventOrphanedHeader);

			// The default is the enum value's name as a string, not the enum value. Passing
			// AxisEndCap as the expression base type adds an ExpressionBaseTypeAttribute.
			AddTypeConverter(typeof(DesignAxis), nameof(DesignAxis.AxisEndCap),typeof(EnumExpressionInfoConverter), AxisEndCap.None.ToString(), typeof(AxisEndCap));

			// These entries are on ReportItem, so report item types with no Width or Height entry
			// of their own get them through the ReportItem fallback in CreateAttributes.
			AddTypeConverter(typeof(ReportItem), nameof(ReportItem.Width), typeof(LengthConverter), DesignerDefaults.ItemSize, null, unit);
			AddTypeConverter(typeof(ReportItem), nameof(ReportItem.Height), typeof(LengthConverter), DesignerDefaults.ItemSize, null, unit);
			// FixedLayoutRootConverter selects FixedLayoutUITypeEditor. SimpleGroupingConverter on
			// the next lines selects GroupingUITypeEditor.
			AddTypeConverter(typeof(PageDescriptor), nameof(PageDescriptor.FixedLayout), typeof(FixedLayoutRootConverter));
			AddTypeConverter(typeof(DesignFixedLayout), nameof(DesignFixedLayout.Grouping), typeof(SimpleGroupingConverter));
			AddTypeConverter(typeof(DesignFixedLayout), nameof(DesignFixedLayout.DataSetName), typeof(DataSetNameConverter));
			AddTypeConverter(typeof(FixedPage), nameof(FixedPage.Grouping), typeof(SimpleGroupingConverter));
			AddDefaultValue(typeof(TableDesigner), "RepeatToFill", DesignerDefaults.NewSection);

			AddDefaultValue(typeof(TableRow), "PrintAtBottom", DesignerDefaults.PrintAtBottom);

			AddTypeConverter(typeof(ListDesigner), "OverflowName", typeof(OverflowNameConverter));
			// FixedSize uses SizeRootConverter with the culture unit, registered separately for
			// each data region designer, alongside its OverflowName converter.
			AddTypeConverter(typeof(ListDesigner), "FixedSize", typeof(SizeRootConverter), null, null, unit);
			AddTypeConverter(typeof(TableDesigner), "OverflowName", typeof(OverflowNameConverter));
			AddTypeConverter(typeof(TableDesigner), "FixedSize", typeof(SizeRootConverter), null, null, unit);
			AddTypeConverter(typeof(MatrixDesigner), "OverflowName", typeof(OverflowNameConverter));
			AddTypeConverter(typeof(MatrixDesigner), "FixedSize", typeof(SizeRootConverter), null, null, unit);
			AddTypeConverter(typeof(BandedListDesigner), "OverflowName", typeof(OverflowNameConverter));
			AddTypeConverter(typeof(BandedListDesigner), nameof(BandedListDesigner.FixedSize), typeof(SizeRootConverter), null, null, unit);
			AddTypeConverter(typeof(OverflowPlaceHolderDesigner), "OverflowName", typeof(OverflowNameConverter));

			//chart
			AddDefaultValue(typeof(ReferenceLineDescriptor), nameof(ReferenceLineDescriptor.LineColor), DesignerDefaults.ReferenceLineColor);
			AddDefaultValue(typeof(ReferenceLineDescriptor), nameof(ReferenceLineDescriptor.BorderStyle), DesignerDefaults.ReferenceLineStyle);
			AddDefaultValue(typeof(ReferenceLineDescriptor), nameof(ReferenceLineDescriptor.Width), DesignerDefaults.ReferenceLineWidth);
			// AddDefaultValue adds no unit, so Width gets its DefaultLengthUnitAttribute through a
			// direct call.
			AddDefaultLengthUnit(typeof(ReferenceLineDescriptor), nameof(ReferenceLineDescriptor.Width), "pt");

			AddDefaultValue(typeof(AxisLineDesciptor), nameof(AxisLineDesciptor.AxisColor), DesignerDefaults.AxisLineColor);
			AddDefaultValue(typeof(AxisLineDesciptor), nameof(AxisLineDesciptor.BorderStyle), DesignerDefaults.AxisLineStyle);

			//Common designers
			AddTypeConverter(typeof(BulletChartDesigner), nameof(BulletChartDesigner.AccessibleInfo), typeof(StringExpressionInfoConverter));
			AddTypeConverter(typeof(SparklineChartDesigner), nameof(SparklineChartDesigner.AccessibleInfo), typeof(StringExpressionInfoConverter));
			AddTypeConverter(typeof(FormattedTextDesigner), nameof(FormattedTextDesigner.AccessibleInfo), typeof(StringExpressionInfoConverter));
		}

		/// <summary>
		/// The value is stored as given, so its runtime type is the type that later Equals
		/// comparisons against the property value use.
		/// </summary>
		private static void AddDefaultValue(Type type, string propertyName, object defaultValue)
		{
			AddPropertyAttribute(type, propertyName, new DefaultValueAttribute(defaultValue));
		}

		/// <summary>
		/// The only public overload, so code outside this class can add registrations after the
		/// static constructor has run. It passes no expression base type and no unit.
		/// </summary>
		public static void AddTypeConverter(Type type, string propertyName, Type converterType, object defaultValue)
		{
			AddTypeConverter(type, propertyName, converterType, defaultValue, null);
		}

		/// <summary>
		/// Passes a null default and no expression base type, so only the unit-less converter
		/// registration and any editor it implies are stored.
		/// </summary>
		private static void AddTypeConverter(Type type, string propertyName, Type converterType)
		{
			AddTypeConverter(type, propertyName, converterType, null, null);
		}

		/// <summary>
		/// Passes an empty unit, which the full overload treats as no unit because it checks
		/// IsNullOrEmpty.
		/// </summary>
		private static void AddTypeConverter(Type type, string propertyName, Type converterType, object defaultValue,
			Type edt)
		{
			AddTypeConverter(type, propertyName, converterType, defaultValue, edt, string.Empty);
		}

		/// <summary>
		/// Appends up to five attributes to the key, in this order: an ExpressionBaseTypeAttribute
		/// when edt is set, a DefaultLengthUnitAttribute when unit is non-empty, at most one
		/// EditorAttribute chosen by the chain below, the TypeConverterAttribute in every case, and
		/// a DefaultValueAttribute when defaultValue is not null.
		/// </summary>
		private static void AddTypeConverter(Type type, string propertyName, Type converterType, object defaultValue, Type edt, string unit)
		{
			if (edt != null)
			{
				AddPropertyAttribute(type, propertyName, new GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute(edt));
			}

			if(!string.IsNullOrEmpty(unit))
			{
				AddDefaultLengthUnit(type, propertyName, unit);
			}

			// The editor branches are tested in order and the first match wins. So a property
			// named "Format" gets FormatUITypeEditor whatever its converter, unless that converter
			// is one of the color converters checked first. A color converter never reaches the
			// expression-base branch.
			if (converterType == typeof(ColorExpressionInfoConverter) ||
				converterType == typeof(BorderColorRootConverter) ||
				converterType == typeof(NullableColorExpressionInfoConverter))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)));
			}
			else if (converterType == typeof(ColorTransparentExpressionInfoConverter))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor)));
			}
			else if (propertyName == "Format")
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(FormatUITypeEditor), typeof(UITypeEditor)));
			}
			else if (converterType == typeof(SimpleGroupingConverter))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(GroupingUITypeEditor), typeof(UITypeEditor)));
			}
			else if (converterType.IsSubclassOf(typeof(ExpressionInfoConverterBase)))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)));
			}
			else if (converterType == typeof(BorderWidthRootConverter) || converterType == typeof(BorderStyleRootConverter) || converterType == typeof(RoundingRadiusRootConverter))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)));
			}
			else if (converterType == typeof(ActionRootConverter))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(ActionUITypeEditor), typeof(UITypeEditor)));
			}
			else if (converterType == typeof(FixedLayoutRootConverter))
			{
				AddPropertyAttribute(type, propertyName, new EditorAttribute(typeof(FixedLayoutUITypeEditor), typeof(UITypeEditor)));
			}
			// Added on every path and after any editor, so in this call's additions the converter
			// attribute always comes after the editor.
			TypeConverterAttribute typeConverterAttr = new TypeConverterAttribute(converterType);
			AddPropertyAttribute(type, propertyName, typeConverterAttr);
			// Null means "no default" here, so a null default cannot be registered through this
			// method; AddDefaultValue takes null directly.
			if (defaultValue != null)
			{
				AddDefaultValue(type, propertyName, defaultValue);
			}
		}

		private static void AddDefaultLengthUnit(Type type, string propertyName, string unit)
		{
			AddPropertyAttribute(type, propertyName, new DefaultLengthUnitAttribute(unit));
		}

		/// <summary>
		/// Copy-on-write append: reads the current array, or an empty one on a miss, copies it into
		/// a list, adds attr at the end, and stores the new array under a fresh but equal key.
		/// Nothing is deduplicated. For example, three calls for one key leave an array of length 3
		/// in call order.
		/// </summary>
		private static void AddPropertyAttribute(Type type, string propertyName, Attribute attr)
		{
			List<Attribute> attrs = new List<Attribute>(AttributeTable[new PropertyKey(type, propertyName)] as Attribute[] ?? new Attribute[0]) { attr };
			AttributeTable[new PropertyKey(type, propertyName)] = attrs.ToArray();
		}

		/// <summary>
		/// Returns the attributes for the exact (type, name) key when one exists. Otherwise it
		/// tries ReportItemDesigner, ReportItem, SectionDesigner, BodyDesigner then Body, and
		/// finally IComponent, taking the first base type that componentType is assignable to and
		/// that has an entry for propertyName. An exact entry hides every base entry, and results
		/// are never merged.
		/// </summary>
		public static Attribute[] CreateAttributes(Type componentType, string propertyName)
		{
			Attribute[] attributes = AttributeTable[new PropertyKey(componentType, propertyName)] as Attribute[];
			// Example: for a ReportItem subclass asking for "ToolTip" with no entry of its own,
			// this step is skipped unless the type is also a ReportItemDesigner, and the
			// ReportItem entry below is returned.
			if (attributes == null && typeof(ReportItemDesigner).IsAssignableFrom(componentType))
			{
				attributes = AttributeTable[new PropertyKey(typeof(ReportItemDesigner), propertyName)] as Attribute[];
			}

			if (attributes == null && typeof(ReportItem).IsAssignableFrom(componentType))
			{
				attributes = AttributeTable[new PropertyKey(typeof(ReportItem), propertyName)] as Attribute[];
			}

			if (attributes == null && typeof(SectionDesigner).IsAssignableFrom(componentType))
			{
				attributes = AttributeTable[new PropertyKey(typeof(SectionDesigner), propertyName)] as Attribute[];
			}

			// Body is reached only through BodyDesigner: a BodyDesigner type with no BodyDesigner
			// entry gets the Body model type's attributes, such as Columns or ColumnSpacing.
			if (attributes == null && typeof(BodyDesigner).IsAssignableFrom(componentType))
			{
				attributes = AttributeTable[new PropertyKey(typeof(BodyDesigner), propertyName)] as Attribute[] ??
				 AttributeTable[new PropertyKey(typeof(Body), propertyName)] as Attribute[];
			}

			// Last resort. In Initialize, the entries registered for IComponent are "Visibility"
			// and "ComponentVisibility".
			if (attributes == null && typeof(IComponent).IsAssignableFrom(componentType))
			{
				attributes = AttributeTable[new PropertyKey(typeof(IComponent), propertyName)] as Attribute[];
			}

			// Never returns null: a miss gives a new empty array. A hit returns the array held in
			// the table itself, not a copy.
			return attributes ?? new Attribute[0];
		}
	}
}
