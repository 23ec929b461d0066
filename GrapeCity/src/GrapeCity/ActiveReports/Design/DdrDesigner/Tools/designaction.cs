/*
 * Presents a report action to the designer as a composite property over a wrapped action model.
 * The constructor wraps the drillthrough parameters and the slice and apply-parameters parts. It
 * keeps spare slice and apply-parameters objects even when the model has none, and registers
 * shadow properties, including the private Impl accessors under public names. No action type is
 * stored: GetActionType works it out from which parts of the model are filled. Setting ActionType
 * attaches or detaches the slice and apply-parameters parts and blanks the fields that belong to
 * the other kinds.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using WrappedAction = GrapeCity.ActiveReports.PageReportModel.Action;
using WrappedApplyParametersAction = GrapeCity.ActiveReports.PageReportModel.ApplyParametersAction;
using WrappedSliceAction = GrapeCity.ActiveReports.PageReportModel.SliceAction;
using GrapeCity.Enterprise.Data.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DesignAction : CompositeProperty, IComponent, IDisposable
	{
		WrappedSliceAction _sliceAction;
		WrappedApplyParametersAction _applyParametersAction;

		private DesignParameterCollection parameters;
		#region Constructors
		public DesignAction(ISite site, object owner, WrappedAction wrappedAction) : base(wrappedAction, "Action", owner)
		{
			this.site = site;
			// The spare objects created by ?? are the ones the ActionType setter later puts back
			// into the model, so Slice and ApplyParameters always wrap the same instance whether
			// or not it is attached.
			this.parameters = new DesignParameterCollection(wrappedAction.Drillthrough.Parameters, "Parameters", this);
			this._sliceAction = wrappedAction.Slice ?? new WrappedSliceAction();
			this.Slice = new DesignSliceAction(_sliceAction);
			this._applyParametersAction = wrappedAction.ApplyParameters ?? new WrappedApplyParametersAction();
			this.ApplyParameters = new DesignApplyParametersAction(_applyParametersAction);

			AddReflectedShadowProperty("Parameters");
			AddReflectedShadowProperty("Slice");
			AddReflectedShadowProperty("ApplyParameters");
			AddReflectedShadowProperty(nameof(HyperlinkImpl), "Hyperlink");
			AddReflectedShadowProperty(nameof(BookmarkLinkImpl), "BookmarkLink");
			AddReflectedShadowProperty(nameof(ReportNameImpl), "ReportName");
		}

		public DesignActionType ActionType
		{
			get { return GetActionType(WrappedInstance); }

			set
			{
				// The slice is attached only when the model has none, so an existing slice keeps
				// its slicers. Each model change runs inside a ComponentUpdate for the matching
				// shadow property before SetValue records the new value.
				if (value == DesignActionType.Slice)
				{
					if (WrappedInstance.Slice == null)
					{
						using (var update = new ComponentUpdate.ComponentUpdate(this, ShadowProperties["Slice"]))
						{
							WrappedInstance.Slice = _sliceAction;
						}
						SetValue("Slice", _sliceAction, true);
					}
				}
				else
				{
					// The slicers are cleared before the model drops the slice, so the kept object
					// is empty if this type is chosen again.
					Slice.Slicers.Clear();
					using (var update = new ComponentUpdate.ComponentUpdate(this, ShadowProperties["Slice"]))
					{
						WrappedInstance.Slice = null;
					}
					SetValue("Slice", null, true);
				}

				if (value == DesignActionType.ApplyParameters)
				{
					if (WrappedInstance.ApplyParameters == null)
					{
						using (var update = new ComponentUpdate.ComponentUpdate(this, ShadowProperties["ApplyParameters"]))
						{
							WrappedInstance.ApplyParameters = _applyParametersAction;
						}
						SetValue("ApplyParameters", _applyParametersAction, true);

					}
				}
				else
				{
					ApplyParameters.Parameters.Clear();
					using (var update = new ComponentUpdate.ComponentUpdate(this, ShadowProperties["ApplyParameters"]))
					{
						WrappedInstance.ApplyParameters = null;
					}
					SetValue("ApplyParameters", null, true);
				}

				// Other kinds are blanked because GetActionType checks drillthrough, bookmark and
				// hyperlink before slice. For example, choosing Slice while a hyperlink is still
				// set would read back as Hyperlink.
				if (value != DesignActionType.Bookmark)
				{
					BookmarkLink = ExpressionInfo.EmptyString;
				}
				if (value != DesignActionType.Drillthrough)
				{
					ReportName = ExpressionInfo.EmptyString;
					Parameters.Clear();
				}

				if (value != DesignActionType.Hyperlink)
				{
					Hyperlink = ExpressionInfo.EmptyString;
				}
			}
		}

		/// <summary>
		/// The first filled part wins, in this order. Slice and ApplyParameters count only when
		/// they hold entries, so an attached but empty slice reads as None.
		/// </summary>
		internal static DesignActionType GetActionType(WrappedAction a)
		{
			if (!ReportDesignHelpers.IsEmptyExpression(a.Drillthrough.ReportName))
				return DesignActionType.Drillthrough;
			if (!ReportDesignHelpers.IsEmptyExpression(a.BookmarkLink))
				return DesignActionType.Bookmark;
			if (!ReportDesignHelpers.IsEmptyExpression(a.Hyperlink))
				return DesignActionType.Hyperlink;
			if (a.Slice != null && a.Slice.Slicers.Count > 0)
				return DesignActionType.Slice;
			if (a.ApplyParameters != null && a.ApplyParameters.Parameters.Count > 0)
				return DesignActionType.ApplyParameters;
			return DesignActionType.None;
		}
		#endregion
		#region Constructors without TypeDescriptor
		public DesignAction(IComponent component, WrappedAction wrappedAction) : this(component.Site, component, wrappedAction) { }
		#endregion
		/// <summary>
		/// Returns the model object itself, so changes made through the designer are visible to its
		/// other holders.
		/// </summary>
		public static explicit operator WrappedAction(DesignAction designAction)
		{
			return designAction.WrappedInstance;
		}

		private WrappedAction WrappedInstance
		{
			get { return (WrappedAction)base.WrappedInstance; }
		}

		public DesignSliceAction Slice { get; }
		public DesignApplyParametersAction ApplyParameters { get; }

		/// <summary>
		/// Reached through the shadow property registered as "ReportName"; the public ReportName
		/// setter goes through SetValue instead of writing the model directly.
		/// </summary>
		private ExpressionInfo ReportNameImpl
		{
			get { return WrappedInstance.Drillthrough.ReportName; }
			set { WrappedInstance.Drillthrough.ReportName = value; }
		}

		public ExpressionInfo ReportName
		{
			get { return ReportNameImpl; }
			set { SetValue(nameof(ReportName), value, true); }
		}

		public DesignParameterCollection Parameters => parameters;

		private ExpressionInfo HyperlinkImpl
		{
			get { return WrappedInstance.Hyperlink; }
			set { WrappedInstance.Hyperlink = value; }
		}

		public ExpressionInfo Hyperlink
		{
			get { return HyperlinkImpl; }
			set { SetValue(nameof(Hyperlink), value, true); }
		}

		private ExpressionInfo BookmarkLinkImpl
		{
			get { return WrappedInstance.BookmarkLink; }
			set { WrappedInstance.BookmarkLink = value; }
		}

		public ExpressionInfo BookmarkLink
		{
			get { return BookmarkLinkImpl; }
			set { SetValue(nameof(BookmarkLink), value, true); }
		}

		#region --- Component Implementation ---
		public event EventHandler Disposed;

		private ISite site;

		/// <summary>
		/// The site comes from the constructor, and assignments to it are ignored.
		/// </summary>
		public ISite Site
		{
			get { return site; }
			set { }
		}

		public void Dispose() { }
		#endregion

	}
}
