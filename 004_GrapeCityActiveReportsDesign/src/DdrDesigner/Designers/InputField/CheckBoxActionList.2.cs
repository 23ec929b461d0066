/*
 * Builds the smart-tag items for the check box designer: one property item for each shadow
 * property that belongs to CustomReportItem, then the designer's general actions, then command
 * items inferred from this list.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal class CheckBoxActionList : CustomItemActionList
	{
		internal CheckBoxActionList(CheckboxInputDesigner designer) : base(designer.ReportItem)
		{
			_designer = designer;
		}

		/// <summary>
		/// See <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Actions.BaseActionList.GetSortedActionItems" />
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			foreach (PropertyDescriptor propertyDescriptor in _designer.ShadowProperties.PropertyDescriptors)
			{
				if (!ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(GrapeCity.ActiveReports.PageReportModel.CustomReportItem)))
				{
					continue;
				}
				var actionCollection = items;
				var descriptor = propertyDescriptor;
				IComponent component;
				// A descriptor whose component type is CustomReportItemDesigner or one of its
				// bases edits the designer itself; any other descriptor edits the underlying
				// report item.
				if (!propertyDescriptor.ComponentType.IsAssignableFrom(typeof(CustomReportItemDesigner)))
				{
					component = _designer.ReportItem;
				}
				else
				{
					component = _designer;
				}
				actionCollection.Add(new PropertyActionItem(descriptor, component));
			}
			foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
			{
				items.Add(item);
			}
			// Runs last so it sees every property and general item already added.
			InferCommandItems(this, items);
			return items;
		}
	}
}
