/*
 * Supplies per-chart-type legend defaults (a layout, a position and a UseDataPointSeries flag)
 * from a fixed lookup table. One shared instance is built on first access to Items, and its
 * constructor fills the table once. Callers then read entries through the ChartType indexer, which
 * throws for any type missing from the table.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart {
	using System;
	using System.Collections.Generic;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
	public sealed class LegendDefaultsInfo {
		#region Singleton
		/// <summary>
		/// Created lazily by the Items getter; it stays null until that getter is first read.
		/// </summary>
		static LegendDefaultsInfo _instance;

		/// <summary>
		/// Keyed by chart type and filled only in the constructor, so every lookup sees the same
		/// seventeen entries.
		/// </summary>
		readonly Dictionary<PageReportModel.ChartType, LegendDefault> _dict =
			new Dictionary<PageReportModel.ChartType, LegendDefault>(16);

		/// <summary>
		/// 	Prevents a default instance of the <see cref="LegendDefaultsInfo" /> class from being created.
		/// </summary>
		private LegendDefaultsInfo() {
			// Most types get a column-layout legend at the right center. Column, Kagi,
			// PointAndFigure, Renko, Stock, ThreeLineBreak and DotPlot get a row layout at the top
			// center instead. UseDataPointSeries is false only for Doughnut, Funnel, Pie,
			// PointAndFigure and Pyramid. Each chart type may appear only once, because
			// Dictionary.Add throws on a duplicate key.
			_dict.Add(PageReportModel.ChartType.Area, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, true));
			_dict.Add(PageReportModel.ChartType.Bar, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, true));
			_dict.Add(PageReportModel.ChartType.Bubble, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, true));
			_dict.Add(PageReportModel.ChartType.Column, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, true));
			_dict.Add(PageReportModel.ChartType.Doughnut, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, false));
			_dict.Add(PageReportModel.ChartType.Funnel, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, false));
			_dict.Add(PageReportModel.ChartType.Gantt, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, true));
			_dict.Add(PageReportModel.ChartType.Kagi, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, true));
			_dict.Add(PageReportModel.ChartType.Line, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, true));
			_dict.Add(PageReportModel.ChartType.Pie, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, false));
			_dict.Add(PageReportModel.ChartType.PointAndFigure, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, false));
			_dict.Add(PageReportModel.ChartType.Pyramid, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, false));
			_dict.Add(PageReportModel.ChartType.Renko, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, true));
			_dict.Add(PageReportModel.ChartType.Scatter, new LegendDefault(PageReportModel.LegendLayout.Column, PageReportModel.LegendPosition.RightCenter, true));
			_dict.Add(PageReportModel.ChartType.Stock, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, true));
			_dict.Add(PageReportModel.ChartType.ThreeLineBreak, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, true));
			_dict.Add(PageReportModel.ChartType.DotPlot, new LegendDefault(PageReportModel.LegendLayout.Row, PageReportModel.LegendPosition.TopCenter, true));
		}

		/// <summary>
		/// Items singleton.
		/// </summary>
		public static LegendDefaultsInfo Items {
			get {
				// The first call constructs and stores the instance; later calls return that same
				// object.
				if(_instance == null) {
					_instance = new LegendDefaultsInfo();
				}

				return _instance;
			}
		}
		#endregion // Singleton

		/// <summary>
		/// Gets this[ChartType] property.
		/// </summary>
		public LegendDefault this[PageReportModel.ChartType chartType] {
			get {
				// A type not added in the constructor reaches the exception rather than returning
				// a zeroed struct, so callers must ask only for listed types or catch
				// ArgumentException.
				if(_dict.ContainsKey(chartType)) {
					return _dict[chartType];
				}

				throw new ArgumentException(@"There is no defaults for specific chart type.", "chartType");
			}
		}

		/// <summary>
		/// 	LegendDefault structure.
		/// </summary>
		public struct LegendDefault {
			/// <summary>
			/// Legend layout.
			/// </summary>
			public readonly PageReportModel.LegendLayout Layout;

			/// <summary>
			/// Legend position.
			/// </summary>
			public readonly PageReportModel.LegendPosition Position;

			/// <summary>
			/// Legend UseDataPointSeries default.
			/// </summary>
			public readonly bool UseDataPointSeries;

			/// <summary>
			/// Initializes a new instance of the <see cref="LegendDefault" /> struct.
			/// </summary>
			internal LegendDefault(PageReportModel.LegendLayout layout, PageReportModel.LegendPosition position, bool useDataPointSeries) {
				// The fields are readonly, so an entry cannot change after construction, and each
				// read from the dictionary returns a copy of the struct.
				Layout = layout;
				Position = position;
				UseDataPointSeries = useDataPointSeries;
			}
		}
	}
}
