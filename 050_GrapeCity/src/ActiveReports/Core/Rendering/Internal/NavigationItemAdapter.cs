/*
 * Represents a navigation item as an INavigationItem: a reference string plus a report item, built
 * from a PageReportModel.NavigationItem or passed in directly. Unlike the sibling adapters, both
 * properties have public setters, so callers may replace either value after construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	[Obsolete("This is not used anywhere, and should be removed")]
	internal class NavigationItemAdapter : INavigationItem
	{
		string reportItemReference;
		IReportItem reportItem;
		/// <summary>
		/// The report item is created through the rendering context within the given data scope, so
		/// the item differs per scope. The reference string is copied unchanged.
		/// </summary>
		public NavigationItemAdapter(IReportRenderingContext context, PageReportModel.NavigationItem navigationItem, IDataScopeInternal dataScope) {
			this.ReportItemReference = navigationItem.ReportItemReference;
			this.ReportItem = context.CreateReportItem(navigationItem.ReportItem, dataScope);
		}

		public NavigationItemAdapter(string reportItemReference, IReportItem reportItem) {
			this.ReportItemReference = reportItemReference;
			this.ReportItem = reportItem;
		}

		///<inheritdoc />
		public string ReportItemReference {
			get {
				return this.reportItemReference;
			}

			set {
				this.reportItemReference = value;
			}
		}

		///<inheritdoc />
		public IReportItem ReportItem {
			get {
				return this.reportItem;
			}

			set {
				this.reportItem = value;
			}
		}
	}
}
