/*
 * Supplies the mouse, keyboard, paint and snap-line handling for a banded list on the design
 * surface, using nested glyphs and behaviors that all read state from one owning
 * BandedListDesigner: its band list, its active band, its conversion service and its transaction
 * methods. Band behaviors set the active band when a band is clicked or dragged over. The list
 * behavior then forwards key presses and field drops to that band's behavior, or falls back to its
 * own base handling. Resizing runs inside a designer transaction, syncs parent, own and child
 * designers in that order, and always calls UpdateCustomReportItemAndNotify before EndTransaction.
 * Title glyphs paint band names: one above the selected band, and one along the right of each
 * visible band.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	/// <summary>
	/// Component designer
	/// </summary>
	[ToolboxItem(false),
	 DesignerName("BandedList"),
	 ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp"),
	 Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA"),
	 EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
	{
		#region SelectionGlyph class
		/// <summary>
		/// Selection glyph
		/// </summary>
		private sealed partial class SelectionGlyph : Glyph
		{
			/// <summary>
			/// Initialization
			/// </summary>
			internal SelectionGlyph(BandedListDesigner designer) : base(new DefaultControlBehavior())
			{
				_designer = designer;
				// The glyph owns this transparent copy and frees it in Dispose.
				_selectionImage = ImageTools.MakeTransparentCopy(CommonResources.BandedListSelection);
			}

			/// <summary>
			/// Computes the image bounds and returns the bounds of the control glyph.
			/// </summary>
			/// <value></value>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _selectionImage == null)
					{
						return new Rectangle();
					}
					//
					// Determine placement
					//
					_imageBounds = new Rectangle(0, 0, _selectionImage.Width, _selectionImage.Height);
					// This getter has a side effect: it recomputes _imageBounds, which GetHitTest
					// and Paint then use, yet it returns the control glyph's bounds and not the
					// image's. Bounds must therefore be read first for the handle position to be
					// current.
					_imageBounds.Location = _designer.BehaviorService.ControlToAdornerWindow(_designer);

					// The handle sits one image width to the right of the designer's adorner
					// origin and is raised by half its height. For example, a 16x16 image with
					// origin (100,50) lands at (116,42).
					_imageBounds.X += _imageBounds.Width;
					_imageBounds.Y -= _imageBounds.Height / 2;
					//
					return _designer.ControlGlyph.Bounds;
				}
			}

			/// <summary>
			/// Component designer
			/// </summary>
			public override Control ComponentDesigner
			{
				get { return _designer; }
			}

			/// <summary>
			/// Component
			/// </summary>
			public override IComponent Component
			{
				get { return _designer.Component; }
			}

			/// <summary>
			/// Handle cursor
			/// </summary>
			/// <param name="pt"></param>
			/// <returns></returns>
			public override Cursor GetHitTest(Point pt)
			{
				// Only the handle area answers. It gives the behavior's own cursor when the
				// behavior refuses to move the glyph, and SizeAll otherwise. A null result means
				// the point is not on this glyph.
				if (_imageBounds.Contains(pt))
				{
					return Behavior != null && !Behavior.CanMoveGlyph(this) ? Behavior.Cursor : Cursors.SizeAll;
				}

				return null;
			}

			/// <summary>
			/// Paint
			/// </summary>
			/// <param name="pe"></param>
			public override void Paint(PaintEventArgs pe)
			{
				// Draws the image at its natural size, at the position last computed by Bounds.
				pe.Graphics.DrawImageUnscaled(_selectionImage, _imageBounds);
			}

			/// <summary>
			/// Disposer.
			/// </summary>
			internal void Dispose()
			{
				// The null check and reset make a second Dispose call do nothing.
				if (_selectionImage != null)
				{
					_selectionImage.Dispose();
					_selectionImage = null;
				}
			}

			public override Guid UIContext => DesignUIContexts.BandedListUIContext;
		}

		#endregion

		#region ReportItemBodyGlyph class

		private sealed partial class BandedListGlyph : ReportItemBodyGlyph
		{
			#region Overrides of Glyph

			internal override IEnumerable<SnapLinePoint> GetFixedPoints()
			{
				// Begins with the base points, then adds band edges, all measured against the
				// body.
				var componentBoundsAsTwips = GetComponentBoundsAsTwips();
				var points = new List<SnapLinePoint>(base.GetFixedPoints());
				ReportComponentDesigner designer = ComponentDesigner as ReportComponentDesigner;
				Length parentTop = designer.ComponentTop;
				Length parentLeft = designer.ComponentLeft;
				// Climbs the designer chain until the parent is a BodyDesigner, adding each
				// ancestor's ComponentTop and ComponentLeft, so that parentTop and parentLeft end
				// up relative to the body. The loop relies on such an ancestor existing.
				while (!(designer.Parent is BodyDesigner))
				{
					// When the parent is a table, tablix or matrix, the child's CurrentLocation is
					// added as well, before stepping up.
					if (designer.Parent is TableDesigner || designer.Parent is TablixDesigner
														 || designer.Parent is MatrixDesigner)
					{
						DesignPoint location = ((ReportItemDesigner)(object)designer).CurrentLocation;
						parentTop += location.Top;
						parentLeft += location.Left;
					}

					designer = designer.Parent;
					parentTop += designer.ComponentTop;
					parentLeft += designer.ComponentLeft;
				}

				// calculatedTop is in twips and moves down band by band, while parentTop advances
				// by the same height as a Length.
				var calculatedTop = componentBoundsAsTwips.Top;

				foreach (var bandInfo in _designer._bands)
				{
					// For each band this adds four points: BoundTop at the left and right edges of
					// the band's top, then BoundBottom at both edges once the band height is
					// added. Each point's component box spans only that band.
					points.Add(new SnapLinePoint(SnapLineType.BoundTop, new PointF(componentBoundsAsTwips.Left,
																	 calculatedTop), HitTestPoints.HitNull)
					{
						ComponentTop = parentTop,
						ComponentLeft = parentLeft,
						ComponentBottom = parentTop + bandInfo.Height,
						ComponentRight = parentLeft + _designer.ComponentWidth
					});
					points.Add(new SnapLinePoint(SnapLineType.BoundTop, new PointF(componentBoundsAsTwips.Right,
																	 calculatedTop), HitTestPoints.HitNull)
					{
						ComponentTop = parentTop,
						ComponentLeft = parentLeft,
						ComponentBottom = parentTop + bandInfo.Height,
						ComponentRight = parentLeft + _designer.ComponentWidth
					});

					// Example: with a top of 1000 twips and bands of 720 and 360 twips, the band
					// tops are 1000 and 1720 and the bottoms are 1720 and 2080.
					calculatedTop += bandInfo.Height.ToTwips();

					points.Add(new SnapLinePoint(SnapLineType.BoundBottom, new PointF(componentBoundsAsTwips.Left,
																		calculatedTop), HitTestPoints.HitNull)
					{
						ComponentTop = parentTop,
						ComponentLeft = parentLeft,
						ComponentBottom = parentTop + bandInfo.Height,
						ComponentRight = parentLeft + _designer.ComponentWidth
					});
					points.Add(new SnapLinePoint(SnapLineType.BoundBottom, new PointF(componentBoundsAsTwips.Right,
																		calculatedTop), HitTestPoints.HitNull)
					{
						ComponentTop = parentTop,
						ComponentLeft = parentLeft,
						ComponentBottom = parentTop + bandInfo.Height,
						ComponentRight = parentLeft + _designer.ComponentWidth
					});
					parentTop += bandInfo.Height;
				}
				return points.AsReadOnly();
			}

			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				// Gathers snap glyphs from every container glyph, recursively, and puts them ahead
				// of the base glyphs.
				IEnumerable<Glyph> snapGlyphs = _designer.ContainerGlyphs
												.Cast<Glyph>().SelectMany(a => a.GetAllSnapGlyphs());
				return snapGlyphs.Concat(base.GetAllSnapGlyphs());
			}

			#endregion
		}
		#endregion

		#region BandedListBehavior class
		/// <summary>
		/// Behavior
		/// </summary>
		private sealed partial class BandedListBehavior : ReportItemBehavior
		{
			/// <summary>
			/// Initialization
			/// </summary>
			internal BandedListBehavior(BandedListDesigner component)
			{
				_designer = component;
			}

			/// <summary>
			/// Resize component
			/// </summary>
			/// <param name="glyph"></param>
			protected override void ResizeComponent(Glyph glyph)
			{
				// Does nothing when the glyph's behavior forbids moving it, when there is no
				// report designer, or when the component has no site.
				if (glyph != null && glyph.Behavior != null && !glyph.Behavior.CanMoveGlyph(glyph))
					return;
				ReportComponentDesigner designer;
				if (glyph == null || (designer = glyph.ComponentDesigner as ReportComponentDesigner) == null)
					return;
				if (glyph.Component == null || glyph.Component.Site == null)
					return;
				//
				// Designer may handle a request to resize itself, as we witness in case of crosstab (as opposed to
				// other items, which usually decline it).
				//
				var fixedSize = glyph.ComponentDesigner as IFixedSizeDesigner;
				// This stays null unless the designer implements IFixedSizeDesigner and exposes a
				// glyph.
				var fixedSizeGlyph = fixedSize?.FixedSizeGlyph;
				//
				var oldLeft = designer.ComponentLeft;
				var oldTop = designer.ComponentTop;
				// The transaction and GlyphChanged are set before the try, so the finally block
				// always closes what was opened.
				designer.StartTransaction();
				_designer.GlyphChanged = true;
				try
				{
					if (fixedSizeGlyph != null)
					{
						DesignPoint pt = fixedSize.CurrentLocation;
						// Sends the fixed-size glyph the offset between the live location and the
						// stored position, before any syncing happens.
						fixedSizeGlyph.MainGlyphUpdateBeforeResize(pt.Left - oldLeft, pt.Top - oldTop);
					}

					// No component-changing notice is raised for a ControlBodyGlyph.
					if (!(glyph is ControlBodyGlyph) && designer.NotificationService != null)
					{
						designer.NotificationService.OnComponentChanging(this,
							new ComponentChangingEventArgs(designer.Component, null));
					}

					// The sync order is parents first, then this designer, then each child
					// designer.
					UpdateParentDesigners();
					designer.SynchronizeWithDesigner();
					var containerDesigner = designer as IReportItemContainerDesigner;
					if (containerDesigner?.Designers != null)
					{
						for (var i = 0; i < containerDesigner.Designers.Count; i++)
						{
							containerDesigner.Designers[i].SynchronizeWithDesigner();
						}
					}

					if (fixedSizeGlyph != null)
						fixedSizeGlyph.MainGlyphUpdate(designer.ComponentLeft - oldLeft, designer.ComponentTop - oldTop);
				}
				finally
				{
					// Runs even when syncing throws, and the item update always happens before the
					// transaction ends.
					_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
					designer.EndTransaction();
				}
			}

			public override void OnKeyDown(Glyph glyph, KeyEventArgs e)
			{
				// Keys go to the active band's behavior when one exists, and to the list's own
				// base handling otherwise.
				var activeBand = _designer.ActiveBand;
				if (activeBand != null)
				{
					activeBand.Behavior.OnKeyDown(activeBand, e);
				}
				else
				{
					base.OnKeyDown(glyph, e);
				}
			}

			/// <summary>
			/// Resizing
			/// </summary>
			/// <param name="glyph"></param>
			/// <param name="pt"></param>
			/// <returns></returns>
			protected override bool ResizeComponentDesigner(Glyph glyph, Point pt)
			{
				// Assumes the component is sited, because Site is dereferenced without a check.
				var host = _designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host == null)
				{
					return false;
				}

				if (!(glyph.ComponentDesigner is ReportComponentDesigner designer))
				{
					return false;
				}

				//Switching off the undo service.
				var undoService = host.GetService(typeof(UndoService)) as UndoService;
				var prevEnabled = false;
				if (undoService != null)
				{
					prevEnabled = undoService.Enabled;
					undoService.Enabled = false;
				}

				bool isResized;
				try
				{
					//
					// Designer may handle a request to resize itself, as we witness in case of crosstab (as opposed to
					// other items, which usually decline it).
					//
					var oldLeft = designer.ComponentLeft;
					var oldTop = designer.ComponentTop;
					// The designer's position is saved before the base resize, so the fixed-size
					// glyph receives only the change this step made.
					isResized = base.ResizeComponentDesigner(glyph, pt);
					if (isResized)
					{
						var fixedSize = designer as IFixedSizeDesigner;
						var fixedSizeGlyph = fixedSize?.FixedSizeGlyph;
						if (fixedSizeGlyph != null)
						{
							DesignPoint point = fixedSize.CurrentLocation;
							fixedSizeGlyph.MainGlyphResizing(point.Left - oldLeft, point.Top - oldTop);
						}
					}
				}
				finally
				{
					if (undoService != null)
					{
						undoService.Enabled = prevEnabled;
					}
				}

				if (isResized)
				{
					// Child syncing runs only after a resize that succeeded, and after undo is
					// back on.
					EnsureChildrenSynchronized(_designer.ReportItem);
				}

				return isResized;
			}

			/// <summary>
			/// Min bounds as parameter for align designer
			/// </summary>
			/// <param name="designer"></param>
			/// <param name="newbounds"></param>
			/// <returns></returns>
			protected override Rectangle EnsureFitMinimalDesignersBounds(CompositeReportItemDesignerBase designer, Rectangle newbounds)
			{
				var bounds = base.EnsureFitMinimalDesignersBounds(designer, newbounds);
				// Only a shrinking height is passed through EnsureNewHeight. Growing heights keep
				// the base result.
				if (bounds.Height < designer.Bounds.Height)
					bounds.Height = _designer.EnsureNewHeight(bounds.Height);
				return bounds;
			}

			public override bool OnFieldSelected(Glyph glyph, IDataObject data)
			{
				// A dropped field goes to the active band when there is one, and to the list
				// otherwise.
				if (_designer.ActiveBand == null)
				{
					return base.OnFieldSelected(glyph, data);
				}
				else
				{
					return _designer.ActiveBand.Behavior.OnFieldSelected(glyph, data);
				}
			}
		}
		#endregion

		#region BandSelectedTitleGlyph class

		private sealed partial class BandSelectedTitleGlyph : Glyph
		{
			/// <summary>
			/// The value is converted to display pixels on each read of TitleHeight.
			/// </summary>
			private static readonly Length TitleHeightLength = new Length("14pt");

			internal BandSelectedTitleGlyph(BandedListDesigner designer) : base(new BandSelectedTitleBehavior())
			{
				_designer = designer;
			}

			private int TitleHeight => _designer.ConversionService.ToDisplayHeight(TitleHeightLength);

			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _selectedBand == null)
					{
						return new Rectangle();
					}

					Rectangle bounds = _selectedBand.Bounds;
					// Places a strip one title high directly above the selected band.
					bounds.Y -= TitleHeight;
					bounds.Height = TitleHeight;

					return bounds;
				}
			}
			internal void SetSelectedBandGlyph(BandGlyph bandGlyph)
			{
				_selectedBand = bandGlyph;
				if (_selectedBand != null)
				{
					// Component becomes the band's descriptor, so selecting this glyph targets the
					// band rather than the list.
					_selectedComponent = _designer.GetBandDescriptor(_selectedBand.Band);
				}
				else
				{
					_selectedComponent = null;
				}
			}
			public override Control ComponentDesigner => _designer;
			/// <summary>
			/// Gets _selectedComponent.
			/// </summary>
			/// <value></value>
			public override IComponent Component => _selectedComponent;

			public override Cursor GetHitTest(Point pt)
			{
				if (!Bounds.Contains(pt))
				{
					return null;
				}

				return Behavior.Cursor;
			}

			public override void Paint(PaintEventArgs pe)
			{
				// An unselected glyph has empty Bounds, so nothing is painted.
				if ((Bounds.Height == 0) || (Bounds.Width == 0))
					return;

				using (var font = new Font(FontName, _designer.ConversionService.ScaleFontSize(8f)))
				{
					var controlRendering = new ControlRendering(_designer.Component.Site, null);
					controlRendering.DrawHorizontalConcaveRectangle(Bounds, pe.Graphics, null, null);
					Rectangle textLayout = new Rectangle(Bounds.Left + TextIndent,
						Bounds.Top, Bounds.Width - TextIndent, Bounds.Height);
					if (textLayout.Right > Bounds.Right)
					{
						textLayout.Width = Math.Max(0, Bounds.Right - textLayout.Left);
					}

					// The name is drawn only when the strip is taller than the font.
					if (textLayout.Height > font.Height)
					{
						// Works on a clone so the shared GenericDefault format is not changed.
						StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat;
						if (format != null)
						{
							format.LineAlignment = StringAlignment.Center;
							format.Alignment = StringAlignment.Near;
							format.Trimming = StringTrimming.Character;
							format.FormatFlags = StringFormatFlags.LineLimit;
						}

						pe.Graphics.DrawString(_selectedBand.Band.Name, font,
							SystemBrushes.ControlText, textLayout, format);
					}
				}
			}

			public override Guid UIContext => DesignUIContexts.BandedListUIContext;
		}

		#endregion

		#region BandSelectedTitleBehavior class
		/// <summary>
		/// Behavior
		/// </summary>
		private sealed class BandSelectedTitleBehavior : TransparentBehavior
		{
			/// <summary>
			/// Mouse down
			/// </summary>
			/// <param name="glyph"></param>
			/// <param name="buttons"></param>
			/// <param name="pt"></param>
			/// <returns></returns>
			public override bool OnMouseDown(Glyph glyph, MouseButtons buttons, Point pt)
			{
				// The base behavior gets the first chance. Otherwise, when a designer exists, it
				// is focused if it doesn't already hold focus, and the click is reported as
				// handled.
				if (base.OnMouseDown(glyph, buttons, pt))
				{
					return true;
				}

				if (glyph == null || glyph.ComponentDesigner == null)
				{
					return false;
				}

				if (!DesignerHelper.ContainsFocus(glyph.ComponentDesigner))
				{
					glyph.ComponentDesigner.Focus();
				}

				return true;
			}
		}
		#endregion

		#region BandTitleGlyph class

		private sealed partial class BandTitleGlyph : Glyph
		{
			/// <summary>
			/// The per-band title uses a smaller 11pt height.
			/// </summary>
			private static readonly Length TitleHeightLength = new Length("11pt");

			internal BandTitleGlyph(BandedListDesigner designer, BandGlyph bandGlyph) : base(new TransparentBehavior())
			{
				_designer = designer;
				SetBandGlyph(bandGlyph);
			}

			private int TitleHeight => _designer.ConversionService.ToDisplayHeight(TitleHeightLength);

			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _selectedBand == null)
					{
						return new Rectangle();
					}

					var bounds = _selectedBand.Bounds;
					// The title overlays the top of the band and is clamped to the band height.
					// Paint then skips bands shorter than a full title.
					bounds.Height = Math.Min(TitleHeight, bounds.Height);

					return bounds;
				}
			}

			private void SetBandGlyph(BandGlyph bandGlyph)
			{
				_selectedBand = bandGlyph;
				_selectedComponent = _selectedBand == null ? null : _designer.GetBandDescriptor(_selectedBand.Band);
			}

			public override Control ComponentDesigner => _designer;
			/// <summary>
			/// Gets _selectedComponent.
			/// </summary>
			/// <value></value>
			public override IComponent Component => _selectedComponent;

			public override Cursor GetHitTest(Point pt)
			{
				// Never hit, so mouse input falls through to the band beneath.
				return null;
			}

			public override void Paint(PaintEventArgs pe)
			{
				if ((Bounds.Height < TitleHeight) || (Bounds.Width == 0))
					return;

				using (var font = new Font(FontName, _designer.ConversionService.ScaleFontSize(7f)))
				{
					StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat;
					if (format != null)
					{
						format.LineAlignment = StringAlignment.Center;
						format.Alignment = StringAlignment.Far;
						format.Trimming = StringTrimming.Character;
						format.FormatFlags = StringFormatFlags.LineLimit;
					}

					var textLayout = Bounds;

					// The measured width plus 2 pixels is capped at the band width.
					var titleWidth = (int)pe.Graphics.MeasureString(_selectedBand.Band.Name, font, textLayout.Width, format).ToSize().Width;
					titleWidth = Math.Min(titleWidth + 2, textLayout.Width);

					// Right-aligns the title to the nearer of the visible clip edge and the band's
					// right edge. For example, with a band spanning 0 to 800, a clip spanning 0 to
					// 500 and a 60-pixel title, X becomes 440.
					textLayout.X = Math.Min((int)(pe.Graphics.ClipBounds.Width + pe.Graphics.ClipBounds.Left), textLayout.Right) - titleWidth;

					//Making sure that the horizontal bar title is bounded by the currently visible band
					//depending on of what band is active in the canvas currently.
					if (textLayout.X < Bounds.Left)
					{
						return;
					}

					textLayout.Width = titleWidth;

					if (textLayout.Right > Bounds.Right)
					{
						textLayout.Width = Math.Max(0, Bounds.Right - textLayout.Left);
					}

					// Fills a partly transparent background behind the text, using AlphaValue, so
					// band content still shows through.
					pe.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(AlphaValue, SystemColors.Control)), textLayout.Left, Bounds.Top, textLayout.Width, Bounds.Height);

					if (textLayout.Height > font.Height)
					{
						pe.Graphics.DrawString(_selectedBand.Band.Name, font,
							new SolidBrush(Color.FromArgb(AlphaValue, SystemColors.ControlText)), textLayout, format);
					}
				}
			}

			public override Guid UIContext => DesignUIContexts.BandedListUIContext;
		}

		#endregion

		#region BandBehavior class
		/// <summary>
		/// Behavior
		/// </summary>
		private sealed partial class BandBehavior : CompositionControlBehavior
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedParameter.Local")]
			internal override bool CanAutoResizeGlyph(Glyph glyph)
			{
				// Bands always allow auto-resizing.
				return true;
			}

			/// <summary>
			/// Initialization
			/// </summary>
			internal BandBehavior(BandedListDesigner component)
			{
				_designer = component;
			}

			/// <summary>
			/// Mouse pressed
			/// </summary>
			/// <param name="glyph"></param>
			/// <param name="buttons"></param>
			/// <param name="point"></param>
			/// <returns></returns>
			public override bool OnMouseDown(Glyph glyph, MouseButtons buttons, Point point)
			{
				// Clicking a band makes it active before the base handling runs.
				_designer.SetActiveBand(glyph as BandGlyph, false);
				return base.OnMouseDown(glyph, buttons, point);
			}

			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				// Acts only when the drag enters a different band, so repeated drag-over events on
				// the same band don't restart the drag-over.
				if (_designer.ActiveBand != glyph as BandGlyph)
				{
					_designer.SetActiveBand(glyph as BandGlyph, false);
					_designer.StartDragOver();
				}

				base.OnDragOver(glyph, e);
			}

			public override void OnDragLeave(Glyph glyph, EventArgs e)
			{
				// Leaving clears the active band and ends the drag-over before the base handling
				// runs.
				_designer.SetActiveBand(null, false);
				_designer.EndDragOver();
				base.OnDragLeave(glyph, e);
			}
		}
		#endregion
	}
}
