/*
 * Exposes each shadow property of a composite wrapper as a designer action property item, in the
 * order the shadow collection enumerates them.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class CompositePropertyActionList : DesignerActionList
    {
        private readonly CompositeProperty compositeProperty;
        /// <summary>
        /// The as-casts yield null when the wrapper is not an IComponent.
        /// </summary>
        public CompositePropertyActionList(CompositeProperty compositeProperty)
            : base(compositeProperty as IComponent)
        {
            this.compositeProperty = compositeProperty;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var items = new DesignerActionItemCollection();
            foreach (PropertyDescriptor prop in compositeProperty.ShadowProperties.PropertyDescriptors)
            {
                items.Add(new DesignerActionPropertyItem(prop, compositeProperty as IComponent));
            }
            return items;
        }
    }
}
