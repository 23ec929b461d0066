/*
 * Base for designer panels that group controls around one component, which must be non-null; both
 * the constructor and the Component setter enforce this. InitializeComponent is virtual and runs
 * from the base constructor inside a layout suspension. An override therefore executes before the
 * derived constructor body has assigned its own fields.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class SmartPanelControlGroupingBase : DesignerActionContainer
	{
		protected object _component;

		protected SmartPanelControlGroupingBase(IServiceProvider serviceProvider, object component) : base(serviceProvider)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			_component = component;

			using (new SuspendLayoutTransaction(this))
			{
				InitializeComponent();
			}
		}

		protected object Component
		{
			get { return _component; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("component");
				_component = value;
			}
		}

		protected virtual void InitializeComponent()
		{
			Controls.Clear();
		}
	}
}
