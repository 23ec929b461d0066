/*
 * Builds a designer action list for a composite property. Each of its shadow properties becomes
 * one property action item, in the order the shadow collection enumerates them.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CompositePropertyActionList : DesignerActionList
	{
		public CompositePropertyActionList(CompositeProperty compositeProperty)
			:base(compositeProperty as IComponent)
		{
			this.compositeProperty = compositeProperty;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();

			foreach (PropertyDescriptor prop in compositeProperty.ShadowProperties.PropertyDescriptors)
				items.Add(new PropertyDescriptorActionItem(prop, compositeProperty as IComponent));

			return items;
		}

		private readonly CompositeProperty compositeProperty;
	}
}
