using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Styles = GrapeCity.ActiveReports.PageReportModel.Style.StyleChilds;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Describes a single part of a chart in the designer.
	/// </summary>
	[Designer(typeof(ChartPartDesigner), typeof(IDesigner))]
	internal class ChartPartDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild
	{
		#region fields
		private ChartDesigner _chartDesigner;
		private GrapeCity.ActiveReports.PageReportModel.Chart _chart;
		private IComponentChangeService _componentChangeService;
		private int _numberGliph;
		#endregion

		#region ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="ChartPartDescriptor" /> class.
		/// </summary>
		public ChartPartDescriptor() { }
		#endregion

		#region props
		/// <summary>
		/// Gets the chart.
		/// </summary>
		/// <value>
		/// The chart.
		/// </value>
		internal GrapeCity.ActiveReports.PageReportModel.Chart Chart
		{
			get { return _chart; }
		}
		/// <summary>
		/// Gets the designer.
		/// </summary>
		/// <value>
		/// The designer.
		/// </value>
		internal ChartDesigner Designer
		{
			get { return _chartDesigner; }
		}
		/// <summary>
		/// Initializes the specified chart designer.
		/// </summary>
		/// <param name="chartDesigner">The chart designer.</param>
		/// <param name="partType">Type of the part.</param>
		/// <param name="numberGliph">The number gliph.</param>
		internal virtual void Initialize(ChartDesigner chartDesigner, GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerController.ChartParts partType, int numberGliph)
		{
			// The base overload runs InitActionList before the glyph number is stored, so action
			// lists cannot see it.
			Initialize(chartDesigner, partType);
			_numberGliph = numberGliph;
		}
		internal virtual void Initialize(ChartDesigner chartDesigner, GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerController.ChartParts partType)
		{
			_chartDesigner = chartDesigner;
			_chart = _chartDesigner.ReportItem;
			InitActionList();
		}
		/// <summary>
		/// Initializes the action list.
		/// </summary>
		protected virtual void InitActionList() { }
		private IComponentChangeService ComponentChangeService
		{
			get
			{
				// The service is cached only once found; while the chart has no site, each access
				// looks again.
				if (_componentChangeService == null)
				{
					System.ComponentModel.ISite site = Chart.Site;
					if (site != null)
					{
						_componentChangeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
					}
				}
				return _componentChangeService;
			}
		}
		/// <summary>
		/// Raises the component changed.
		/// </summary>
		protected void RaiseComponentChanged()
		{
			// Without a site there is no change service, and the change goes unreported.
			if (ComponentChangeService != null)
			{
				// Changes are reported against the chart itself, with no member or values, so the
				// designer treats the whole chart as changed.
				ComponentChangeService.OnComponentChanged(Chart, null, null, null);
			}
		}

		public ReportItem Parent
		{
			get { return Chart; }
		}
		#endregion
	}


	/// <summary>
	/// The design class for the <see cref="ChartPartDescriptor" />.
	/// </summary>
	internal sealed class ChartPartDesigner : IDesigner
	{
		private ChartPartDescriptor _chartPart;
		#region IDesigner Members
		/// <summary>
		/// Disposes the current instance.
		/// </summary>
		public void Dispose()
		{
		}
		/// <summary>
		/// Performs the default action.
		/// </summary>
		public void DoDefaultAction() { }
		/// <summary>
		/// Initializes the specified component.
		/// </summary>
		/// <param name="component">The component.</param>
		public void Initialize(System.ComponentModel.IComponent component)
		{
			_chartPart = component as ChartPartDescriptor;
		}
		/// <summary>
		/// Gets the component.
		/// </summary>
		/// <value>
		/// The component.
		/// </value>
		public System.ComponentModel.IComponent Component
		{
			get { return _chartPart; }
		}
		/// <summary>
		/// Gets the verbs.
		/// </summary>
		/// <value>
		/// The verbs.
		/// </value>
		public DesignerVerbCollection Verbs
		{
			// Verbs come from the chart's designer, so every part offers the chart's commands.
			get { return _chartPart.Designer.Verbs; }
		}

		#endregion
	}


	internal class StyledPartDescriptor : ChartPartDescriptor
	{
		protected object _realPart;
		private PropertyInfo _styleProperty;
		private StyleDesigner _styleDesigner;

		protected override void InitActionList()
		{
			ActionLists.Add(new ChartPartActionList(this));
		}
		/// <summary>
		/// Gets the style property info.
		/// </summary>
		/// <value>
		/// The style property info.
		/// </value>
		protected PropertyInfo StylePropertyInfo
		{
			get
			{
				if (_styleProperty == null)
				{
					_styleProperty = _realPart.GetType().GetProperty("Style");
				}
				return _styleProperty;
			}
		}
		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		/// <value>
		/// The style.
		/// </value>
		public virtual Style Style
		{
			// The style is read by reflection from a public "Style" property on the wrapped part;
			// if the part has no such property, StylePropertyInfo is null and this throws.
			get { return (Style)StylePropertyInfo.GetValue(_realPart, null); }
			set
			{
				// Assigning the current style again returns early, so no change notification or
				// undo entry is recorded.
				if (Style == value)
					return;
				// The update scope is opened on the owning chart's component, so the change and
				// its notification are grouped with the chart rather than with this descriptor.
				using (new ComponentUpdate.ComponentUpdate(Designer.Component))
				{
					StylePropertyInfo.SetValue(_realPart, value, null);
					RaiseComponentChanged();
				}
			}
		}
		public override ShadowPropertyCollection ShadowProperties
		{
			get
			{
				// Shadow properties may rely on the registered styles, so the style designer is
				// set up before the base collection is returned.
				EnsureStyleDesignerInitialized();
				return base.ShadowProperties;
			}
		}
		public override StyleDesigner StyleDesigner
		{
			get
			{
				EnsureStyleDesignerInitialized();
				return _styleDesigner;
			}
		}
		private void EnsureStyleDesignerInitialized()
		{
			if (_styleDesigner != null)
				return;
			// The style designer is created on first access and reused afterwards; a null
			// StyleProperties becomes an empty array so construction never receives null.
			_styleDesigner = new StyleDesigner(Style, Chart, StyleProperties ?? new Styles[0]);
			RegisterStyles(this);
		}
	}
}
