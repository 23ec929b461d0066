/*
 * Wraps a PageReportModel.BandLayoutOptions definition as an IBandLayoutOptions. It copies the row
 * and column counts and builds one adapter each for the cover flow, play axis and tab strip. All
 * work happens in the constructor; afterwards each property only returns the value stored then,
 * because every setter is private.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	[Obsolete("This is not used anywhere, and should be removed")]
	internal class BandLayoutOptionsAdapter : IBandLayoutOptions
	{
		int rowCount;
		int columnCount;
		ICoverFlow coverFlow;
		IPlayAxis playAxis;
		ITabStrip tabStrip;
		/// <summary>
		/// The rendering context and data scope go to the cover flow and tab strip adapters. The
		/// play axis adapter is built from its own definition alone.
		/// </summary>
		public BandLayoutOptionsAdapter(IReportRenderingContext context, PageReportModel.BandLayoutOptions bandLayoutOptions, IDataScopeInternal dataScope) {
			this.RowCount = bandLayoutOptions.RowCount;
			this.ColumnCount = bandLayoutOptions.ColumnCount;
			this.CoverFlow = new CoverFlowAdapter(context, bandLayoutOptions.CoverFlow, dataScope);
			this.PlayAxis = new PlayAxisAdapter(bandLayoutOptions.PlayAxis);
			this.TabStrip = new LegacyTabStrip(context, bandLayoutOptions.TabStrip, dataScope);
		}

		///<inheritdoc />
		public int RowCount {
			get {
				return this.rowCount;
			}
			private set {
				this.rowCount = value;
			}
		}

		///<inheritdoc />
		public int ColumnCount {
			get {
				return this.columnCount;
			}
			private set {
				this.columnCount = value;
			}
		}

		///<inheritdoc />
		public ICoverFlow CoverFlow {
			get {
				return this.coverFlow;
			}
			private set {
				this.coverFlow = value;
			}
		}

		///<inheritdoc />
		public IPlayAxis PlayAxis {
			get {
				return this.playAxis;
			}
			private set {
				this.playAxis = value;
			}
		}

		///<inheritdoc />
		public ITabStrip TabStrip {
			get {
				return this.tabStrip;
			}
			private set {
				this.tabStrip = value;
			}
		}
	}
}
