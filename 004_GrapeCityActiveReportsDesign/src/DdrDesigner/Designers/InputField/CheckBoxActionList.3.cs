/*
 * Builds the smart-tag action list for a checkbox input designer. GetSortedActionItems walks the
 * designer's shadow properties and keeps those that IsDesignerProperty accepts for
 * CustomReportItem. Each kept property is bound to either the designer or its report item. The
 * designer's general actions are then appended, and InferCommandItems receives the filled
 * collection.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal partial class CheckBoxActionList : InputActionListBase
	{
		internal CheckBoxActionList(CheckboxInputDesigner designer)
			: base(designer.ReportItem)
		{
			// The designer is kept so the list can read its shadow properties and general actions;
			// the base constructor receives only the report item.
			_designer = designer;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var designerActionItemCollection = new DesignerActionItemCollection();
			foreach (PropertyDescriptor propertyDescriptor in _designer.ShadowProperties.PropertyDescriptors)
			{
				if (ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(CustomReportItem)))
				{
					var designerActionItemCollection1 = designerActionItemCollection;
					var propertyDescriptor1 = propertyDescriptor;
					// If the property's declaring type is CustomReportItemDesigner or one of its
					// base types or interfaces, the designer is the target object. Any other
					// declaring type binds the item to the report item.
					var reportItem = (IComponent) (propertyDescriptor.ComponentType.IsAssignableFrom(typeof (CustomReportItemDesigner))
						? _designer
						: _designer.ReportItem);
					designerActionItemCollection1.Add(new DesignerActionPropertyItem(propertyDescriptor1, reportItem));
				}
			}
			foreach (DesignerActionItem designerActionItem in _designer.GetGeneralActionList(this))
				designerActionItemCollection.Add(designerActionItem);
			InferCommandItems(this, designerActionItemCollection);
			return designerActionItemCollection;
		}
	}
}
