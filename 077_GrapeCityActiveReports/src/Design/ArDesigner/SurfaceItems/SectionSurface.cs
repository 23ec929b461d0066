/*
 * Paints one report section on the design surface and turns pointer hits and toolbox drops into
 * changes to that section's controls. Render draws the background, shading for extra detail
 * columns, the grid, the controls in inheritance order, then adornments for selected controls. Hit
 * testing looks at selected controls before the rest and skips inherited ones. A toolbox drop goes
 * through InvokeToolboxItem, which moves cross-section types onto the complementary surface and
 * then runs InvokeToolboxItemImpl inside a designer transaction. That method creates and places
 * the components, grows the section and report width to fit, and stores them in _selectActionArgs
 * for the transaction's selection callback. The grid comes from a cached GridView that is rebuilt
 * whenever its snapshot of size and settings goes stale.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	/// <summary>
	/// Owns the lazily created back and inheritance brushes, which Dispose releases.
	/// </summary>
	internal sealed class SectionSurface : SurfaceItemBase, Controls.Design.IARControlSite, ISectionItem, IControlsContainerItem, IReportItem<Section>, IReportItem, IDisposable
	{
		#region nested structs
		/// <summary>
		/// Wraps a Graphics so control views can render through IRenderContext; a new one is made
		/// for each render call.
		/// </summary>
		internal struct RenderContext : IRenderContext
		{
			private readonly Graphics _graphics;
			public RenderContext(Graphics g)
			{
				_graphics = g;
			}

			public Graphics Graphics => _graphics;
		}
		#endregion //nested structs

		/// <summary>
		/// May be null when the host offers no inheritance service; both IsInherited overloads then
		/// return false.
		/// </summary>
		private readonly IInheritanceService _inheritanceService;
		private GridView _gridView;
		private Brush _inheritanceBrush;
		private Brush _backBrush;
		/// <summary>
		/// Holds the raw Section.BackColor the back brush was last built from, not the resolved
		/// color, so the brush is rebuilt after any change to the section's color.
		/// </summary>
		private Color _backColor;
		private readonly DecorationLayer.DecorationLayer _decorationLayer;
		/// <summary>
		/// Components created by the latest toolbox insertion; the transaction's selection callback
		/// reads them.
		/// </summary>
		private IComponent[] _selectActionArgs;

		public SectionSurface(DesignSurfaceView view, Section section)
			: base(view, section)
		{
			_backColor = SystemColors.Window;
			_inheritanceService =
				DesignerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;
			BehaviorsList.Add(new InheritedControlBehavior(this));
			BehaviorsList.Add(new MoveBehavior(this));
			BehaviorsList.Add(new ResizeBehavior(this));
			BehaviorsList.Add(new DragDropEventsBehavior(this));
			BehaviorsList.Add(new DropCrossSectionToFooterFakeBehavior(this));
			BehaviorsList.Add(new DropFromToolboxBehavior(this));
			BehaviorsList.Add(new DropFromReportsLibraryBehavior(this));
			BehaviorsList.Add(new DropFromFieldListBehavior(this));
			BehaviorsList.Add(new DragCreateBehavior(this));
			BehaviorsList.Add(new AutoscrollingBehavior(this));
			BehaviorsList.Add(new DefaultActionBehavior(this));
		}

		/// <summary>
		/// ControlDark at alpha 128 dims whatever lies beneath it; it is created on first use and
		/// freed in Dispose.
		/// </summary>
		private Brush InheritanceBrush =>
			_inheritanceBrush ??
			(_inheritanceBrush = new SolidBrush(Color.FromArgb(128, SystemColors.ControlDark)));

		/// <summary>
		/// An empty or Transparent section color falls back to the window color, so the background
		/// fill is always opaque.
		/// </summary>
		private Color BackColor =>
			!Section.BackColor.IsEmpty
				? (Section.BackColor != Color.Transparent ? Section.BackColor : SystemColors.Window)
				: SystemColors.Window;

		private Brush BackBrush
		{
			get
			{
				// For example, switching the section from Transparent to Red makes the stored
				// color differ, so a new red brush is created.
				if (_backBrush == null || _backColor != Section.BackColor)
				{
					_backColor = Section.BackColor;
					_backBrush = new SolidBrush(BackColor);
				}

				return _backBrush;
			}
		}

		private GridView Grid
		{
			get
			{
				// A snapshot whose Changed flag is set is replaced, and the old one is disposed
				// after the swap so its zoom handler is detached.
				if (_gridView == null)
					_gridView = new GridView(this);
				else if (_gridView.Changed)
				{
					var grid = _gridView;
					_gridView = new GridView(this);
					grid.Dispose();
				}

				return _gridView;
			}
		}



		private bool IsInherited(IComponent component)
		{
			return _inheritanceService != null &&
					(_inheritanceService.GetInheritanceAttribute(component).InheritanceLevel != InheritanceLevel.NotInherited);
		}

		/// <summary>
		/// A control item whose ReportItem is null counts as not inherited; a null item itself
		/// throws.
		/// </summary>
		private bool IsInherited(IReportItem control)
		{
			if (control == null) 
				throw new ArgumentNullException(nameof(control));

			IComponent component = control.ReportItem;
			return (_inheritanceService != null) && (component != null) &&
				(_inheritanceService.GetInheritanceAttribute(component).InheritanceLevel != InheritanceLevel.NotInherited);
		}

		/// <summary>
		/// A failing control view does not abort the section render; the exception message is drawn
		/// inside the control's Bounds scaled by the Graphics DPI.
		/// </summary>
		private void RenderControl(IControlItem controlItem, Graphics g)
		{
			var controlView = GetControlView(controlItem);
			try
			{
				controlView.Render(new RenderContext(g));
			}
			catch (Exception e)
			{
				g.DrawString(e.Message, SystemFonts.DefaultFont, SystemBrushes.ControlText, new RectangleF(
					controlView.ControlItem.Bounds.X * g.DpiX,
					controlView.ControlItem.Bounds.Y * g.DpiY,
					controlView.ControlItem.Bounds.Width * g.DpiX,
					controlView.ControlItem.Bounds.Height*g.DpiY));
			}
		}

		public override void Render(Graphics g)
		{
			// Takes a snapshot because Controls is a lazy iterator and is walked several times
			// below.
			var controlItems = new List<IControlItem>(((IControlsContainerItem)this).Controls);
			Rectangle sectionClientRectangle = new Rectangle(Point.Empty, Bounds.Size);
			//draw background
			g.FillRectangle(BackBrush, sectionClientRectangle);

			Detail detailSection = Section as Detail;
			if (detailSection != null && detailSection.ColumnCount > 0)
			{
				// Column width is (PrintWidth - spacing * (count - 1)) / count; for example, a 6.5
				// print width, 2 columns and 0.5 spacing give 3. The shaded rectangle is the
				// section width minus one column, right-aligned to PrintWidth in device units, so
				// only the first column stays unshaded when the section is as wide as the print
				// width.
				var colWidth = (Report.PrintWidth - detailSection.ColumnSpacing * (detailSection.ColumnCount - 1)) / detailSection.ColumnCount;
				var decor = ToDevice(new SizeF(colWidth, 0)).Width;
				RectangleF visibleRect = sectionClientRectangle;
				visibleRect.Width -= decor;
				var newRight = ToDevice(new SizeF(Report.PrintWidth, 0)).Width;
				visibleRect.X = newRight - visibleRect.Width;
				g.FillRectangle(SystemBrushes.Control, visibleRect);
			}

			//draw grid
			if (DesignSettings.DrawGrid)
				Grid.Draw(g, DesignSettings.GridMode);

			//draw back color of section controls
			if (Section.BackColor.ToArgb() == Color.Empty.ToArgb() || Section.BackColor.ToArgb() == Color.Transparent.ToArgb())
			{
				// With no section color of its own, cross-section boxes first draw their back
				// color beneath every control; GetUnderlyingControlView is non-null only for those
				// boxes.
				foreach (var controlItem in controlItems)
				{
					var view = GetUnderlyingControlView(controlItem);
					if (view != null)
						view.Render(new RenderContext(g));
				}
			}

			// In an inherited section, inherited controls are drawn first and then covered by the
			// half-transparent shade; own controls are drawn later, on top of it.
			if (IsInherited(Section))
			{
				foreach (var controlItem in controlItems)
					if (IsInherited(controlItem))
						RenderControl(controlItem, g);
				g.FillRectangle(InheritanceBrush, sectionClientRectangle);
			}
			else
			{
				// In a master report the detail section is shaded even when it is not inherited.
				if (Section is Detail && Report.MasterReport)
					g.FillRectangle(InheritanceBrush, sectionClientRectangle);

				// In a section that is not inherited, inherited controls are drawn only when they
				// are cross-section controls.
				foreach (var controlItem in controlItems)
					if (IsInherited(controlItem))
						if (controlItem is CrossSectionControlItem)
							RenderControl(controlItem, g);
			}

			// Non-inherited controls come last so they appear above any inheritance shade.
			foreach (var controlItem in controlItems)
				if (!IsInherited(controlItem))
					RenderControl(controlItem, g);

			// Adornments are drawn only for selected items that belong to this section's control
			// list.
			foreach (var item in DesignSurfaceView.SelectionService.SelectedItems)
			{
				var controlItem = item as IControlItem;
				if (controlItem != null && controlItems.Contains(controlItem))
				{
					// A cross-section item owned by another surface is wrapped again for this
					// surface, so its view uses this surface's coordinates.
					if (controlItem.Section != this)
						controlItem = GetControlItem(controlItem.ReportItem);
					var controlView = GetControlView(controlItem);
					var savedState = g.Save();

					// When a handle reaches above the section top, the clip is extended upward by
					// the section title height so the handle stays visible over the title bar. For
					// a cross-section control this happens only on the surface where it starts.
					// Save and Restore undo the clip change.
					if (!(controlItem is CrossSectionControlItem)
						&& controlView.AdornmentBoundsCollection.Any(p => p.Top < 0)
						|| controlItem is CrossSectionControlItem csc
						&& controlView.AdornmentBoundsCollection.Any(p => p.Top < 0)
						&& Equals(csc.StartingSurface))
					{
						var sectionTitleSurface = DesignSurfaceView.GetSectionTitle(Section);
						if (sectionTitleSurface != null)
						{
							sectionClientRectangle = sectionTitleSurface.Bounds;
							var titleHeight = sectionClientRectangle.Height;
							var newClip = new RectangleF(g.ClipBounds.X, g.ClipBounds.Y - titleHeight,
								g.ClipBounds.Width, g.ClipBounds.Height + titleHeight);
							g.SetClip(newClip);
						}
					}

					controlView.RenderAdornments(new RenderContext(g), DesignSurfaceView.SelectionService.IsPrimary(item));

					g.Restore(savedState);
				}
			}

			_decorationLayer?.Render(g);
		}

		/// <summary>
		/// The ToDevice overloads round to whole pixels; the ToDeviceF overloads keep fractions.
		/// </summary>
		public Size ToDevice(SizeF size)
		{
			return Size.Round(ReportToLocal(size));
		}

		public SizeF ToDeviceF(SizeF size)
		{
			return ReportToLocal(size);
		}

		public Rectangle ToDevice(RectangleF rect)
		{
			return Rectangle.Round(ReportToLocal(rect));
		}

		public RectangleF ToDeviceF(RectangleF rect)
		{
			return ReportToLocal(rect);
		}

		public short GetModifier(string modifier)
		{
			return 0;
		}

		public void SetModifier(string modifier, short flag)
		{
		}

		public object LoadDTAssembly(string assemblyPath, string classId, string licKey, string classFactoryClassId)
		{
			return null;
		}

		#region ISurfaceItem implementation
		public int Width => Bounds.Width;

		/// <summary>
		/// Selected controls win over unselected ones; the remaining controls are tested in reverse
		/// draw order so the topmost match wins. A border hit is reported as a move hit.
		/// </summary>
		public HitTestInfo GetHitTest(Point p)
		{
			var localPoint = p;

			var hit = GetSelectedControlHitTest(localPoint);
			if (hit.IsEmpty)
			{
				var controlItems = new List<IControlItem>(((IControlsContainerItem)this).Controls);
				controlItems.Reverse();

				Converter<IControlItemView, HitTestPoints> test = b => b.HitTest(localPoint);

				hit = GetHitTest(test, controlItems);
			}

			return hit.HitPoint == HitTestPoints.HitBorder ? new HitTestInfo(this, hit.ControlItem, hit.ControlItemView, HitTestPoints.HitMove) : hit;
		}

		/// <summary>
		/// A border hit on a selected control takes priority over its adornment hits.
		/// </summary>
		private HitTestInfo GetSelectedControlHitTest(Point p)
		{
			var localPoint = p;

			var controlItems = new List<IControlItem>(((IControlsContainerItem)this).Controls);
			var selectedItems = controlItems.FindAll(b => DesignSurfaceView.SelectionService.IsSelected(b)).ToArray();

			var adorn = GetHitTest(f => f.HitTest(localPoint), selectedItems);
			if (adorn.HitPoint == HitTestPoints.HitBorder)
				return adorn;
			else
				return GetHitTest(g => g.AdornmentHitTest(localPoint), selectedItems);
		}

		/// <summary>
		/// Returns the first view whose test is not None; null and inherited items are skipped, and
		/// HitTestInfo.Empty means nothing was hit.
		/// </summary>
		private HitTestInfo GetHitTest(Converter<IControlItemView, HitTestPoints> hitTest, IEnumerable<IControlItem> controlItems)
		{
			foreach (IControlItem controlItem in controlItems.Where(p => p != null && !IsInherited(p)))
			{
				var view = GetControlView(controlItem);
				var point = hitTest(view);
				if (point == HitTestPoints.None)
					continue;

				return new HitTestInfo(this, controlItem, view, point);
			}
			return HitTestInfo.Empty;
		}

		public IList<IControlItem> GetControlItemsCrossing(Rectangle rect)
		{
			// A rectangle starting at the top edge is grown one pixel upward, for example (x, 0,
			// w, h) becomes (x, -1, w, h + 1), so views that start just above the section still
			// cross it.
			if (rect.Top == 0)
			{
				rect.Y--;
				rect.Height++;
			}

			// The result is read-only and never contains inherited controls.
			return ((IControlsContainerItem)this).Controls.Where(b => !IsInherited(b))
				.Where(c => GetControlView(c).Bounds.IntersectsWith(rect)).ToList().AsReadOnly();
		}

		public void InvokeToolboxItem(ToolboxItem item, Point start, Point end)
		{
			// Dragging above the section gives a negative height, so the rectangle is rebuilt with
			// end as the top-left and start as the bottom-right corner.
			Rectangle bounds = new Rectangle(start, (Size) end - (Size) start);
			if (end.Y < 0)
				bounds = Rectangle.FromLTRB(end.X, end.Y, start.X, start.Y);

			InvokeToolboxItem(item, bounds);
		}

		public void InvokeToolboxItem(ToolboxItem item, RectangleF bounds)
		{
			// Without a designer host no item is created.
			if (DesignerHost == null)
				return;

			var localIt = item;
			var localBounds = bounds;
			var localSurface = this;
			var ctrlType = BehaviorsImpl.GetToolboxItemType(localIt, DesignerHost);
			// Cross-section types are created on the complementary surface that
			// CrossSectionBoxView.ToDesigner reports, with their bounds recomputed.
			if (ctrlType != null && ctrlType.IsSubclassOf(typeof(CrossSectionControl)))
			{
				CrossSectionBoxView.ToDesigner(this,
					Rectangle.Round(bounds), out var complementarySurface,
					out var complementaryBounds);
				float startY;
				PointF end;
				// Dropped on a footer: empty bounds use the default size from the drop point.
				// Otherwise the start Y is the drop point's offset from the complementary
				// surface's top, capped at that surface's height and floored at zero, unless the
				// offset equals this section's height.
				if (localSurface.Section is PageFooter || localSurface.Section is ReportFooter ||
					localSurface.Section is GroupFooter)
				{
					if (bounds == RectangleF.Empty)
					{
						startY = bounds.Location.Y;
						end = bounds.Location + (SizeF)complementarySurface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(localIt));
					}
					else
					{
						float sectionTitleBottom = complementarySurface.Bounds.Height;
						var bais = localSurface.Bounds.Y - complementarySurface.Bounds.Y + bounds.Y;
						if (bais != localSurface.Bounds.Height)
							if (bais < sectionTitleBottom)
								sectionTitleBottom = bais;
						startY = new PointF(bounds.X, sectionTitleBottom < 0 ? 0 : sectionTitleBottom).Y;
						end = bounds.Location + bounds.Size;
					}
				}
				else
				{
					// Dropped on any other section, the end point comes from complementaryBounds
					// on the complementary of complementarySurface and is converted to this
					// surface's local coordinates.
					var complementarySurfaceCopy = complementarySurface.GetComplementarySection();
					startY = bounds.Location.Y;
					end = DesignSurfaceView.DesignerToLocal(complementarySurfaceCopy,
						complementaryBounds.Location + complementaryBounds.Size);
				}

				var newBounds = RectangleF.FromLTRB(bounds.Left, startY, end.X, end.Y);
				localSurface = complementarySurface;
				localBounds = newBounds;
			}

			// The transaction is named after the toolbox item. The selection callback depends on
			// _selectActionArgs having been set by InvokeToolboxItemImpl in the first callback.
			BehaviorsImpl.DoTransaction(DesignerHost, "Creating " + item.DisplayName, context =>
			{
				InvokeToolboxItemImpl(DesignerHost, localSurface, localIt, localBounds);
			},
			context =>
			{
				var service = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
				service?.SetSelectedComponents(_selectActionArgs, SelectionTypes.Replace);
			});
		}

		/// <summary>
		/// Windows Forms controls are wrapped in a CustomControl host, and their assembly reference
		/// is added when a package service exists; other items create their own components.
		/// </summary>
		private void InvokeToolboxItemImpl(IDesignerHost host, SectionSurface surface, ToolboxItem item, RectangleF bounds)
		{
			if (host == null)
				throw new ArgumentNullException(nameof(host));
			if (surface == null)
				throw new ArgumentNullException(nameof(surface));
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			var ctrlType = BehaviorsImpl.GetToolboxItemType(item, host);
			if (ctrlType == null)
				throw new ArgumentException("Don't know how to create report item for this toolbox item type", nameof(item));

			// Looks up the package service under IPackageService first, then under
			// ICodeDomPackageService.
			var packageService = host.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if (packageService == null)
				packageService = host.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;

			var service = host.GetService(typeof(IARDesignerService)) as IARDesignerService;

			var section = surface.Section;
			IComponent[] components;
			if (ctrlType.IsSubclassOf(typeof(System.Windows.Forms.Control)))
			{
				var control = (CustomControl)host.CreateComponent(typeof(CustomControl));
				control.Type = ctrlType;
				components = new IComponent[] { control };
				if (packageService != null)
					packageService.AddReference(host, ctrlType);
			}
			else
			{
				components = item.CreateComponents(host);
			}

			var sectionSize = SizeF.Empty;

			// OnComponentChanging and OnComponentChanged bracket every addition to the section's
			// Controls property, so the designer sees a single change.
			var pd = TypeDescriptor.GetProperties(section)["Controls"];
			var cs = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (cs != null && pd != null)
				cs.OnComponentChanging(section, pd);

			// Not reset for each component: the value left by one layout-changing listener is
			// passed into the call for the next component. Components that are not ARControl are
			// skipped.
			bool acceptLayoutChanges = true;
			foreach (var control in components.OfType<ARControl>())
			{
				var reportItem = control as IComponent;
				if (service != null)
					service.OnLayoutChanging(GrapeCity.ActiveReports.Design.LayoutChangeType.ControlAdd, SelectionType.Control, reportItem.Site.Name, control, null, null, section.Name, ref acceptLayoutChanges);

				if (acceptLayoutChanges)
				{
					var oleObject = reportItem as OleObject;
					if (oleObject != null)
					{
						// If the OLE dialog is cancelled, the object is still placed but no class
						// or content is set.
						InsertOleObject dialog = new InsertOleObject();
						if (dialog.Show(CommonResources.Caption_InsertOleObjectDialog, surface.DesignSurfaceView.Handle))
						{
							// Class is set from ProgID, or from ClassID when ProgID is empty;
							// without a file name a new embedded object is created.
							BehaviorsImpl.SetProperty(reportItem, "Class", dialog.ProgID != string.Empty ? dialog.ProgID : dialog.ClassID.ToString());
							if (string.IsNullOrEmpty(dialog.FileName))
								oleObject.CreateEmbedded();
							else
								oleObject.CreateFrom(dialog.FileName);
						}
					}
					else if (reportItem is ReportInfo reportInfo)
					{
						// A ReportInfo in a group header summarizes that group. In a group footer
						// it uses the header at the mirrored index: with 7 sections and the footer
						// at index 4, that is index 2, and the name stays null if index 2 is not a
						// GroupHeader.
						if (section is GroupHeader)
						{
							reportInfo.SummaryGroup = section.Name;
							reportInfo.SummaryRunning = SummaryRunning.Group;
						}
						else if (section is GroupFooter)
						{
							var ssection = surface.Report;
							int n = ssection.Sections.IndexOf(section);
							int length = ssection.Sections.Count;
							string name = null;
							if (n != -1)
							{
								n = length - n - 1;
								if (n != -1 && ssection.Sections[n] is GroupHeader header)
									name = header.Name;
							}

							reportInfo.SummaryGroup = name;
							reportInfo.SummaryRunning = SummaryRunning.Group;
						}
					}

					// A page break is pinned to X = 0 and keeps only the drop's Y.
					var location = reportItem is PageBreak ? new PointF(0, bounds.Top) : bounds.Location;

					BehaviorsImpl.SetProperty(reportItem, "Location", surface.LocalToReportNoRound(location));
					// An empty drag size becomes the toolbox item's default size converted to
					// local units.
					if (bounds.Size.IsEmpty)
						bounds.Size = surface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));

					// A hosted Windows Forms control takes its size from its own client rectangle
					// after CreateControl.
					if (reportItem is CustomControl controlHost)
					{
						System.Windows.Forms.Control c = (System.Windows.Forms.Control)controlHost.Control;
						c.CreateControl();
						bounds.Size = c.ClientRectangle.Size;
					}

					if (reportItem is Line line)
					{
						// A line's X2/Y2 are the far corner of the drag, so the drag direction
						// sets the line direction.
						var p = surface.LocalToReportNoRound(bounds.Location + bounds.Size);
						BehaviorsImpl.SetProperty(reportItem, "X2", p.X);
						BehaviorsImpl.SetProperty(reportItem, "Y2", p.Y);
					}
					else if (reportItem is CrossSectionControl)
					{
						var size = bounds.Size;
						// Width is forced to zero so a cross-section line is vertical; a box keeps
						// the dragged width.
						size.Width = reportItem is CrossSectionLine ? 0 : size.Width;
						var end = surface.LocalToReportNoRound(bounds.Location + size);
						BehaviorsImpl.SetProperty(reportItem, "Start", surface.LocalToReportNoRound(location));
						BehaviorsImpl.SetProperty(reportItem, "End", end);
					}
					else if (bounds.Width != 0 || bounds.Height != 0)
					{
						BehaviorsImpl.SetProperty(reportItem, "Size", surface.LocalToReportNoRound(bounds.Size));
					}

					// Text controls start with their site name as text; a rich text box gets it
					// wrapped in minimal HTML.
					if (reportItem is Label || reportItem is TextBox || reportItem is InputFieldText)
					{
						BehaviorsImpl.SetProperty(reportItem, "Text", reportItem.Site.Name);
					}
					else if (reportItem is RichTextBox)
					{
						BehaviorsImpl.SetProperty(reportItem, "Html", String.Format(CultureInfo.InvariantCulture, "<html><body>{0}</body></html>", reportItem.Site.Name));
					}

					section.Controls.Add(control);

					// Sizes accumulate as maxima over all added controls, so the report width and
					// section height only grow. For example, a control whose right edge is 7.2
					// against a print width of 6.5 widens the report to 7.2.
					if (!(reportItem is PageBreak))
					{
						var controlItem = surface.GetControlItem(control);
						var controlRect = controlItem.EffectiveBoundsWithinSection;
						sectionSize.Width = Math.Max(sectionSize.Width, controlRect.Right);
						sectionSize.Height = Math.Max(sectionSize.Height, controlRect.Bottom);
					}

					IActiveReportItem view = surface.DesignSurfaceView;
					if (view != null && view.PrintWidth < sectionSize.Width)
						view.UpdateWidth(sectionSize.Width);

					ISectionItem sectionItem = surface;
					if (sectionItem.Height < sectionSize.Height)
						sectionItem.UpdateHeight(sectionSize.Height);

					if (service != null)
						service.OnLayoutChanged(GrapeCity.ActiveReports.Design.LayoutChangeType.ControlAdd);
				}
			}

			if (cs != null && pd != null)
				cs.OnComponentChanged(section, pd, null, null);

			var ts = host.GetService(typeof(IToolboxService)) as IToolboxService;
			ts?.SelectedToolboxItemUsed();

			// Stored for the selection callback in InvokeToolboxItem.
			_selectActionArgs = components;
		}
		#endregion //ISurfaceItem implementation

		internal float Zoom => DesignSurfaceView.Zoom;

		#region ISectionItem implementation

		float ISectionItem.Height => Section.Height;

		Color ISectionItem.BackColor => Section.BackColor;

		void ISectionItem.UpdateHeight(float height)
		{
			try
			{
				// Negative heights are clamped to zero; a failure is shown through IUIService
				// instead of thrown, and is dropped when that service is missing.
				BehaviorsImpl.SetProperty(Section, "Height", Math.Max(height, 0));
			}
			catch (Exception exc)
			{
				IUIService uiService = DesignerHost.GetService(typeof(IUIService)) as IUIService;
				if (uiService != null)
					uiService.ShowError(exc);
			}
		}

		IActiveReportItem ISectionItem.Report => DesignSurfaceView;
		#endregion //ISectionItem implementation

		#region IControlsContainerItem implementation
		/// <summary>
		/// Yields this section's own controls, except cross-section ones, then the cross-section
		/// controls of sections 0 through maxDepth. With 7 sections and this at index 5, maxDepth
		/// is min(5, 1) = 1, so sections 0 and 1 are read; at index 3, sections 0 through 3 are
		/// read, including this one.
		/// </summary>
		IEnumerable<IControlItem> IControlsContainerItem.Controls
		{
			get
			{
				foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl sectionControl in Section.Controls)
				{
					if (sectionControl is CrossSectionControl) continue;
					yield return GetControlItem(sectionControl);
				}

				// Without a report only the section's own controls are yielded.
				if (DesignSurfaceView.Report == null) yield break;
				int thisSectionIndex = DesignSurfaceView.Report.Sections.IndexOf(Section);
				int maxDepth = Math.Min(thisSectionIndex, DesignSurfaceView.Report.Sections.Count - thisSectionIndex - 1);
				for (int i = 0; i <= maxDepth; i++)
				{
					foreach (var sectionControl in DesignSurfaceView.Report.Sections[i].Controls
						.OfType<GrapeCity.ActiveReports.SectionReportModel.CrossSectionControl>())
					{
						yield return GetControlItem(sectionControl);
					}
				}
			}
		}
		#endregion //IControlsContainerItem implementation

		#region IReportItem implementation
		GrapeCity.ActiveReports.SectionReportModel.Section IReportItem<GrapeCity.ActiveReports.SectionReportModel.Section>.ReportItem
		{
			get { return Section; }
		}

		IComponent IReportItem.ReportItem => Section;
		#endregion //IReportItem implementation

		/// <summary>
		/// Mirrors the index: with 5 sections, index 1 maps to 3. Throws when the report does not
		/// contain this section.
		/// </summary>
		internal SectionSurface GetComplementarySection()
		{
			var sections = Report.Sections;
			var index = sections.IndexOf(Section);
			if (index < 0)
				throw new ArgumentException("Report does not contain this section");

			var complementaryIndex = sections.Count - index - 1;
			return DesignSurfaceView.GetSectionSurface(sections[complementaryIndex]);
		}

		/// <summary>
		/// Picks the item wrapper by control type and returns a new wrapper on each call; unmatched
		/// types get ArControlItem.
		/// </summary>
		internal IControlItem GetControlItem(ARControl arControl)
		{
			if (arControl == null) 
				throw new ArgumentNullException(nameof(arControl));

			if (arControl is Line) return new LineControlItem(this, arControl as Line);
			if (arControl is CrossSectionBox) return new CrossSectionBoxControlItem(DesignSurfaceView,
				this, arControl as CrossSectionBox);
			if (arControl is CrossSectionLine) return new CrossSectionLineControlItem(DesignSurfaceView,
				this, arControl as CrossSectionLine);
			if (arControl is PageBreak) return new PageBreakControlItem(this, arControl);
			if (arControl is TextBox) return new TextControlItem(this, arControl);
			if (arControl is Label) return new TextControlItem(this, arControl);
			if (arControl is CheckBox) return new TextControlItem(this, arControl);
			if (arControl is InputFieldText) return new TextControlItem(this, arControl);
			return new ArControlItem(this, arControl);
		}

		/// <summary>
		/// Picks the view by item type and returns a new view on each call; ArControlView is the
		/// fallback.
		/// </summary>
		internal IControlItemView GetControlView(IControlItem controlItem)
		{
			if (controlItem == null) 
				throw new ArgumentNullException(nameof(controlItem));

			if (controlItem is LineControlItem) return new LineView(this, controlItem);
			if (controlItem is PageBreakControlItem) return new PageBreakView(this, controlItem);
			if (controlItem is CrossSectionBoxControlItem) return new CrossSectionBoxView(this, controlItem);
			if (controlItem is CrossSectionLineControlItem) return new CrossSectionLineView(this, controlItem);
			return new ArControlView(this, controlItem);
		}

		/// <summary>
		/// Only cross-section boxes have an underlying back color view; everything else, including
		/// null, yields null.
		/// </summary>
		internal IControlItemView GetUnderlyingControlView(IControlItem controlItem)
		{
			if (controlItem == null)
				return null;

			if (controlItem is CrossSectionBoxControlItem)
				return new CrossSectionBoxBackColorView(this, controlItem);

			return null;
		}

		public void Dispose()
		{
			if (_backBrush != null)
			{
				_backBrush.Dispose();
				_backBrush = null;
			}
			if (_inheritanceBrush != null)
			{
				_inheritanceBrush.Dispose();
				_inheritanceBrush = null;
			}
		}

		/// <summary>
		/// Pre-renders one grid dot as a small bitmap. Its side length comes from the pixel size: 8
		/// and up gives 7, 4 and up gives 5, 2 and up gives 3, and anything smaller gives 1.
		/// </summary>
		private sealed class GridCross : IDisposable
		{
			private readonly Color _color;
			private readonly int _weight;
			private readonly Image _image;

			public GridCross(float pixelSize, Color color)
			{
				_color = color;
				_weight = 1;
				if (pixelSize >= 8)
					_weight = 7;
				else if (pixelSize >= 4)
					_weight = 5;
				else if (pixelSize >= 2)
					_weight = 3;
				_image = new Bitmap(Size.Width, Size.Height);
				using (Graphics g = Graphics.FromImage(_image))
				{
					CreateImage(g);
				}
			}

			private Size Size => new Size(_weight, _weight);

			private void CreateImage(Graphics g)
			{
				// A 1-pixel image is filled solid; larger ones get a plus sign through the centre,
				// for example at row and column 2 of a 5x5 image.
				if (Size.Width == 1 || Size.Height == 1)
				{
					g.Clear(_color);
				}
				else
					using (Pen p = new Pen(_color))
					{
						g.DrawLine(p, _weight / 2, 0, _weight / 2, _weight - 1);
						g.DrawLine(p, 0, _weight / 2, _weight - 1, _weight / 2);
					}
			}

			/// <summary>
			/// Centres the image on (x, y) by subtracting half its size with integer division.
			/// </summary>
			public void Draw(Graphics graphics, float x, float y)
			{
				if (_image != null)
					graphics.DrawImage(_image, x - Size.Width / 2, y - Size.Height / 2);
			}

			public void Dispose()
			{
				if (_image != null)
					_image.Dispose();
			}
		}

		#region Grid view
		/// <summary>
		/// Keeps a snapshot of the section size and grid settings that Changed compares against the
		/// live values. It subscribes to zoom changes so the cached dot image is dropped; Dispose
		/// unsubscribes.
		/// </summary>
		private sealed class GridView : IDisposable
		{
			private readonly SectionSurface _parent;
			private readonly int _width;
			private readonly int _height;
			private readonly Color _regularLineColor;
			private readonly Color _majorLineColor;
			private readonly SizeF _size;
			private readonly Size _gridSize;
			private readonly MeasurementUnits _units;

			private Image _image;

			private const int XBorderWidth = 1;

			public GridView(SectionSurface parent)
			{
				_parent = parent;

				_width = _parent.Bounds.Width;
				_height = _parent.Bounds.Height;
				_regularLineColor = DesignSettings.RegularGridLineColor;
				_majorLineColor = DesignSettings.MajorGridLineColor;
				_size = new SizeF(DesignSettings.dpiX, DesignSettings.dpiY);
				_gridSize = new Size(DesignSettings.GridX, DesignSettings.GridY);
				_units = DesignSettings.DesignUnits;

				_parent.DesignSurfaceView.OnZoomChanged += OnZoomChanged;
			}

			public bool Changed =>
				!(_width == _parent.Width && _height == _parent.Bounds.Height && _regularLineColor == DesignSettings.RegularGridLineColor
				&& _majorLineColor == DesignSettings.MajorGridLineColor && _size.Width == DesignSettings.dpiX && _size.Height == DesignSettings.dpiY
				&& _gridSize.Width == DesignSettings.GridX && _gridSize.Height == DesignSettings.GridY && _units == DesignSettings.DesignUnits);

			public void Draw(Graphics graphics, GridMode mode)
			{
				// A zero-width or zero-height section draws no grid.
				if (_width == 0 || _height == 0)
					return;

				Point start = _parent.DesignSurfaceView.LocalToScreen(_parent, new Point(0, 0));
				Point end = _parent.DesignSurfaceView.LocalToScreen(_parent,
					new Point(_parent.Bounds.Right, _parent.Bounds.Bottom));

				Rectangle visibleRect = new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
				RectangleF localVisible = DesignSettings.DeviceToInches(_parent.DesignSurfaceView.ScreenToLocal(visibleRect, _parent));

				float zoom = _parent.DesignSurfaceView.Zoom;
				// Rounds the visible extent up to the next whole grid unit and scales it by zoom.
				float maxX = (float)(((int)(localVisible.Right / Inches) + 1) * Inches) * zoom;
				float maxY = (float)(((int)(localVisible.Bottom / Inches) + 1) * Inches) * zoom;
				// Undoes the zoom while drawing, and the matching ScaleTransform at the end
				// restores it.
				graphics.ScaleTransform(1 / zoom, 1 / zoom);
				if (mode == GridMode.Dot)
				{
					Image image = PrepareImage(zoom);
					for (float x = 0; x < maxX; x += Inches)
						for (float y = 0; y < maxY; y += Inches)
							graphics.DrawImage(image, x * DesignSettings.dpiX, y * DesignSettings.dpiY);
				}
				else
				{
					// Minor line spacing is one unit divided by the grid count. At zoom 1 in inch
					// mode with GridX 4 and 96 dpi, that is 0.25 inch, or 24 pixels.
					var xInterval = Inches / _gridSize.Width;
					var yInterval = Inches / _gridSize.Height;
					float xIntervalInPixels = xInterval * _size.Width;
					float yIntervalInPixels = yInterval * _size.Width; //(!!!) _size.Width instead of _size.Height
					using (Pen linePen = new Pen(_regularLineColor))
					{
						DrawGrid(xIntervalInPixels, yIntervalInPixels, visibleRect.Size, linePen, graphics);
					}
				}

				using (Pen majorPen = new Pen(_majorLineColor))
				{
					// Major lines fall on every whole unit.
					DrawGrid(Inches * DesignSettings.dpiX, Inches * DesignSettings.dpiY, visibleRect.Size, majorPen, graphics);
				}
				graphics.ScaleTransform(zoom, zoom);
			}

			/// <summary>
			/// Starts at initialElement and stops before upperBound, so no line is drawn at 0 or at
			/// the far edge.
			/// </summary>
			private static IEnumerable<float> MakeStreamOfFloats(float initialElement, float step, float upperBound)
			{
				for (float element = initialElement; element < upperBound; element += step)
				{
					yield return element;
				}
			}

			/// <summary>
			/// Lines stop 2 pixels short of the area's far edge.
			/// </summary>
			private static void DrawGrid(float stepX, float stepY, Size areaInPx, Pen pen, Graphics graphics)
			{
				var steamHorz = MakeStreamOfFloats(stepX, stepX, areaInPx.Width);
				var steamVert = MakeStreamOfFloats(stepY, stepY, areaInPx.Height);

				CollectionHelper.ForEach(steamHorz, x0 => graphics.DrawLine(pen, x0, 0, x0, areaInPx.Height - 2));
				CollectionHelper.ForEach(steamVert, y => graphics.DrawLine(pen, 0, y, areaInPx.Width - 2, y));
			}

			/// <summary>
			/// Renders one grid unit of dots, cached until the zoom changes or the view is
			/// disposed. The epsilon comparison keeps a dot that lands exactly on the image edge
			/// despite floating-point drift.
			/// </summary>
			private Image PrepareImage(float ratio)
			{
				if (_image != null)
					return _image;

				float oneInch = Inches;
				var xOneInch = oneInch / _gridSize.Width;
				var yOneInch = oneInch / _gridSize.Height;
				float xIntervalInPixels = xOneInch * _size.Width;
				float yIntervalInPixels = yOneInch * _size.Width; //(!!!) _size.Width instead of _size.Height
				_image = new Bitmap((int)(oneInch * DesignSettings.dpiX + 0.5), (int)(oneInch * DesignSettings.dpiY + 0.5));
				using (Graphics graphics = Graphics.FromImage(_image))
				{
					using (Pen pen = new Pen(_regularLineColor))
					{
						pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
						using (GridCross cross = new GridCross(ratio, DesignSettings.DotColor))
						{
							//Draw grid
							for (float x = xIntervalInPixels; CompareFloats(x, _image.Width) <= 0; x += xIntervalInPixels)
								for (float y = yIntervalInPixels; CompareFloats(y, _image.Height) <= 0; y += yIntervalInPixels)
									cross.Draw(graphics, (int)(x + 0.5), (int)(y + 0.5));
						}
					}
				}
				return _image;
			}

			/// <summary>
			/// One grid unit in inches, or 1 divided by DesignSettings.CmToInch in metric mode,
			/// multiplied by the current zoom.
			/// </summary>
			private float Inches
			{
				get
				{
					float k = 1;
					if (_units == MeasurementUnits.Metric)
						k /= DesignSettings.CmToInch;
					return k * _parent.DesignSurfaceView.Zoom;
				}
			}

			public void Dispose()
			{
				ClearImage();
				_parent.DesignSurfaceView.OnZoomChanged -= OnZoomChanged;
			}


			private void OnZoomChanged(object sender, EventArgs e)
			{
				ClearImage();
			}

			private void ClearImage()
			{
				if (_image != null)
				{
					_image.Dispose();
					_image = null;
				}
			}

			private const float PixelEpsilon = 0.001f;
			/// <summary>
			/// Values less than 0.001 apart compare as equal; otherwise the result is the sign of a
			/// - b.
			/// </summary>
			private static int CompareFloats(float a, float b)
			{
				return Math.Abs(a - b) < PixelEpsilon ? 0 : Math.Sign(a - b);
			}
		}
		#endregion Grid view
	}
}
