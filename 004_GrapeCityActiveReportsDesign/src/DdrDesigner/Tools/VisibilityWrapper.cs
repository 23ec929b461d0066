/*
 * Exposes a report item's Visibility, the Hidden expression and ToggleItem, as a Component for
 * property grid editing. Setters write through to the wrapped Visibility only when the value
 * differs, then report a component change on the owning ReportItem so the designer records the
 * edit. The explicit cast returns the wrapped Visibility. Equality compares Hidden and ToggleItem.
 */
using GrapeCity.ActiveReports.Design.Win.Internal.Reporting.PageReport;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class VisibilityWrapper : Component, IComparable, IVisibilityWrapper
    {
        private Visibility _realVisibility;
        private ReportItem _owner;

        /// <summary>
        /// Leaves _owner null, so changes are not reported until Initialize supplies an owner.
        /// </summary>
        public VisibilityWrapper()
        {
            _realVisibility = new Visibility();
        }

        public VisibilityWrapper(Visibility visibility, ReportItem owner)
        {
            Initialize(visibility, owner);
        }

        /// <summary>
        /// Can rebind an existing wrapper to another Visibility and owner.
        /// </summary>
        public void Initialize(Visibility realVisibility, ReportItem owner)
        {
            this._realVisibility = realVisibility;
            this._realVisibility.Hidden = this._realVisibility.Hidden;
            _owner = owner;
        }

        private void RaiseComponentChanged()
        {
            // Without an owner, a site or the service, the change goes unreported.
            IComponentChangeService? changeService = _owner?.Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changeService == null)
                return;
            changeService.OnComponentChanged(_owner, null, null, null);
        }

        [TypeConverter(typeof(BooleanExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo? Hidden
        {
            get { return _realVisibility.Hidden; }
            set
            {
                // Setting an equal value raises no component change.
                if (_realVisibility.Hidden != value)
                {
                    _realVisibility.Hidden = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the object name of another control whose toggle "Hidden" must toggle this object's Visibility.
        /// </summary>	
        [TypeConverter(typeof(ToggleItemConverter))]
        public string ToggleItem
        {
            get { return this._realVisibility.ToggleItem; }
            set
            {
                if (_realVisibility.ToggleItem != value)
                {
                    _realVisibility.ToggleItem = value;
                    RaiseComponentChanged();
                }
            }
        }

        public static explicit operator Visibility(VisibilityWrapper visibility)
        {
            return visibility._realVisibility;
        }

        // Implementation of IComparable interface.
        // Is required for core PropertyGrid control to compare 2 objects of VisibilityWrapper type
        public int CompareTo(object obj)
        {
            // Returns 0 only for another VisibilityWrapper with equal Hidden and ToggleItem, and
            // -1 otherwise, including null. It tests equality and gives no ordering.
            if (obj is VisibilityWrapper)
            {
                VisibilityWrapper? visibilityWrapper = obj as VisibilityWrapper;
                if (visibilityWrapper!.Hidden == _realVisibility.Hidden)
                {
                    if (visibilityWrapper.ToggleItem == _realVisibility.ToggleItem)
                        return 0;
                }
            }
            return -1;
        }

        public override bool Equals(object? obj)
        {
            // Equality therefore follows the Hidden and ToggleItem comparison in CompareTo.
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // Equal wrappers share a ToggleItem, so they get equal hash codes.
            return _realVisibility.ToggleItem.Length;
        }
    }
}
