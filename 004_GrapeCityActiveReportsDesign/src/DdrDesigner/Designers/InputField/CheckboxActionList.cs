/*
 * Builds the smart-tag action list for the checkbox input designer: designer-relevant shadow
 * properties first, then the designer's general actions, then command items inferred from verbs.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    internal class CheckBoxActionList : ColorActionList
	{
        private readonly CheckboxInputDesigner _designer;

		internal CheckBoxActionList(CheckboxInputDesigner designer) : base(designer.ReportItem)
		{
			_designer = designer;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

			foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
			{
				if (ReportComponentDesigner.IsDesignerProperty(pd, typeof(CustomReportItem)))
				{
					// Properties declared on CustomReportItemDesigner or one of its base types or
					// interfaces are edited on the designer itself; all others target the
					// underlying report item.
					actionItems.Add(new PropertyDescriptorActionItem(pd, pd.ComponentType.IsAssignableFrom(typeof(CustomReportItemDesigner)) ? _designer : _designer.ReportItem));
				}
			}

			foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
			{
				actionItems.Add(item);
			}

			// find any verbs that match a command and go with that heading.
			InferCommandItems(this, actionItems);

			return actionItems;
		}
	}
}
