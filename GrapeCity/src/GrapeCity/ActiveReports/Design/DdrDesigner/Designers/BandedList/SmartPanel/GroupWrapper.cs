/*
 * Exposes a report Group's settings as editable properties for the smart panel editors. Each
 * setter writes only when the value differs. It then reports a change of the owning ReportItem
 * through that item's IComponentChangeService, if the item is sited. The wrapper hides the
 * Component Site and Dispose members, so through its own type it acts as an unsited object.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal class GroupWrapper : Component
	{
		/// <summary>
		/// Creates a detached group with header and footer bands for the given banded list. With no
		/// owner set, changes made through it raise no notification until Initialize supplies one.
		/// </summary>
		public GroupWrapper(BandedListComponent component)
		{
			_realGroup = new Group(component);
			_realGroup.CreateHeader();
			_realGroup.CreateFooter();
		}

		public GroupWrapper(Group realGroup, ReportItem component)
		{
			Initialize(realGroup, component);
		}

		public void Initialize(Group realGroup, ReportItem component)
		{
			_realGroup = realGroup;
			_owner = component;
		}

		/// <summary>
		/// Passes null for the member and for the old and new values, which announces that the
		/// owner changed without naming what changed.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner != null && _owner.Site != null)
			{
				var component = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				component?.OnComponentChanged(_owner, null, null, null);
			}
		}

		public string DataCollectionName
		{
			get { return _realGroup.DataCollectionName; }
			set
			{
				if (_realGroup.DataCollectionName != value)
				{
					_realGroup.DataCollectionName = value;
					RaiseComponentChanged();
				}
			}
		}

		public string DataElementName
		{
			get { return _realGroup.DataElementName; }
			set
			{
				if (_realGroup.DataElementName != value)
				{
					_realGroup.DataElementName = value;
					RaiseComponentChanged();
				}
			}
		}

		public DataElementOutput DataElementOutput
		{
			get { return _realGroup.DataElementOutput; }
			set
			{
				if (_realGroup.DataElementOutput != value)
				{
					_realGroup.DataElementOutput = value;
					RaiseComponentChanged();
				}
			}
		}

		public bool NewSection
		{
			get
			{
				return _realGroup.NewSection;
			}
			set
			{
				if (_realGroup.NewSection != value)
				{
					_realGroup.NewSection = value;
					RaiseComponentChanged();
				}
			}
		}

		public System.Collections.Generic.IList<Filter> Filters
		{
			get { return _realGroup.Filters; }
		}

		/// <summary>
		/// Created once, on first access, from the group's expressions and the owner set at that
		/// time, and reused afterwards.
		/// </summary>
		public ExpressionInfoCollectionBindingList GroupExpressions
		{
			get
			{
				return _groupExpressions ??
						(_groupExpressions = new ExpressionInfoCollectionBindingList(_realGroup.GroupExpressions, _owner));
			}
		}

		[TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Label
		{
			get
			{
				return _realGroup.Label;
			}
			set
			{
				if (_realGroup.Label != value)
				{
					_realGroup.Label = value;
					RaiseComponentChanged();
				}
			}
		}

		public string Name
		{
			get
			{
				return _realGroup.Name;
			}
			set
			{
				if (_realGroup.Name != value)
				{
					_realGroup.Name = value;
					RaiseComponentChanged();
				}
			}
		}

		public BreakLocation PageBreakLocation
		{
			get { return _realGroup.PageBreak; }
			set
			{
				if (_realGroup.PageBreak != value)
				{
					_realGroup.PageBreak = value;
					RaiseComponentChanged();
				}
			}
		}

		public StartNewPage NewPage
		{
			get { return _realGroup.NewPage; }
			set
			{
				if (_realGroup.NewPage != value)
				{
					_realGroup.NewPage = value;
					RaiseComponentChanged();
				}
			}
		}

		[TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Parent
		{
			get
			{
				return _realGroup.Parent;
			}
			set
			{
				if (_realGroup.Parent != value)
				{
					_realGroup.Parent = value;
					RaiseComponentChanged();
				}
			}
		}

		public static explicit operator Group(GroupWrapper group)
		{
			return group._realGroup;
		}

		private Group _realGroup;
		private ReportItem _owner;
		private ExpressionInfoCollectionBindingList _groupExpressions;
		#region Component Members

		public new event EventHandler Disposed;

		/// <summary>
		/// Always reads null and ignores assignment when accessed through a GroupWrapper reference.
		/// Because this member uses new, a Component reference still reaches the base Site.
		/// </summary>
		public new ISite Site
		{
			get => null;
			set { }
		}

		#endregion
		/// <summary>
		/// Does nothing when called on a GroupWrapper reference. A call through IDisposable or
		/// Component goes to Component.Dispose, since this method hides it rather than overriding
		/// it.
		/// </summary>
		public new void Dispose()
		{
			
		}
	}
}
