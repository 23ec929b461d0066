/*
 * Wraps one report-model table group for a smart-panel list, passing most properties straight to
 * the underlying group and exposing its grouping through a wrapper that is built on first use.
 * Edits to Name and KeepTogether notify the owning collection, so bound lists refresh; the orphan
 * setters write through without notifying. The explicit cast returns the wrapped group, which the
 * collection uses to keep the model's own group list in step.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReport;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class DesignTableGroup
	{
		#region Fields

		public const string DisplayMemberPropertyName = "Name";
		private readonly DesignTableGroupCollection _owner;
		private readonly GrapeCity.ActiveReports.PageReportModel.TableGroup _realTableGroup;

		#endregion

		public DesignTableGroup(GrapeCity.ActiveReports.PageReportModel.TableGroup tableGroup, DesignTableGroupCollection owner)
		{
			this._realTableGroup = tableGroup;
			_owner = owner;
		}

		private GroupingWrapper _grouping;
		public GroupingWrapper Grouping
		{
			get
			{
				if (_grouping == null)
				{
					_grouping = new GroupingWrapper();
					// Built once and cached. The cast assumes the group's parent is a Table; any
					// other parent throws InvalidCastException here.
					_grouping.Initialize(_realTableGroup.Grouping, (GrapeCity.ActiveReports.PageReportModel.Table)this._realTableGroup.Parent);
				}
				return _grouping;
			}
		}

		public bool HasNotEmptyGroupExpression
		{
			get
			{
				// Reads through the property, so the wrapper is built on demand and reflects the real grouping.
				if (Grouping == null || Grouping.GroupExpressions == null)
				{
					return false;
				}
				// True as soon as one expression is a non-empty string. For example, one empty
				// expression and one filled expression give true, while all empty gives false.
				return Grouping.GroupExpressions.Cast<ExpressionInfoWrapper>().Any(groupExpression => !string.IsNullOrEmpty((string)groupExpression.Expression));
			}
		}

		public SortByCollection Sorting
		{
			get
			{
				return _realTableGroup.Sorting;
			}
		}

		public Visibility Visibility
		{
			get
			{
				return _realTableGroup.Visibility;
			}
		}

		public string Name
		{
			get
			{
				return Grouping.Name;
			}
			set
			{
				// Assigning the current name again raises no ItemChanged event.
				if (Grouping.Name != value)
				{
					Grouping.Name = value;
					RaiseItemChanged();
				}
			}
		}

		public PageReportModel.Header Header
		{
			get
			{
				return _realTableGroup.Header;
			}
		}

		public PageReportModel.Footer Footer
		{
			get
			{
				return _realTableGroup.Footer;
			}
		}

		public bool PreventOrphanedFooter
		{
			get
			{
				return _realTableGroup.PreventOrphanedFooter;
			}
			set
			{
				_realTableGroup.PreventOrphanedFooter = value;
			}
		}

		public bool PreventOrphanedHeader
		{
			get
			{
				return _realTableGroup.PreventOrphanedHeader;
			}
			set
			{
				_realTableGroup.PreventOrphanedHeader = value;
			}
		}

		public bool KeepTogether
		{
			get
			{
				return _realTableGroup.KeepTogether;
			}
			set
			{
				// Writes through the component-model descriptor. If the lookup returns null, the
				// value is not stored, but the change event below still fires, even when the value
				// did not change.
				var prop = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.TableGroup))["KeepTogether"];
				if (prop != null)
					prop.SetValue(_realTableGroup, value);
				RaiseItemChanged();
			}
		}

		#region Private methods

		private void RaiseItemChanged()
		{
			// A wrapper made without a collection updates silently.
			if (_owner != null)
				_owner.NotifyListItemChanged(this);
		}

		#endregion

		#region Public methods & operators

		/// <summary>
		/// Returns the wrapped instance itself, so edits through either object reach the same model
		/// group. A null argument throws.
		/// </summary>
		public static explicit operator GrapeCity.ActiveReports.PageReportModel.TableGroup(DesignTableGroup designTableGroup)
		{
			return designTableGroup._realTableGroup;
		}

		#endregion
	}
}
