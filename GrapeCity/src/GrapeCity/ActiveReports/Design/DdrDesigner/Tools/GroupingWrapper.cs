/*
 * Wraps a report Grouping so its settings can be edited as plain component properties. Each setter
 * writes through to the wrapped Grouping and, when the value actually changes, tells the owner's
 * IComponentChangeService that the owning report item changed. The parameterless constructor wraps
 * a fresh Grouping with no owner, so its edits raise no notification. Initialize retargets the
 * wrapper and drops the cached expression list. PageBreakAtStart and PageBreakAtEnd expose the
 * single BreakLocation as two flags, and the explicit cast returns the wrapped Grouping.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class GroupingWrapper : Component
	{
		/// <summary>
		/// The model object that every property reads and writes.
		/// </summary>
		private Grouping _realGrouping;
		/// <summary>
		/// The report item reported as changed; when it is null, no notification is sent.
		/// </summary>
		private ReportItem _owner;

		/// <summary>
		/// Built on first read of GroupExpressions and cleared by Initialize.
		/// </summary>
		private ExpressionInfoCollectionBindingList _groupExpressions;

		public GroupingWrapper()
		{
			_realGrouping = new Grouping();
		}

		public GroupingWrapper(Grouping grouping, ReportItem owner)
		{
			Initialize(grouping, owner);
		}

		public void Initialize(Grouping grouping, ReportItem owner)
		{
			_realGrouping = grouping;
			_owner = owner;
			// Discards the list built over the previous grouping, so the next read wraps the new
			// grouping's expressions.
			_groupExpressions = null;
		}

		private void RaiseComponentChanged()
		{
			// With no site or no change service, the edit still lands in the model but nobody is
			// notified.
			if (_owner?.Site == null)
				return;
			if (!(_owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService))
				return;
			// Member and old and new values are all null, so listeners learn only that the owner
			// changed, not which property or from what.
			componentChangeService.OnComponentChanged(_owner, (MemberDescriptor)null, (object)null, (object)null);
		}

		public string DataCollectionName
		{
			get { return _realGrouping.DataCollectionName; }
			set
			{
				if (_realGrouping.DataCollectionName == value)
					return;
				_realGrouping.DataCollectionName = value;
				RaiseComponentChanged();
			}
		}

		public string DataElementName
		{
			get { return _realGrouping.DataElementName; }
			set
			{
				if (_realGrouping.DataElementName == value)
					return;
				_realGrouping.DataElementName = value;
				RaiseComponentChanged();
			}
		}

		public DataElementOutput DataElementOutput
		{
			get { return _realGrouping.DataElementOutput; }
			set
			{
				if (_realGrouping.DataElementOutput == value)
					return;
				_realGrouping.DataElementOutput = value;
				RaiseComponentChanged();
			}
		}

		/// <summary>
		/// Returns the grouping's own list; adding or removing filters through it raises no change
		/// notification.
		/// </summary>
		public System.Collections.Generic.IList<Filter> Filters
		{
			get { return _realGrouping.Filters; }
		}

		/// <summary>
		/// Created with the owner as well as the expressions.
		/// </summary>
		public ExpressionInfoCollectionBindingList GroupExpressions => _groupExpressions ?? (_groupExpressions = new ExpressionInfoCollectionBindingList(this._realGrouping.GroupExpressions, _owner));

		[TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Label
		{
			get { return _realGrouping.Label; }
			set
			{
				if (_realGrouping.Label == value)
					return;
				_realGrouping.Label = value;
				RaiseComponentChanged();
			}
		}

		public string Name
		{
			get { return _realGrouping.Name; }
			set
			{
				if (_realGrouping.Name == value)
					return;
				_realGrouping.Name = value;
				RaiseComponentChanged();
			}
		}

		public bool PageBreakAtStart
		{
			// True for Start and for StartAndEnd.
			get { return _realGrouping.PageBreak.BreakLocation == BreakLocation.Start || _realGrouping.PageBreak.BreakLocation == BreakLocation.StartAndEnd; }
			set
			{
				if (PageBreakAtStart == value)
					return;
				// Turning start on keeps an existing end: End becomes StartAndEnd, any other value
				// becomes Start. Turning it off: StartAndEnd becomes End, otherwise None.
				if (value)
					_realGrouping.PageBreak.BreakLocation = (_realGrouping.PageBreak.BreakLocation == BreakLocation.End ? BreakLocation.StartAndEnd : BreakLocation.Start);
				else
					_realGrouping.PageBreak.BreakLocation = (_realGrouping.PageBreak.BreakLocation == BreakLocation.StartAndEnd ? BreakLocation.End : BreakLocation.None);
				RaiseComponentChanged();
			}
		}

		public bool PageBreakAtEnd
		{
			get { return _realGrouping.PageBreak.BreakLocation == BreakLocation.End || _realGrouping.PageBreak.BreakLocation == BreakLocation.StartAndEnd; }
			set
			{
				if (PageBreakAtEnd == value)
					return;
				// Mirror of PageBreakAtStart: Start becomes StartAndEnd when adding, and
				// StartAndEnd becomes Start when removing.
				if (value)
					_realGrouping.PageBreak.BreakLocation = (_realGrouping.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.StartAndEnd : BreakLocation.End);
				else
					_realGrouping.PageBreak.BreakLocation = (_realGrouping.PageBreak.BreakLocation == BreakLocation.StartAndEnd ? BreakLocation.Start : BreakLocation.None);
				RaiseComponentChanged();
			}
		}

		public BreakLocation PageBreakLocation
		{
			// Setting the raw location also changes what PageBreakAtStart and PageBreakAtEnd
			// report.
			get { return _realGrouping.PageBreak.BreakLocation; }
			set
			{
				if (_realGrouping.PageBreak.BreakLocation == value)
					return;
				_realGrouping.PageBreak.BreakLocation = value;
				RaiseComponentChanged();
			}
		}

		public StartNewPage NewPage
		{
			get { return _realGrouping.PageBreak.NewPage; }
			set
			{
				if (_realGrouping.PageBreak.NewPage == value)
					return;
				_realGrouping.PageBreak.NewPage = value;
				RaiseComponentChanged();
			}
		}

		public bool NewSection
		{
			get { return _realGrouping.NewSection; }
			set
			{
				if (_realGrouping.NewSection == value)
					return;
				_realGrouping.NewSection = value;
				RaiseComponentChanged();
			}
		}

		[TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Parent
		{
			get { return _realGrouping.Parent; }
			set
			{
				if (_realGrouping.Parent == value)
					return;
				_realGrouping.Parent = value;
				RaiseComponentChanged();
			}
		}

		public static explicit operator Grouping(GroupingWrapper grouping)
		{
			// Gives callers the wrapped model object itself, so later changes to it are seen
			// through the wrapper too.
			return grouping._realGrouping;
		}
		#region IComponent implementation

		public ISite Site
		{
			get { return null; }
			set
			{
			}
		}

		public void Dispose()
		{
		}
		#endregion

	}
}
