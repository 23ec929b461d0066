/*
 * Presents a custom report item's child items as a contents-only placeholder. It builds child
 * renderers from the definition's ReportItems through the rendering context, in the current data
 * scope, and decides whitespace handling from the parent report or a custom property.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// This is a special rendering component that represent dynamic behind-the-scenes contents added to a control.
	/// </summary>
	internal sealed class ContentPlaceHolder : ReportItemProgramBase, IContentPlaceHolder
	{
		public ContentPlaceHolder(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope) : base(program, dataScope)
		{}

		/// <summary>
		/// This "as" cast yields null when the definition is not a CustomReportItem, and both
		/// ReportItems and ConsumeWhiteSpace read from it.
		/// </summary>
		internal CustomReportItem ReportItemDefinition => base.ReportItemDefinition as CustomReportItem;
		public override DataElementOutput DataElementOutput => DataElementOutput.ContentsOnly;
		public IEnumerable<IReportItem> ReportItems => RenderingContext.CreateReportItems(ReportItemDefinition.ReportItems, DataScope);
		/// <summary>
		/// Whitespace is consumed when the parent report asks for it, or when the
		/// "ConsumeWhiteSpace" custom property is present and its text equals "True" ignoring case.
		/// So "true" or "TRUE" count, but "1" does not.
		/// </summary>
		public bool ConsumeWhiteSpace => ParentReport.ConsumeContainerWhitespace || (ReportItemDefinition.CustomProperties["ConsumeWhiteSpace"] != null && ReportItemDefinition.CustomProperties["ConsumeWhiteSpace"].Value.ToString().Equals("True", StringComparison.InvariantCultureIgnoreCase));
	}
}
