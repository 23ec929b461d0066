/*
 * Glyph is an empty type that is passed to the mouse handlers. InheritedControlBehavior blocks
 * interaction with disabled surface items. A mouse down on a disabled item captures the group,
 * move events are swallowed while captured or disabled, and mouse up releases the capture. Drag
 * enter on a disabled item refuses the drop with None, and drag over is swallowed for inherited
 * items.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using SelectionRule = GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer.SelectionRule;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class Glyph
	{
		public Glyph() { }
	}

	internal sealed class InheritedControlBehavior : SectionBehaviorBase
	{
		private bool _captured;

		public InheritedControlBehavior(SectionSurface surfaceItem) : base(surfaceItem)
		{ }

		public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (SurfaceItem.IsDisabled)
			{
				// block for disabled controls, but select them
				Group.Capture(this, true);
				_captured = true;

				e.Handled = true;
			}
		}

		public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
		{
			// Moves are swallowed for a disabled item even without capture, for example when the
			// press started elsewhere.
			if (_captured || SurfaceItem.IsDisabled)
			{
				e.Handled = true; // block for disabled controls
			}
		}

		public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (_captured)
			{
				Group.Release(this);
				_captured = false;

				e.Handled = true; // block for disabled controls
			}
		}

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			if (SurfaceItem.IsDisabled)
			{
				e.Effect = DragDropEffects.None;
				e.Handled = true;
			}
		}

		public override void OnDragOver(BehaviorDragEventArgs e)
		{
			// This checks IsInherited rather than IsDisabled, so drag over is marked handled for
			// every inherited item and the effect is left as already set.
			if (SurfaceItem.IsInherited)
			{
				e.Handled = true;
			}
		}
	}
}
