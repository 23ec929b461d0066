/*
 * Provides the report item members shared by dashboard components, answering queries from the
 * property bag given to Initialize under fixed keys such as Name, Width or Hidden. Initialize must
 * run first. Most getters read and cast a bag entry on every call, while Hidden caches its bag
 * value. Services are resolved through the bag's Report entry, and the table-of-contents anchor
 * comes from the document map provider obtained that way.
 */
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using gcaacore = GrapeCity.ActiveReports.Core;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
	/// <summary>
	/// Base class for all report items.
	/// </summary>
	internal abstract class ReportItemBase : IReportItem, IDocumentMapItem, ITocAnchoredItem
	{
		/********************** Fields **********************/
		private IDataScope _dataScope;
		private IPropertyBag _propertyBag;
		private ReportItemProgramBase _reportItemDefinition;
		private bool? _hidden;

		protected IDataScope DataScope
		{
			get { return _dataScope; }
		}

		protected IPropertyBag PropertyBag
		{
			get { return this._propertyBag; }
		}

		internal ReportItemProgramBase ReportItemDefinition
		{
			get { return _reportItemDefinition; }
		}

		#region IServiceProvider Members
		public object GetService(Type service)
		{
			// The report is read from the bag on each call. A request for IReport returns it
			// directly, even when it is null; any other service is delegated to the report, or
			// yields null when there is none.
			IReport report = this.PropertyBag.GetValue("Report") as IReport;

			if (service == typeof(IReport))
				return report;

			if (report == null)
				return null;
			else
				return report.GetService(service);
		}
		#endregion

		public IEnumerable<IRenderComponent> RenderComponents
		{
			get { return Enumerable.Empty<IRenderComponent>(); }
		}

		#region IReportItem Members

		public virtual void Initialize(IDataScope dataScope, IPropertyBag properties)
		{
			// The bag is required because every member reads from it; a null dataScope is accepted
			// here.
			if (properties == null)
				throw new ArgumentNullException("properties");
			this._dataScope = dataScope;
			this._propertyBag = properties;
			// The as cast leaves the definition null when the entry is missing or of another type;
			// StyleName then throws NullReferenceException.
			this._reportItemDefinition = properties.GetValue("ReportItemDefinition") as ReportItemProgramBase;
		}

		public ChangeResult OnClick(IReportItem source, int globalX, int globalY, String hyperlink, MouseButton button)
		{
			return ChangeResult.None;
		}

		public string Name
		{
			get { return (string)this.PropertyBag.GetValue("Name"); }
		}

		public string DataElementName
		{
			get { return (string)this.PropertyBag.GetValue("DataElementName"); }
		}

		public DataElementOutput DataElementOutput
		{
			get { return (DataElementOutput)this.PropertyBag.GetValue("DataElementOutput"); }
		}

		public Length Top
		{
			get { return (Length)this.PropertyBag.GetValue("Top"); }
		}

		public Length Left
		{
			get { return (Length)this.PropertyBag.GetValue("Left"); }
		}

		public Length Width
		{
			get { return (Length)this.PropertyBag.GetValue("Width"); }
		}

		public Length Height
		{
			get { return (Length)this.PropertyBag.GetValue("Height"); }
		}

		public string Bookmark
		{
			// Convert.ToString turns a missing entry into an empty string, unlike the direct casts
			// in Name or ToggleItem, which return null.
			get { return Convert.ToString(this.PropertyBag.GetValue("Bookmark")); }
		}

		public string ToolTip
		{
			get { return Convert.ToString(this.PropertyBag.GetValue("ToolTip")); }
		}

		public string Label
		{
			get { return Convert.ToString(this.PropertyBag.GetValue("Label")); }
		}

		public int ZIndex
		{
			// The unboxing cast throws NullReferenceException when ZIndex is missing and
			// InvalidCastException when it is stored as another type.
			get { return (int)this.PropertyBag.GetValue("ZIndex"); }
		}

		public IStyle Style
		{
			get { return (IStyle)this.PropertyBag.GetValue("Style"); }
		}

		private bool GetOriginalVisibility()
		{
			// A missing Hidden entry converts to false, so the item is visible by default.
			return Convert.ToBoolean(this.PropertyBag.GetValue("Hidden"));
		}

		public bool Hidden
		{
			get
			{
				// A HiddenFunc delegate decides on every call, ahead of both the cached flag and
				// any value assigned through the setter. Without one, the bag's Hidden entry is
				// read once and cached.
				var evaluator = this.PropertyBag.GetValue("HiddenFunc") as Func<bool>;
				if (evaluator != null)
					return evaluator();

				if (!_hidden.HasValue)
					_hidden = GetOriginalVisibility();
				return (bool)_hidden;
			}
			set
			{
				// Has an effect only while the bag holds no HiddenFunc delegate.
				_hidden = value;
			}
		}

		public IAction Action
		{
			get { return null; }
		}

		public string ToggleItem
		{
			get { return (string)this.PropertyBag.GetValue("ToggleItem"); }
		}

		public bool IsDynamicallyHidden
		{
			get
			{
				// Direct unboxing, so a missing IsDynamicallyHidden entry throws.
				return (bool)PropertyBag.GetValue("IsDynamicallyHidden");
			}
		}

		public string StyleName
		{
			get
			{
				return ReportItemDefinition.StyleName;
			}
		}

        public TargetDeviceKind TargetDevice
        {
            get { return (TargetDeviceKind)PropertyBag.GetValue("Target"); }
        }

        public virtual bool KeepTogether
        {
            get { return (bool)this.PropertyBag.GetValue("KeepTogether"); }
        }

        #endregion

        #region ITocAnchoredItem Members
        private IDocumentMapProvider DocumentMapProvider
        {
            get
            {
                // Resolved through GetService on each access, so a bag without a Report gives no
                // provider.
                return GetService(typeof(IDocumentMapProvider)) as IDocumentMapProvider;
            }
        }

        string ITocAnchoredItem.Anchor
        {
            get
            {
                // Returns an empty string when there is no provider; otherwise returns the
                // bookmark of the node the provider finds for this item.
                return DocumentMapProvider == null ? String.Empty : DocumentMapProvider.FindNode(this).Bookmark;
            }
        }

        #endregion
    }
}
