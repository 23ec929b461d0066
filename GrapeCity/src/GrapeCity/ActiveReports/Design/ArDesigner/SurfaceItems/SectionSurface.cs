/*
 * Serves as the design surface for one report section: it paints the section, answers hit tests
 * and creates report controls dropped from the toolbox. Render draws in layers: background, the
 * unused multi-column area, the grid from the GridView partial, and cross-section back colours. It
 * then paints controls ordered by inheritance, then selection adornments. GetControlItem and
 * GetControlView build control items and views on demand instead of storing them. Hit tests look
 * at selected controls first and then at all controls in reverse order. Toolbox creation runs
 * inside a designer transaction whose completion selects the components recorded by
 * InvokeToolboxItemImpl.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
	using GrapeCity.ActiveReports.Design.ArDesigner.Views;
	using ControlItems;
	using DecorationLayer;
	using SectionReportModel;
	using SectionReport = GrapeCity.ActiveReports.SectionReport;
	using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
	using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
	using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
	using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports;
	using System;
	using System.Collections;
	using System.ComponentModel;
  using System.ComponentModel.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Globalization;
  using System.Linq;
  using System.Reflection;
	using System.Resources;
  using System.Collections.Generic;
	using System.Windows.Forms;
  using System.Windows.Forms.Design;
internal sealed partial class SectionSurface : SurfaceItemBase, GrapeCity.ActiveReports.Controls.Design.IARControlSite, ISectionItem, IControlsContainerItem, IReportItem<Section>, IReportItem, IDisposable
	{
		/// <summary>
		/// May be null when the host offers no IInheritanceService; both IsInherited overloads then
		/// report false.
		/// </summary>
		private readonly IInheritanceService _inheritanceService;

		private GridView _gridView;
		private Brush _inheritanceBrush;
		private Brush _backBrush;
		private Color _backColor;
		private readonly DecorationLayer _decorationLayer;
		/// <summary>
		/// Components created by the last InvokeToolboxItemImpl run, read by the selection callback
		/// in InvokeToolboxItem.
		/// </summary>
		private IComponent[] _selectActionArgs;


		// Constructor

		public SectionSurface(DesignSurfaceView parent, SectionReportModel.Section section)
			: base(parent, section)
		{
			_backColor = SystemColors.Window;
			_inheritanceService = DesignerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;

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

        #region Private Properties

        private Brush InheritanceBrush
		{
			get
			{
				// Created on first use as a half-transparent ControlDark brush and laid over areas
				// that come from a base report.
				return _inheritanceBrush ?? (_inheritanceBrush = new SolidBrush(Color.FromArgb(128, SystemColors.ControlDark)));
			}
		}

        private Color BackColor
		{
			get
			{
				// Empty or Transparent section colours fall back to the window colour, so the fill
				// is opaque.
				return Section.BackColor.IsEmpty || Section.BackColor == Color.Transparent ?
					SystemColors.Window :
					Section.BackColor;
			}
		}

        private Brush BackBrush
		{
			get
			{
				// The brush is rebuilt whenever the section's colour differs from the one cached
				// in _backColor.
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
				if (_gridView == null)
					_gridView = new GridView(this);
				else if (_gridView.Changed)
				{
					var oldOne = _gridView;
					_gridView = new GridView(this);
					oldOne.Dispose();
				}
				return _gridView;
			}
		}

		#endregion Private Properties

		#region Private Methods

		private bool IsInherited(IComponent control)
		{
			return _inheritanceService != null && _inheritanceService.GetInheritanceAttribute(control).InheritanceLevel != InheritanceLevel.NotInherited;
		}

		private bool IsInherited(IReportItem control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

            // Items with no underlying component are treated as not inherited.
            IComponent reportItem = control.ReportItem;
            return _inheritanceService != null
				&& reportItem != null
				&& _inheritanceService.GetInheritanceAttribute(reportItem).InheritanceLevel !=
					InheritanceLevel.NotInherited;
		}



		private void RenderControl(IControlItem control, Graphics graphics)
		{
			var view = GetControlView(control);
			try
			{
				// A failing view does not stop the paint: its exception message is written inside
				// the control's bounds, scaled by the Graphics DPI.
				view.Render(new RenderContext(graphics));
			}
			catch (System.Exception exception)
			{
				graphics.DrawString(exception.Message,
					SystemFonts.DefaultFont, SystemBrushes.ControlText,
					new RectangleF(
						view.ControlItem.Bounds.X * graphics.DpiX,
						view.ControlItem.Bounds.Y * graphics.DpiY,
						view.ControlItem.Bounds.Width * graphics.DpiX,
						view.ControlItem.Bounds.Height * graphics.DpiY
					));
			}
		}



		#endregion Private Methods


		#region ISectionElement Members

		public override void Render(Graphics graphics)
		{

			// Snapshot of this section's controls plus the cross-section controls yielded by
			// IControlsContainerItem.Controls; every later pass iterates this list.
			var items = new List<IControlItem>(((IControlsContainerItem)this).Controls);
			Rectangle area;
			{
				var areaSize = Bounds;
				area =  new Rectangle(Point.Empty, areaSize.Size);
			}

			graphics.FillRectangle(BackBrush, area);

			var detail = Section as Detail;
            
			if(detail != null && detail.ColumnCount > 0)
			{
				// Columns share the print width left after the gaps: PrintWidth 6.5, ColumnSpacing
				// 0.5 and ColumnCount 2 give (6.5 - 0.5 * 1) / 2 = 3 per column.
				var widthColumn = (Report.PrintWidth - detail.ColumnSpacing * (detail.ColumnCount - 1)) / detail.ColumnCount; 
				var columnWidth = ToDevice(new SizeF(widthColumn, 0)).Width; 
				var inactiveColumnWidth = ToDevice(new SizeF(Report.PrintWidth, 0)).Width; 

				RectangleF rectNotReportArea = area;
				rectNotReportArea.Width -= columnWidth;
				// Shades the print width beyond the first column: if ToDevice maps the print width
				// to 624 and the column to 288 on a 624-wide section, the rectangle starts at 624
				// - 336 = 288 and spans 336.
				rectNotReportArea.X = inactiveColumnWidth - rectNotReportArea.Width;

				graphics.FillRectangle(SystemBrushes.Control, rectNotReportArea);

			}

			if (GridSettings2.DrawGrid)
			{
				// The grid goes after the background fill and before any control, so controls
				// cover it.
				Grid.Draw(graphics, GridSettings2.GridMode);
			}

            // Back colours of cross-section boxes are painted beneath the controls only when the
            // section has no colour of its own.
            if (Section.BackColor.ToArgb() == Color.Empty.ToArgb() || Section.BackColor.ToArgb() == Color.Transparent.ToArgb())
			{
				foreach (var item in items)
				{
					var itemView = GetUnderlyingControlView(item);
					if (itemView != null)
					{
						itemView.Render(new RenderContext(graphics));
					}
				}
			}

			// In an inherited section the inherited controls are painted first and then shaded as
			// a whole, while the section's own controls follow unshaded.
			if (IsInherited(Section))
			{
				foreach (var item in items)
				{
					if (IsInherited(item))
					{
						RenderControl(item, graphics);
					}
				}
				graphics.FillRectangle(InheritanceBrush, area);
			}
			else
			{
				// A Detail section of a master report is shaded even though it is not inherited.
				if (Section is Detail && Report.MasterReport)
				{
					graphics.FillRectangle(InheritanceBrush, area);
				}

				foreach (var item in items)
				{
					// Only inherited cross-section controls are painted here, and they are not
					// shaded.
					if (IsInherited(item) && item is CrossSectionControlItem)
					{
						RenderControl(item, graphics);
					}
				}
			}

			// Controls that do not come from a base report are painted last among controls, so
			// they sit on top of any shading.
			foreach (var item in items)
			{
				if (!IsInherited(item))
				{
					RenderControl(item, graphics);
				}
			}
            
            items.ConvertAll(ctrlView => ctrlView.ReportItem);

			// Adornments are painted for each selected control that appears in this surface's item
			// list.
			foreach (IReportItem component in DesignSurfaceView.SelectionService.SelectedItems)
			{
				var control = component as IControlItem;
				if (control != null && items.Contains(control))
				{
					// A cross-section item owned by a neighbouring section is rebuilt through
					// GetControlItem for this surface before its view is made.
					if (control.Section != this)
						// cross-section items (located on neighbor sections)
						control = GetControlItem(control.ReportItem);

					var controlView = GetControlView(control);
					var gs = graphics.Save();
					// When adornments reach above the section top (Top < 0), the clip is grown
					// upward by the section title's height so they can paint over the title; a
					// cross-section item qualifies only on its starting surface.
					if ((!(control is CrossSectionControlItem) && controlView.AdornmentBoundsCollection.Any(ad => ad.Top < 0))
						|| (control is CrossSectionControlItem && controlView.AdornmentBoundsCollection.Any(ad => ad.Top < 0) && Equals((control as CrossSectionControlItem).StartingSurface)))
					{
						var sectionTitle = DesignSurfaceView.GetSectionTitle(Section);
						if (sectionTitle != null)
						{
							var titleHeight = sectionTitle.Bounds.Height;
							// Overwrite title if cross-section item has adornment
							var clipBounds = new RectangleF(graphics.ClipBounds.X, graphics.ClipBounds.Y - titleHeight, graphics.ClipBounds.Width, graphics.ClipBounds.Height + titleHeight);
							graphics.SetClip(clipBounds);
						}
					}
					controlView.RenderAdornments(new RenderContext(graphics), DesignSurfaceView.SelectionService.IsPrimary(component));
					// Restores the clip saved before any change, so the next control starts from
					// the original region.
					graphics.Restore(gs);
				}
			}

			if (_decorationLayer != null)
				_decorationLayer.Render(graphics);
		}

		public Size ToDevice(SizeF sizeF)
		{
			// Rounds to whole device units; the F variants return the unrounded ReportToLocal
			// result.
			return Size.Round(ReportToLocal(sizeF));
		}

		public SizeF ToDeviceF(SizeF sizeF)
		{
			return ReportToLocal(sizeF);
		}

		public Rectangle ToDevice(RectangleF rectangleF)
		{
			return Rectangle.Round(ReportToLocal(rectangleF));
		}

		public RectangleF ToDeviceF(RectangleF rectangleF)
		{
			return ReportToLocal(rectangleF);
		}

		public short GetModifier(string key)
		{
			return 0;
		}

		public void SetModifier(string key, short value)
		{
		}

		public object LoadDTAssembly(string path, string data, string typeName, string exportsToken)
		{
			return null;
		}

		public int Width
		{
			get { return Bounds.Width; }
		}

		public HitTestInfo GetHitTest(Point localPoint)
		{
			// Selected controls are tested first, so their border or adornment hits take priority
			// over unselected controls.
			HitTestInfo hitInfo = GetSelectedControlHitTest(localPoint);

			if (hitInfo.IsEmpty)
			{
				var itemsList = new List<IControlItem>(((IControlsContainerItem)this).Controls);
				// Reversed so the last control in the list, which is painted last, is tested
				// first.
				itemsList.Reverse();
				Converter<IControlItemView, HitTestPoints> converter = by => by.HitTest(localPoint);
				hitInfo = GetHitTest(converter, itemsList);
			}

			// A border hit is reported as HitMove on this surface; every other result passes
			// through unchanged.
			if (hitInfo.HitPoint != HitTestPoints.HitBorder)
				return hitInfo;

			return new HitTestInfo(this, hitInfo.ControlItem, hitInfo.ControlItemView, HitTestPoints.HitMove);
		}
	
		private HitTestInfo GetSelectedControlHitTest(Point localPoint)
		{
			var itemsList = new List<IControlItem>(((IControlsContainerItem)this).Controls);

			IControlItem[] selectedItems = itemsList.FindAll(
				by => DesignSurfaceView.SelectionService.IsSelected(by)).ToArray();

			Converter<IControlItemView, HitTestPoints> converter;
			{
				var point = localPoint;
				converter = ce => ce.HitTest(point);
			}
			HitTestInfo result = GetHitTest(converter, selectedItems);

			// A border hit on a selected control is returned at once; otherwise the adornment hit
			// test decides, which may give HitTestInfo.Empty.
			if (result.HitPoint == HitTestPoints.HitBorder)
				return result;

			Converter<IControlItemView, HitTestPoints> converter2;
			{
				var point = localPoint;
				converter2 = cg => cg.AdornmentHitTest(point);
			}
			return GetHitTest(converter2, selectedItems);
		}

		private HitTestInfo GetHitTest(Converter<IControlItemView, HitTestPoints> converter, IEnumerable<IControlItem> collection)
		{
			// Null and inherited items are skipped; the first view whose converter result is not
			// HitNull wins.
			foreach (IControlItem item in collection.Where(cg => cg != null && !IsInherited(cg)))
			{
				IControlItemView view = GetControlView(item);
				HitTestPoints hitPoints = converter.Invoke(view);

				if (hitPoints == HitTestPoints.HitNull)
					continue;

				return new HitTestInfo(this, item, view, hitPoints);
			}

			return HitTestInfo.Empty;
		}

		public IList<IControlItem> GetControlItemsCrossing(Rectangle sectionRect)
		{
			Rectangle rect = sectionRect;
			// IntersectsWith excludes rectangles that only touch, so a query at the top edge is
			// grown one pixel upward: (10, 0, 50, 20) becomes (10, -1, 50, 21), catching items
			// whose bounds end at or lie flat on y = 0.
			if (rect.Top == 0)
			{
				rect.Y--;
				rect.Height++;
			}

			return new List<IControlItem>(((IControlsContainerItem)this).Controls.Where(by => !IsInherited(by)).Where(cb => GetControlView(cb).Bounds.IntersectsWith(rect))).AsReadOnly();
		}

		public void InvokeToolboxItem(ToolboxItem item, Point dragStart, Point dragEnd)
		{
			var rect = new Rectangle(dragStart, (Size)dragEnd - (Size)dragStart);
			// Dragging above the section top gives a negative end Y; the rectangle is then rebuilt
			// with dragEnd as its top-left corner and dragStart as its bottom-right.
			if (dragEnd.Y < 0)
			{
				rect = Rectangle.FromLTRB(dragEnd.X, dragEnd.Y, dragStart.X, dragStart.Y);
			}
			InvokeToolboxItem(item, rect);
		}

		public void InvokeToolboxItem(ToolboxItem item, RectangleF bounds)
		{
			if (DesignerHost == null)
				return;

			var surface = this;
			var type = BehaviorsImpl.GetToolboxItemType(item, DesignerHost);
			// Cross-section controls span a header and its footer, so the start surface and the
			// end point are worked out before the transaction.
			if (type != null && type.IsSubclassOf(typeof(CrossSectionControl)))
			{
				SectionSurface startSurface;
				Rectangle designerBounds;
				CrossSectionBoxView.ToDesigner(this, Rectangle.Round(bounds), out startSurface, out designerBounds);

				PointF start, end;
				// Dropped on a footer: the item starts in the start surface, and its end is the
				// drop's bottom-right corner.
				if (surface.Section is PageFooter || surface.Section is ReportFooter || surface.Section is GroupFooter)
				{
					// With no drawn rectangle, the default control size converted through the
					// start surface gives the end point.
					if (bounds == RectangleF.Empty)
					{
						start = bounds.Location;
						end = bounds.Location + (SizeF)startSurface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));
					}
					else
					{
						float top = startSurface.Bounds.Height;
						// offset is the drop's top in start-surface coordinates; it replaces the
						// start surface's height as top only when smaller and not equal to this
						// section's height, and a negative top is clamped to 0.
						float offset = surface.Bounds.Y - startSurface.Bounds.Y + bounds.Y;
						if (offset != surface.Bounds.Height && offset < top)
							top = offset;
						start = new PointF(bounds.X, top < 0 ? 0 : top);
						end = bounds.Location + bounds.Size;
					}
				}
				else
				{
					// Dropped on a header: the end corner is mapped from designer coordinates into
					// the complementary footer.
					var complementarySurface = startSurface.GetComplementarySection();
					start = bounds.Location;
					end = DesignSurfaceView.DesignerToLocal(complementarySurface, designerBounds.Location + designerBounds.Size);
				}

				surface = startSurface;
				bounds = RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
			}

			// The first callback creates the components and stores them in _selectActionArgs; the
			// second replaces the current selection with them.
			BehaviorsImpl.DoTransaction(DesignerHost, "Creating " + item.DisplayName,
				(action) => InvokeToolboxItemImpl(DesignerHost, surface, item, bounds),
				(action) => { var service = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService; 
					  service?.SetSelectedComponents(_selectActionArgs, SelectionTypes.Replace);}
			);
		}

        private void InvokeToolboxItemImpl(IDesignerHost host, SectionSurface surface, ToolboxItem item, RectangleF bounds)
		{
			if (host == null)
				throw new ArgumentNullException("host");
			if (surface == null)
				throw new ArgumentNullException("surface");
			if (item == null)
				throw new ArgumentNullException("item");

			Type type = BehaviorsImpl.GetToolboxItemType(item, host);
			if (type == null)
				throw new ArgumentException("Don't know how to create report item for this toolbox item type", "item");

			// Falls back to looking the service up under ICodeDomPackageService when
			// IPackageService yields none.
			var packageService = host.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if (packageService == null)
				packageService = host.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;

			var drs = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
			var section = surface.Section;

			IComponent[] components;

			// Windows Forms controls are wrapped in a CustomControl holding the type, and an
			// assembly reference is added when a package service exists.
			if (type.IsSubclassOf(typeof(Control)))
			{
				var cc = (CustomControl)host.CreateComponent(typeof(CustomControl));
				cc.Type = type;
				components = new IComponent[] { cc };
				if (packageService != null)
					packageService.AddReference(host, type);
			}
			else
			{
				components = item.CreateComponents(host);
			}

			var oldSizeF = SizeF.Empty;
			PropertyDescriptor memberDescriptor = null;
			var componentChangeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			// Changing and Changed notifications bracket all additions to the section's Controls
			// property, so the host sees one change.
			if (componentChangeService != null)
			{
				memberDescriptor = TypeDescriptor.GetProperties(section)["Controls"];
				if (memberDescriptor != null)
				{
					componentChangeService.OnComponentChanging(section, memberDescriptor);
				}
			}

			var canAdd = true;
			foreach (var arControl in components.OfType<GrapeCity.ActiveReports.SectionReportModel.ARControl>())
			{
				var component = (IComponent)arControl;

				if (drs != null)
				{
					// The designer service can veto the add through canAdd; because canAdd is
					// passed by reference and not reset, a veto also skips every remaining
					// component.
					drs.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, component.Site.Name,
						arControl, null, null, section.Name, ref canAdd);
				}

				if (canAdd)
				{
					if (component is OleObject oleObject)
					{
						GrapeCity.ActiveReports.Design.Win.Internal.OleInsertObjectDialog DialogMakerTable = new GrapeCity.ActiveReports.Design.Win.Internal.OleInsertObjectDialog();
						if (DialogMakerTable.Show(GrapeCity.ActiveReports.Design.Resources.CommonResources.Caption_InsertOleObjectDialog, surface.DesignSurfaceView.Handle))
						{
							// Stores the chosen ProgID, or the ClassID when the ProgID is empty,
							// then embeds a new object or creates one from the chosen file.
							BehaviorsImpl.SetProperty(component, "Class", DialogMakerTable.ProgID != string.Empty
								? DialogMakerTable.ProgID
								: DialogMakerTable.ClassID.ToString());

							if (string.IsNullOrEmpty(DialogMakerTable.FileName))
							{
								oleObject.CreateEmbedded();
							}
							else
							{
								oleObject.CreateFrom(DialogMakerTable.FileName);
							}
						}
					}
					else if (component is ReportInfo reportInfo)
					{
						if (section is GroupHeader)
						{
							// A ReportInfo placed in a group header or footer summarises that
							// group.
							reportInfo.SummaryGroup = section.Name;
							reportInfo.SummaryRunning = SummaryRunning.Group;
						}
						else if (section is GroupFooter)
						{
							var report = surface.Report;
							var index = report.Sections.IndexOf(section);
							var count = report.Sections.Count;
							string groupName = null;
							if (index != -1)
							{
								// Headers and footers mirror each other around the middle of
								// Sections: with 7 sections, a footer at index 4 pairs with 7 - 4
								// - 1 = 2, whose name is used only if it is a GroupHeader.
								index = count - index - 1;
								if (index != -1 && report.Sections[index] is GroupHeader)
								{
									groupName = report.Sections[index].Name;
								}
							}

							reportInfo.SummaryGroup = groupName;
							reportInfo.SummaryRunning = SummaryRunning.Group;
						}
					}

					// Page breaks start at the left edge, keeping only the drop's top.
					var localPoint = component is PageBreak ? new PointF(0, bounds.Top) : bounds.Location;
					BehaviorsImpl.SetProperty(component, "Location", surface.LocalToReportNoRound(localPoint));

					// Empty drop bounds take the toolbox item's default size.
					if (bounds.Size.IsEmpty)
						bounds.Size = (SizeF)surface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));

					if (component is CustomControl cc)
					{
						Control control = (Control)cc.Control;
						control.CreateControl();
						// A custom control's size comes from its created control's client area
						// instead of the drop bounds.
						bounds.Size = control.ClientRectangle.Size;
					}

					// LineControlItem has second point taken from control Size, which is (0,0) on insertion, until new report item is placed into reportSection
					if (component is Line line)
					{
						PointF lineEnd = surface.LocalToReportNoRound(bounds.Location + bounds.Size);
						BehaviorsImpl.SetProperty(component, "X2", lineEnd.X);
						BehaviorsImpl.SetProperty(component, "Y2", lineEnd.Y);
					}
					else if (component is CrossSectionControl)
					{
						var size = bounds.Size;
						// A cross-section line gets zero width, so it runs vertically from Start
						// to End.
						size.Width = component is CrossSectionLine ? 0 : size.Width;
						var end = surface.LocalToReportNoRound(bounds.Location + size);
						BehaviorsImpl.SetProperty(component, "Start", surface.LocalToReportNoRound(localPoint));
						BehaviorsImpl.SetProperty(component, "End", end);
					}
					else if (bounds.Width != 0 || bounds.Height != 0)
					{
						BehaviorsImpl.SetProperty(component, "Size", surface.LocalToReportNoRound(bounds.Size));
					}

					if (component is Label || component is TextBox || component is InputFieldText)
					{
						// New labels, text boxes and input fields show their site name as initial
						// text; rich text boxes get it wrapped in a minimal HTML body.
						BehaviorsImpl.SetProperty(component, "Text", component.Site.Name);
					}
					else if (component is RichTextBox)
					{
						BehaviorsImpl.SetProperty(component, "Html", string.Format(CultureInfo.InvariantCulture, "<html><body>{0}</body></html>", component.Site.Name));
					}

					section.Controls.Add(arControl);

					// oldSizeF keeps the largest right and bottom over all added controls,
					// skipping page breaks, and the report width and section height are grown to
					// fit it.
					if (!(arControl is PageBreak))
					{
						// Update calculated values of Height and Width.
						var rect = surface.GetControlItem(arControl).EffectiveBoundsWithinSection;
						oldSizeF.Width = Math.Max(oldSizeF.Width, rect.Right);
						oldSizeF.Height = Math.Max(oldSizeF.Height, rect.Bottom);
					}

					var designSurfaceView = surface.DesignSurfaceView;
					if (designSurfaceView != null)
					{
						if (((IActiveReportItem)designSurfaceView).PrintWidth < oldSizeF.Width)
							((IActiveReportItem)designSurfaceView).UpdateWidth(oldSizeF.Width);
					}

					ISectionItem surfaceItem = surface;
					if (surfaceItem.Height < oldSizeF.Height)
						surfaceItem.UpdateHeight(oldSizeF.Height);

					drs?.OnLayoutChanged(LayoutChangeType.ControlAdd);
				}
			}

			if (componentChangeService != null && memberDescriptor != null)
			{
				componentChangeService.OnComponentChanged(section, memberDescriptor, null, null);
			}

			var ts = host.GetService(typeof(IToolboxService)) as IToolboxService;
			ts?.SelectedToolboxItemUsed();

			// Every created component, vetoed or not, becomes the set selected when the
			// transaction completes.
			_selectActionArgs = components;
		}

		#endregion ISectionElement Members

		#region IInvokeToolboxItem Members

		internal float Zoom
		{
			get { return DesignSurfaceView.Zoom; }
		}

		#endregion IInvokeToolboxItem Members

		#region ISectionItem Members

		float ISectionItem.Height
		{
			get { return Section.Height; }
		}

		Color ISectionItem.BackColor
		{
			get { return Section.BackColor; }
		}

		void ISectionItem.UpdateHeight(float height)
		{
			try
			{
				// Negative heights are clamped to 0; a failure while setting Height is shown
				// through IUIService instead of being thrown.
				BehaviorsImpl.SetProperty(Section, "Height", Math.Max(height, 0));
			}
			catch (System.Exception e)
			{
				var ui = DesignerHost.GetService(typeof(IUIService)) as IUIService;
				ui?.ShowError(e);
			}
		}

		IActiveReportItem ISectionItem.Report
		{
			get { return DesignSurfaceView; }
		}

		IEnumerable<IControlItem> IControlsContainerItem.Controls
		{
			get
			{
				// Yields this section's own controls except cross-section ones, then the
				// cross-section controls from sections 0 through maxInterval.
				var sectionSurface = this;
				var contentCount = sectionSurface.Section.Controls.Count;
				for (var i = 0; i < contentCount; i++)
				{
					var item = sectionSurface.Section.Controls[i];
					var view = item as CrossSectionControl;
					if (view != null)
						continue;

					yield return sectionSurface.GetControlItem(item);
				}

				if (sectionSurface.DesignSurfaceView.Report == null)
					yield break;

				var index = sectionSurface.DesignSurfaceView.Report.Sections.IndexOf(sectionSurface.Section);
				// maxInterval is the distance from this section to the nearer end of Sections:
				// with 5 sections and index 1, min(1, 3) = 1, so sections 0 and 1 are scanned.
				var maxInterval = Math.Min(index, sectionSurface.DesignSurfaceView.Report.Sections.Count - index - 1);

				for (var interval = 0; interval <= maxInterval; ++interval)
				{
					var sectionInternal = sectionSurface.DesignSurfaceView.Report.Sections[interval];
					foreach (var ctrl in sectionInternal.Controls)
					{
						if (ctrl is not CrossSectionControl crossSectionControl)
							continue;

						yield return sectionSurface.GetControlItem(crossSectionControl);
					}
				}
			}
		}

		#endregion

		#region IReportItem<Section> Members

		Section IReportItem<Section>.ReportItem
		{
			get { return Section; }
		}

		IComponent IReportItem.ReportItem
		{
			get { return Section; }
		}

		#endregion

		#region Public Methods

		internal SectionSurface GetComplementarySection()
		{
			var sections = Report.Sections;
			var sectionIndex = sections.IndexOf(Section);
			if (sectionIndex < 0)
				throw new ArgumentException("Report does not contain this section");
			// Mirrors the index around the middle of Sections, pairing a header with its footer;
			// with 5 sections, index 1 maps to 3.
			var complementarySectionIndex = sections.Count - sectionIndex - 1;
			return DesignSurfaceView.GetSectionSurface(sections[complementarySectionIndex]);
		}

		#endregion

		#region Internal Methods

		internal IControlItem GetControlItem(SectionReportModel.ARControl arControl)
		{
			if (arControl == null)
				throw new ArgumentNullException("arControl");

			// Maps each model control to its designer item by type, falling back to ArControlItem;
			// a new item is built on every call.
			if (arControl is Line)
				return new LineControlItem(this, arControl as Line);

			if (arControl is CrossSectionBox)
				return new CrossSectionBoxControlItem(DesignSurfaceView, this, arControl as CrossSectionBox);

			if (arControl is CrossSectionLine)
				return new CrossSectionLineControlItem(DesignSurfaceView, this, arControl as CrossSectionLine);

 			if (arControl is PageBreak)
				return new PageBreakControlItem(this, arControl);

			if (arControl is TextBox)
				return new TextControlItem(this, arControl);

			if (arControl is Label)
				return new TextControlItem(this, arControl);

			if (arControl is CheckBox)
				return new TextControlItem(this, arControl);

			if (arControl is InputFieldText)
				return new TextControlItem(this, arControl);

			return new ArControlItem(this, arControl);
		}

		internal IControlItemView GetControlView(IControlItem controlItem)
		{
			if (controlItem == null)
				throw new ArgumentNullException("controlItem");

			// A new view is built on every call; items without a dedicated view get ArControlView.
			if (controlItem is LineControlItem)
				return new LineView(this, controlItem);

			if (controlItem is PageBreakControlItem)
				return new PageBreakView(this, controlItem);

			if (controlItem is CrossSectionBoxControlItem)
				return new CrossSectionBoxView(this, controlItem);

			if (controlItem is CrossSectionLineControlItem)
				return new CrossSectionLineView(this, controlItem);

			return new ArControlView(this, controlItem);
		}

		internal IControlItemView GetUnderlyingControlView(IControlItem controlItem)
		{
			// Only cross-section boxes have a view painted beneath other controls; any other item
			// gives null.
			return (controlItem is CrossSectionBoxControlItem) ? new CrossSectionBoxBackColorView(this, controlItem) : null;
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			// Releases the cached brushes; both are recreated on first use if the surface is
			// painted again.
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

		#endregion IDisposable
	}
}
