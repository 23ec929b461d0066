/*
 * Small IAction implementations for bookmark, hyperlink and drillthrough actions, plus the holder
 * for evaluated drillthrough data. Each action class reports only its own kind through the IAction
 * view, giving empty strings or null for the other kinds, and counts as empty when its link or
 * report name is null or empty.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SimpleBookmarkAction : BookmarkLinkAction, IAction
	{
		private readonly string _link;

		public SimpleBookmarkAction(string link)
		{
			_link = link;
		}

		public override string Link
		{
			get { return _link; }
		}

		/// <summary>
		/// The explicit IAction members present this bookmark through the common action shape that
		/// callers read.
		/// </summary>
		string IAction.BookmarkLink
		{
			get { return Link; }
		}

		string IAction.HyperLink
		{
			get { return string.Empty; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return null; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.BookmarkLink; }
		}

		internal override bool IsEmpty
		{
			get { return string.IsNullOrEmpty( Link ); }
		}
	}

	internal sealed class SimpleHyperLinkAction : HyperLinkAction, IAction
	{
		private readonly string _link;

		public SimpleHyperLinkAction(string link)
		{
			_link = link;
		}

		public override string Link
		{
			get { return _link; }
		}

		string IAction.BookmarkLink
		{
			get { return string.Empty; }
		}

		string IAction.HyperLink
		{
			get { return Link; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return null; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.HyperLink; }
		}

		internal override bool IsEmpty => string.IsNullOrEmpty( Link );
	}

	internal sealed class DrillthroughActionImpl : DrillthroughAction, IAction
	{
		private readonly IDrillthrough _drillthrough;

		public DrillthroughActionImpl(IDrillthrough drillthrough)
		{
			// The drillthrough data is required, since every member here reads from it.
			_drillthrough = drillthrough ?? throw new ArgumentNullException( "drillthrough" );
		}

		public override DrillthroughParameter[] Parameters
		{
			get { return _drillthrough.Parameters; }
		}

		public override string ReportName
		{
			get { return _drillthrough.ReportName; }
		}

		string IAction.BookmarkLink
		{
			get { return string.Empty; }
		}

		string IAction.HyperLink
		{
			get { return string.Empty; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return _drillthrough; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.DrillThrough; }
		}

		internal override bool IsEmpty
		{
			get { return string.IsNullOrEmpty( ReportName ); }
		}
	}

	/// <summary>
	/// Holds a drillthrough target report name and its evaluated parameters as they were at
	/// creation.
	/// </summary>
	internal sealed class DrillthroughInfo : IDrillthrough
	{
		private readonly DrillthroughParameter[] _parameters;
		private string _reportName;

		internal DrillthroughInfo(string reportName, DrillthroughParameter[] parameters)
		{
			ReportName = reportName;
			_parameters = parameters;
		}

		public DrillthroughParameter[] Parameters
		{
			get { return _parameters; }
		}

		/// <summary>
		/// A null parameter array counts as zero parameters.
		/// </summary>
		public int NumberOfParameters
		{
			get { return Parameters == null ? 0 : Parameters.Length; }
		}

		public string ReportName
		{
			get { return _reportName; }
			private set { _reportName = value; }
		}
	}
}
