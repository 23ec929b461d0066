using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using WrappedVisibility = GrapeCity.ActiveReports.PageReportModel.Visibility;
	using DesignReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

	/// <summary>
	/// Class that defines a visibility node.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class VisibilityWrapper : Component, IComparable, IVisibilityWrapper
	{
		/// <summary>
		/// Wraps a report item's Visibility so that edits in the property grid notify the owning
		/// item's change service.
		/// </summary>
		private WrappedVisibility _realVisibility;
		private DesignReportItem _owner;

		#region Ctor
		/// <summary>
		/// Initializes a new instance of the VisibilityWrapper class.
		/// </summary>
		public VisibilityWrapper()
		{
			// With this constructor the owner stays null, so edits raise no change notification
			// until Initialize supplies one.
			_realVisibility = new WrappedVisibility();
		}

		/// <summary>
		/// Initializes a new instance of the VisibilityWrapper class.
		/// </summary>
		/// <param name="visibility">Wrapped visibility.</param>
		/// <param name="owner">Owner control.</param>
		public VisibilityWrapper(WrappedVisibility visibility, DesignReportItem owner)
		{
			Initialize(visibility, owner);
		}
		#endregion

		#region IVisibilityWrapper Members

		/// <summary>
		/// Must be called with a non-null visibility; the self-assignment below dereferences it at
		/// once.
		/// </summary>
		public void Initialize(WrappedVisibility realVisibility, DesignReportItem owner)
		{
			_realVisibility = realVisibility;
			// trigger the change event of the ExpressionInfo element
			_realVisibility.Hidden = _realVisibility.Hidden;
			_owner = owner;
		}

		#endregion

		/// <summary>
		/// Nothing is raised when the owner or its site is missing, or when the site offers no
		/// change service.
		/// </summary>
		private void RaiseComponentChanged()
		{
			// need to raise this to ensure the property grid uses
			// updated property object.
			if (_owner != null && _owner.Site != null)
			{
				// The owner, not this wrapper, is reported as changed, so the grid refreshes the
				// report item.
				IComponentChangeService svc = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (svc != null)
					svc.OnComponentChanged(_owner, null, null, null);
			}
		}

		/// <summary>
		/// Gets or sets an expression that is the attribute of the Visibility element
		/// </summary>
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Hidden
		{
			get
			{
				return _realVisibility.Hidden;
			}
			set
			{
				// The value is only set, and the change only raised, when it differs, which avoids
				// extra notifications.
				if (_realVisibility.Hidden != value)
				{
					_realVisibility.Hidden = value;
					RaiseComponentChanged();
				}
			}
		}
		/// <summary>
		/// Gets or sets the visibility toggle item
		/// </summary>
		[TypeConverter(typeof(ToggleItemConverter))]
		public string ToggleItem
		{
			get
			{
				return _realVisibility.ToggleItem;
			}
			set
			{
				if (_realVisibility.ToggleItem != value)
				{
					_realVisibility.ToggleItem = value;
					RaiseComponentChanged();
				}
			}
		}

		public static explicit operator WrappedVisibility(VisibilityWrapper visibility)
		{
			return visibility._realVisibility;
		}

		/// <summary>
		/// Compares to object
		/// </summary>
		public int CompareTo(object obj)
		{
			// Any other type, or a null, gives -1. This is an equality test rather than an
			// ordering, since 1 is never returned.
			if (obj is VisibilityWrapper)
			{
				VisibilityWrapper vis = obj as VisibilityWrapper;
				// Hidden is compared with ==, so the result rests on how ExpressionInfo defines
				// that operator.
				if (vis.Hidden == this._realVisibility.Hidden)
				{
					if (vis.ToggleItem == this._realVisibility.ToggleItem)
					{
						return 0;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Overridden to return the CompareTo command
		/// </summary>
		public override bool Equals(object obj)
		{
			// Equality follows CompareTo, so two wrappers are equal when Hidden and ToggleItem
			// both match.
			return this.CompareTo(obj) == 0;
		}

		/// <summary>
		/// Returns the hashcode
		/// </summary>
		public override int GetHashCode()
		{
			// The hash uses only the toggle item's length, so items equal under Equals get the
			// same hash, but a null toggle item throws here.
			return _realVisibility.ToggleItem.Length;
		}
	}
}
