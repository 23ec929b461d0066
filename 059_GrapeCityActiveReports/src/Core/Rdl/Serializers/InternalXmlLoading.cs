/*
 * Holds two helpers for report serialization: an attribute that looks up a property's display name
 * in the assembly's resource table by key, and a stateless object that returns fixed default
 * values for report, parameter, data source, layout and chart overlay properties. Every default is
 * a constant expression-bodied property, so code reaches the values through the shared instance
 * and each read gives the same result.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	/// The text is fetched on every read of DisplayName rather than once in the constructor, so a
	/// name read after the UI culture changes comes from that culture's resources.
	/// </summary>
	internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		/// <summary>
		/// Kept exactly as passed to the constructor; nothing checks it against the resource table
		/// until DisplayName is read.
		/// </summary>
		private readonly string _resourceKey;

		public LocalizedDisplayNameAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}

		/// <summary>
		/// ResourceManager.GetString resolves against the current UI culture and returns null when
		/// the key has no entry, so a mistyped key shows up as a null display name rather than an
		/// exception.
		/// </summary>
		public override string DisplayName => Resources.ResourceManager.GetString(_resourceKey);
	}

	/// <summary>
	/// The class holds no fields, so every instance behaves the same; Singleton only saves
	/// allocating a new one each time.
	/// </summary>
	internal sealed class ReportDefaults
	{
		public static readonly ReportDefaults Singleton = new ReportDefaults();

		public int AutoRefreshDefault => 0;

		public DataElementStyle DataElementStyleDefault => DataElementStyle.Auto;

		public CheckAlignment CheckAlignment => CheckAlignment.MiddleLeft;

		public bool AllowBlanksDefault => false;

		public bool ReportParameterHiddenDefault => false;

		public bool ReportParameterMultilineDefault => false;

		public EnableEmptyArray EnableEmptyArrayDefault => EnableEmptyArray.Auto;

		public bool ReportParameterDateOnlyDefault => true;

		/// <summary>
		/// A new report parameter is typed Boolean unless its definition says otherwise.
		/// </summary>
		public ReportParameterDataType ReportParameterDataTypeDefault => ReportParameterDataType.Boolean;

		public bool ReportParameterNullableDefault => false;

		public ReportParameterUsedInQuery UsedInQueryDefault => ReportParameterUsedInQuery.Auto;

		public bool MultiValueDefault => false;

		public bool PrintOnFirstPageDefault => false;

		public bool PrintOnLastPageDefault => false;

		public bool TransactionDefault => false;

		public bool IntegratedSecurityDefault => false;

		public CaseSensitivity CaseSensitivityDefault => CaseSensitivity.Auto;

        public KanatypeSensitivity KanatypeSensitivityDefault => KanatypeSensitivity.Auto;

        public WidthSensitivity WidthSensitivityDefault => WidthSensitivity.Auto;

        public AccentSensitivity AccentSensitivityDefault => AccentSensitivity.Auto;

        public int TimeoutDefault => 0;

		public QueryCommandType QueryCommandTypeDefault => QueryCommandType.Text;

		public int ColumnDefault => 1;

		public ImageSource ImageSourceDefault => ImageSource.External;

		public ImageSizing ImageSizingDefault => ImageSizing.AutoSize;

		public DataElementOutput DataElementOutputDefault => DataElementOutput.Auto;

		/// <summary>
		/// Groupings default to Output, unlike the general DataElementOutput default of Auto.
		/// </summary>
		public DataElementOutput GroupingDataElementOutputDefault => DataElementOutput.Output;

		public int ZIndexDefault => 0;

		public bool CanGrowDefault => false;

		public bool CanShrinkDefault => false;

		public bool KeepTogetherDefault => false;

		public SortByDirection SortByDirectionDefault => SortByDirection.Ascending;

		public FilterOperator FilterOperatorDefault => FilterOperator.Equal;

		public int ColSpanDefault => 1;

		public bool RepeatOnNewPageDefault => false;

		public bool PageBreakAtEndDefault => false;

		public bool PageBreakAtStartDefault => false;

		public bool DefaultFillPage => false;

		public bool FixedHeaderDefault => false;

		public bool NewSectionDefault => false;

		public bool RepeatToFillDefault => false;

		public RepeatBlankRows RepeatBlankRowsDefault => RepeatBlankRows.None;

		public RepeatAsBlankRow RepeatAsBlankRowDefault => RepeatAsBlankRow.Auto;

		public bool PrintAtBottomDefault => false;

		public bool ShrinkToFitDefault => false;

		public bool RepeatColumnHeadersDefault => false;

		public bool RepeatRowHeadersDefault => false;

		/// <summary>
		/// The orphan defaults differ on purpose per the values themselves: a footer is kept off an
		/// otherwise empty page by default, while a header is not.
		/// </summary>
		public bool PreventOrphanedFooter => true;

        public bool PreventOrphanedHeader => false;

		public int FrozenRowsDefault => 0;

		public int FrozenColumnsDefault => 0;

		public bool FixedColumnHeadersDefault => false;

		public bool FixedRowHeadersDefault => false;

		public bool OmitBorderOnPageBreakDefault => false;

		public int GroupsBeforeRowHeadersDefault => 0;

		public KeepWithGroup KeepWithGroupDefault => KeepWithGroup.None;

        public bool FixedDataDefault => false;

		public BreakLocation PageBreakDefault => BreakLocation.None;

		public int RowSpanDefault => 1;

		/// <summary>
		/// Tablix cells have their own default of ContentsOnly, which differs from both the general
		/// Auto and the grouping Output.
		/// </summary>
		public DataElementOutput TablixCellDataElementOutputDefault => DataElementOutput.ContentsOnly;

		public bool HideIfNoRowsDefault => false;

		public bool SliderHiddenDefault => false;

		public bool CanScrollDefault => false;

		public double MaxWidthHeightDefault => 1.0;

		/// <summary>
		/// The order period starts at 2, while the forecast period and start/end values start at 0.
		/// </summary>
		public int OverlayOrderPeriodDefault => 2;

		public int OverlayForecastPeriodDefault => 0;

		public int OverlayStartEndDefault => 0;

		/// <summary>
		/// The overlay defaults below are the values a new DV Overlay starts with, which the chart
		/// serializer leaves out.
		/// </summary>
		public PageReportModel.DV.DisplayType OverlayDisplayDefault => PageReportModel.DV.DisplayType.Front;

		public DataVisualization.Options.AxisType OverlayAxisDefault => DataVisualization.Options.AxisType.Y;

		public DataVisualization.Options.DetailLevel OverlayDetailLevelDefault => DataVisualization.Options.DetailLevel.Total;

		public PageReportModel.DV.ReferenceLineAggregateType OverlayReferenceLineAggregateTypeDefault => PageReportModel.DV.ReferenceLineAggregateType.Average;
	}
}
