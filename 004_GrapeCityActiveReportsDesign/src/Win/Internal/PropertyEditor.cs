using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// A row of a smart panel page: the caption above the editor of one property of a component
	/// (the sparkline and bullet chart pages build their pages from these). It is the designer's
	/// typed value editor with its label above.
	/// </summary>
	internal class PropertyEditor : TypedValueEditor
	{
		private readonly LabelEx _spacingSource;

		public PropertyEditor(IServiceProvider serviceProvider, string caption, object component, string propertyName)
			: this(serviceProvider, caption, ComponentProperty.Create(component, propertyName))
		{
		}

		public PropertyEditor(IServiceProvider serviceProvider, string caption, System.ComponentModel.PropertyDescriptor property, object component)
			: this(serviceProvider, caption, ComponentProperty.Create(property, component))
		{
		}

		/// <summary>
		/// For a sub-property (a line's color or width, a fill's colors) bound on the report item.
		/// </summary>
		public PropertyEditor(IServiceProvider serviceProvider, string caption, BindingFactory binding)
			: this(serviceProvider, caption, ComponentProperty.Create(binding.Property, binding.Component))
		{
		}

		private PropertyEditor(IServiceProvider serviceProvider, string caption, ComponentProperty property)
			: base(serviceProvider, LayoutStyle.LabelAbove, caption, property)
		{
			_spacingSource = new LabelEx(serviceProvider, null);
			Disposed += (s, e) => _spacingSource.Dispose();
		}

		/// <summary>
		/// The control spacing the pages indent this row by.
		/// </summary>
		public ControlInfo ControlInfo => _spacingSource.ControlInfo;
	}
}
