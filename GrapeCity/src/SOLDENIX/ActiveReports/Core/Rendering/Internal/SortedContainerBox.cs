/*
 * Base for container boxes that expose their children in sorted order and walk them for link areas
 * and for finding the lowest child bottom that fits on a page.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal abstract class SortedContainerBox : LayoutBox2 {
		public abstract System.Collections.Generic.List<LayoutBox2> SortedChildren {
            get;
        }

		protected SortedContainerBox(IBoxContent content, ILayoutBox container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType type, RenderContext environment) : base(content, container, type, environment) { }

        public override void FillInteractivityMap(GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.IHasActionsMap actionsMap, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, System.Drawing.PointF location) {
            base.FillInteractivityMap(actionsMap, area, location);
            foreach (var child in SortedChildren) {
				// Children receive the caller's location plus this box's own location, so for
				// example location (5, 0) and box location (10, 20) give (15, 20).
				var childLocation = new System.Drawing.PointF(location.X + Location.X, location.Y + Location.Y);
                child.FillInteractivityMap(actionsMap, area, childLocation);
            }
        }

        internal override float FindFloatBottom(float pageBottom, float lastBottom, float offset) {
            // Scans children in sorted order; the first child that straddles pageBottom decides
            // the result through its own FindFloatBottom, taking its top as the offset.
            if (HasChildren) {
                for (int index = 0; index < SortedChildren.Count; index++) {
                    LayoutBox2 child = SortedChildren[index];
                    float childTop = offset + child.Location.Y;
                    float childBottom = childTop + child.Size.Height;
                    ListMarkerBox floatBox = (child as ListItemBox)?.Marker;
					if (floatBox != null)
						childBottom = System.Math.Max(childBottom, childTop + floatBox.Location.Y + floatBox.Size.Height);

					if (childBottom > pageBottom && childTop < pageBottom) {
						return child.FindFloatBottom(pageBottom, lastBottom, childTop);
					}
					else if (childBottom < pageBottom && childBottom > lastBottom) {
						lastBottom = childBottom;
					}
                }
                return lastBottom;
            }
			else return base.FindFloatBottom(pageBottom, lastBottom, offset);
		}
	}
}
