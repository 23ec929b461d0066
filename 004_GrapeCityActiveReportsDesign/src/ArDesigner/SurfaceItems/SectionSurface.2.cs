/*
 * Draws one report section on the designer surface and turns pointer actions on it into edits of
 * the section's controls. Render paints the background, the column spacing, the grid and the
 * inheritance shading, then the control views, and last the adornments of selected controls. The
 * hit tests and crossing queries walk the same list that IControlsContainerItem.Controls yields,
 * which also holds cross-section controls owned by outer sections. InvokeToolboxItem maps a
 * toolbox drop to a target surface and bounds, then runs InvokeToolboxItemImpl inside a designer
 * transaction. That method creates, positions and adds the components and grows the report width
 * or section height to fit them, and it stores the components so the transaction's completion step
 * can select them. GetControlItem and GetControlView build a new item or view on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using Detail = GrapeCity.ActiveReports.SectionReportModel.Detail;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	/// <summary>
	/// This class represent a section in design surface.
	/// Used for manipulate this section, control selection.
	/// </summary>
	internal sealed partial class SectionSurface : SurfaceItemBase, IARControlSite, ISectionItem, IControlsContainerItem, IReportItem<Section>, IReportItem, IDisposable
	{
		internal partial struct RenderContext : IRenderContext
		{
			/// <summary>
			/// Holds the Graphics that control views draw into; Render builds a new context for
			/// each view call.
			/// </summary>
			public RenderContext(Graphics g)
			{
				_graphics = g;
			}
			public Graphics Graphics { get { return _graphics; } }
		}

		#region .ctors

		public SectionSurface(DesignSurfaceView parent, Section section)
			: base(parent, section)
		{
			// Seeds the cached key that BackBrush compares against; the brush itself is still
			// created on first access, because the brush field starts null.
			_backColor = SystemColors.Window;
			// Null when the host offers no inheritance service; both IsInherited overloads then
			// report false for everything.
			_inheritanceService = DesignerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;
			BehaviorsList.Add(new InheritedControlBehavior(this));
			//create native behaviors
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

		#endregion

		#region Properties

		private Brush InheritanceBrush
		{
			// Created once and reused: a dark gray with alpha 128, so content underneath stays
			// visible through the overlay laid on inherited sections and master-report detail
			// sections.
			get { return _inheritanceBrush ??= new SolidBrush(Color.FromArgb(128, SystemColors.ControlDark)); }
		}

		/// <summary>
		/// Effective fill color: an empty or transparent section color falls back to the window
		/// color, so the section background is always filled opaquely.
		/// </summary>
		private Color BackColor => Section.BackColor.IsEmpty || Section.BackColor == Color.Transparent ? SystemColors.Window : Section.BackColor;

		private Brush BackBrush
		{
			get
			{
				// The cache key is the raw Section.BackColor, not the resolved BackColor.
				// Switching the section color from empty to transparent therefore rebuilds the
				// brush, even though both resolve to the window color.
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
				// Built lazily. When the view reports that the section size, grid options or units
				// changed, a new view replaces it, and only after the swap is the old one
				// disposed, which also unhooks its zoom handler.
				if (_gridView == null)
				{
					_gridView = new GridView(this);
				}
				else if (_gridView.Changed)
				{
					var old = _gridView;
					_gridView = new GridView(this);
					old.Dispose();
				}
				return _gridView;
			}
		}
		#endregion

		/// <summary>
		/// True when the host's inheritance service marks the component as inherited at any level
		/// other than NotInherited.
		/// </summary>
		private bool IsInherited(IComponent component)
		{
			return _inheritanceService != null &&
				   _inheritanceService.GetInheritanceAttribute(component).InheritanceLevel != InheritanceLevel.NotInherited;
		}

		/// <summary>
		/// Overload for control items. It throws on a null item and treats an item with no
		/// underlying component as not inherited.
		/// </summary>
		private bool IsInherited(IReportItem control)
		{
			if (control == null)
			{
				throw new ArgumentNullException(nameof(control));
			}
			IComponent ci = control.ReportItem;
			return _inheritanceService != null
				   && ci != null
				   && _inheritanceService.GetInheritanceAttribute(ci).InheritanceLevel != InheritanceLevel.NotInherited;
		}

		/// <summary>
		/// Draws one control through a freshly built view. If the view throws, the exception
		/// message is drawn in the control's box instead, so one failing control does not stop the
		/// rest of the section from painting. The box is scaled by the Graphics DPI: a control at X
		/// = 0.5 on a 96 DPI surface gets its message at 48 px.
		/// </summary>
		private void RenderControl(IControlItem item, Graphics graph)
		{
			var view = GetControlView(item);
			try
			{
				view.Render(new RenderContext(graph));
			}
			catch (Exception ex)
			{
				graph.DrawString(ex.Message, SystemFonts.DefaultFont, SystemBrushes.ControlText, new RectangleF(view.ControlItem.Bounds.X * graph.DpiX, view.ControlItem.Bounds.Y * graph.DpiY, view.ControlItem.Bounds.Width * graph.DpiX, view.ControlItem.Bounds.Height * graph.DpiY));
			}
		}

		/// <summary>
		/// Main render method, accepting Surface that will be printed on.
		/// </summary>
		/// <param name="graph"></param>
		public override void Render(Graphics graph)
		{
			// Takes a snapshot of the lazily enumerated controls, so the passes below all iterate
			// the same item set.
			var controls = new List<IControlItem>(((IControlsContainerItem)this).Controls);

			Rectangle rect = new Rectangle(Point.Empty, Bounds.Size);

			graph.FillRectangle(BackBrush, rect);

			var detail = Section as Detail;
			// For multi-column detail sections, the column width is the print width minus the gaps
			// between columns, divided by the count. For example, print width 6, spacing 0.5 and 3
			// columns give (6 - 0.5*2)/3 = 1.6667. A strip as wide as the section minus one column
			// is then shaded, placed so its right edge sits at the print width.
			if (detail != null && detail.ColumnCount > 0)
			{
				float width = (Report.PrintWidth - detail.ColumnSpacing * (detail.ColumnCount - 1)) / detail.ColumnCount;
				int colWidth = ToDevice(new SizeF(width, 0)).Width;

				RectangleF inSpacingRect = rect;
				inSpacingRect.Width -= colWidth;
				inSpacingRect.X = ToDevice(new SizeF(Report.PrintWidth, 0)).Width - inSpacingRect.Width;
				graph.FillRectangle(SystemBrushes.Control, inSpacingRect);
			}

			if (DesignerOptions.DrawGrid)
			{
				Grid.Draw(graph, DesignerOptions.GridMode);
			}

			// The background parts of cross-section boxes are drawn under the controls only when
			// the section has no color of its own. GetUnderlyingControlView returns a view only
			// for cross-section boxes, so other items draw nothing here.
			if (Section.BackColor.ToArgb() == Color.Empty.ToArgb() || Section.BackColor.ToArgb() == Color.Transparent.ToArgb())
			{
				foreach (var item in controls)
				{
					var view = GetUnderlyingControlView(item);
					view?.Render(new RenderContext(graph));
				}
			}
			// In an inherited section, the inherited controls are drawn first and then covered by
			// the overlay, so they appear dimmed. The final loop then draws the local controls
			// above it at full strength.
			if (IsInherited(Section))
			{
				foreach (IControlItem ci in controls)
				{
					if (IsInherited(ci))
					{
						RenderControl(ci, graph);
					}
				}
				graph.FillRectangle(InheritanceBrush, rect);
			}
			else
			{
				// In a non-inherited section, the detail of a master report is overlaid first.
				// Only inherited cross-section controls are drawn before the local ones, and they
				// are drawn on top of that overlay.
				if (Section is Detail && Report.MasterReport)
				{
					graph.FillRectangle(InheritanceBrush, rect);
				}
				foreach (var ci in controls)
				{
					if (IsInherited(ci) && ci is CrossSectionControlItem) //if section.IsInherited then controls.IsInherited = true
					{
						RenderControl(ci, graph);
					}
				}
			}
			// Non-inherited controls are drawn in this pass on every path, so they end up above
			// any overlay.
			foreach (var ci in controls)
			{
				//no inheritance
				if (!IsInherited(ci))
				{
					RenderControl(ci, graph);
				}
			}

			static ARControl func(IControlItem ci) => ci.ReportItem;
			controls.ConvertAll(func);

			// Adornments are drawn only for selected items that belong to this section's control
			// list. An item created by another surface is rewrapped by this surface, so its view
			// is built here.
			foreach (var ri in DesignSurfaceView.SelectionService.SelectedItems)
			{
				var ci = ri as IControlItem;
				if (ci == null || !controls.Contains(ci))
				{
					continue;
				}

				if (ci.Section != this)
				{
					ci = GetControlItem(ci.ReportItem);
				}

				var view = GetControlView(ci);
				// The graphics state is saved before the clip changes and restored after each
				// item, so an enlarged clip does not carry over to the next item or to the
				// decoration layer.
				var state = graph.Save();
				// When any adornment rises above the section top, the clip is extended upward by
				// the height of the section title, so the handles drawn there stay visible. For a
				// cross-section control this happens only on the surface where it starts.
				if (!(ci is CrossSectionControlItem) && view.AdornmentBoundsCollection.Any(x => x.Top < 0))
				{
					// if a part of the adornment is cut off from above, extend the clip over the section title
					var sectionTitleSurface = DesignSurfaceView.GetSectionTitle(Section);
					if (sectionTitleSurface != null)
					{
						rect = sectionTitleSurface.Bounds;
						var shift = rect.Height;
						graph.SetClip(new RectangleF(graph.ClipBounds.X, graph.ClipBounds.Y - shift, graph.ClipBounds.Width, graph.ClipBounds.Height + shift));
					}
				}
				else if (ci is CrossSectionControlItem cs && view.AdornmentBoundsCollection.Any(x => x.Top < 0) && this.Equals(cs.StartingSurface))
				{
					// if the title is out of section bounds, extend the clip over the section title
					var sectionTitleSurface = DesignSurfaceView.GetSectionTitle(Section);
					if (sectionTitleSurface != null)
					{
						rect = sectionTitleSurface.Bounds;
						var shift = rect.Height;
						graph.SetClip(new RectangleF(graph.ClipBounds.X, graph.ClipBounds.Y - shift, graph.ClipBounds.Width, graph.ClipBounds.Height + shift));
					}
				}
				view.RenderAdornments(new RenderContext(graph), DesignSurfaceView.SelectionService.IsPrimary(ri));
				graph.Restore(state);
			}

			//selection
			if (_decorationLayer != null)
			{
				// The decoration layer, when present, is painted last, above controls and
				// adornments.
				_decorationLayer.Render(graph);
			}
		}

		#region Coordinates conversion
		/// <summary>
		/// Converts report units to this surface's local units; the integer variants round to the
		/// nearest pixel, and the F variants keep fractions.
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

		#endregion
		#region IDesignSurfaceImpl

		public short GetModifier(string key)
		{
			return 0;
		}

		public void SetModifier(string key, short value)
		{
		}

		public object LoadDTAssembly(string assemblyName, string typeName, string objName, string FileName)
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Surface width in pixels; GridView.Changed compares it against its captured width to
		/// detect a resize.
		/// </summary>
		public int Width { get { return Bounds.Width; } }

		/// <summary>
		/// Tests selected controls first, including their adornments, so a handle of a selected
		/// control wins over an overlapping control. Otherwise all controls are tested in reverse
		/// list order, so a later control in the list wins. A border hit is reported as a move hit
		/// on the same control.
		/// </summary>
		public HitTestInfo GetHitTest(Point p)
		{
			var localPoint = p;

			var tempResult = GetSelectedControlHitTest(p);
			if (tempResult.IsEmpty)
			{
				var controlViews = new List<IControlItem>(((IControlsContainerItem)this).Controls);
				controlViews.Reverse();
				tempResult = GetHitTest(b => b.HitTest(localPoint), controlViews);
			}

			if (tempResult.HitPoint != HitTestPoints.HitBorder)
			{
				return tempResult;
			}
			return new HitTestInfo(this, tempResult.ControlItem, tempResult.ControlItemView, HitTestPoints.HitMove);
		}

		/// <summary>
		/// Tests the bodies of selected controls first and returns at once on a border hit.
		/// Otherwise the result comes from their adornments, and it is empty when nothing matches.
		/// </summary>
		private HitTestInfo GetSelectedControlHitTest(Point p)
		{
			var configs = new List<IControlItem>(((IControlsContainerItem)this).Controls);

			var view = configs.FindAll(b => DesignSurfaceView.SelectionService.IsSelected(b)).ToArray();
			var result = GetHitTest(f => f.HitTest(p), view);
			if (result.HitPoint == HitTestPoints.HitBorder)
			{
				return result;
			}
			return GetHitTest(g => g.AdornmentHitTest(p), view);
		}

		/// <summary>
		/// Returns the first control, in the given order, whose test result is not None. Null and
		/// inherited items are never hit, so inherited controls cannot be grabbed. Empty input
		/// gives HitTestInfo.Empty.
		/// </summary>
		private HitTestInfo GetHitTest(Converter<IControlItemView, HitTestPoints> action, IEnumerable<IControlItem> controls)
		{
			foreach (IControlItem confi in controls.Where(h => h != null && !IsInherited(h)))
			{
				var controlItemView = GetControlView(confi);
				var testResult = action(controlItemView);
				if (testResult == HitTestPoints.None)
				{
					continue;
				}
				return new HitTestInfo(this, confi, controlItemView, testResult);
			}
			return HitTestInfo.Empty;
		}

		/// <summary>
		/// Returns a read-only list of the local controls whose view bounds intersect the
		/// rectangle. A rectangle starting at y 0 is grown one pixel upward, e.g. (10, 0, 50, 20)
		/// becomes (10, -1, 50, 21), so a view ending exactly at the top edge, such as one at y -1
		/// with height 1, still intersects.
		/// </summary>
		public IList<IControlItem> GetControlItemsCrossing(Rectangle rect)
		{
			var rectangleF = rect;
			if (rectangleF.Top == 0)
			{
				rectangleF.Y--;
				rectangleF.Height++;
			}
			return ((IControlsContainerItem)this).Controls.Where(b => !IsInherited(b)).Where(c => GetControlView(c).Bounds.IntersectsWith(rectangleF)).ToList().AsReadOnly();
		}

		public void InvokeToolboxItem(ToolboxItem item, Point startPoint, Point endPoint)
		{
			// Builds the rectangle from the two points. When the end lies above the section
			// (negative y), it is rebuilt with the end as the top-left corner: start (20, 10) and
			// end (5, -30) give left 5, top -30, right 20, bottom 10.
			var bounds = new Rectangle(startPoint, (Size)endPoint - (Size)startPoint);

			if (endPoint.Y < 0)
			{
				bounds = Rectangle.FromLTRB(endPoint.X, endPoint.Y, startPoint.X, startPoint.Y);
			}

			InvokeToolboxItem(item, bounds);
		}

		public void InvokeToolboxItem(ToolboxItem item, RectangleF bounds)
		{
			// Without a designer host, nothing is created.
			if (DesignerHost == null)
			{
				return;
			}

			SectionSurface surface = this;

			var t = BehaviorsImpl.GetToolboxItemType(item, DesignerHost);
			// Cross-section tools are redirected. CrossSectionBoxView.ToDesigner yields the
			// surface to anchor on and a rectangle in designer coordinates. Creation then runs on
			// that surface with recomputed bounds.
			if (t != null && t.IsSubclassOf(typeof(CrossSectionControl)))
			{
				CrossSectionBoxView.ToDesigner(this, Rectangle.Round(bounds), out var connectedSurface, out var connectedRect);

				PointF p1, p2;
				if (surface.Section is PageFooter || surface.Section is ReportFooter || surface.Section is GroupFooter)
				{
					// Dropped in a footer: an empty rectangle takes the tool's default size from
					// its location. Otherwise the start y is the drop offset measured inside the
					// connected surface, clamped to at least 0. That offset is used only when it
					// is below the connected surface's height and not equal to this section's
					// height.
					if (bounds == RectangleF.Empty)
					{
						p1 = bounds.Location;
						var size = connectedSurface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));
						p2 = bounds.Location + size;
					}
					else
					{
						float ypos = connectedSurface.Bounds.Height;
						// For example, this footer at y 300, the connected surface at y 100 and a
						// drop at y 20 give y 220. With a connected height of 250 the start
						// becomes 220; with 200 it stays 200.
						var y = surface.Bounds.Y - connectedSurface.Bounds.Y + bounds.Y;
						if (y != surface.Bounds.Height && y < ypos)
						{
							ypos = y;
						}
						p1 = new PointF(bounds.X, ypos < 0 ? 0 : ypos);
						p2 = (bounds.Location) + (bounds.Size);
					}
				}
				else
				{
					// Dropped elsewhere: the end point is the far corner of the designer
					// rectangle, converted into local coordinates of the surface at the mirrored
					// section index.
					var commSurf = connectedSurface.GetComplementarySection();
					p1 = bounds.Location;
					p2 = (PointF)DesignSurfaceView.DesignerToLocal(commSurf, connectedRect.Location + connectedRect.Size);
				}

				var b = RectangleF.FromLTRB(p1.X, p1.Y, p2.X, p2.Y);

				surface = connectedSurface;
				bounds = b;
			}

			// Creation runs as one designer transaction. Its completion step replaces the
			// selection with the components that InvokeToolboxItemImpl stored in
			// _selectActionArgs, using the host's core selection service.
			BehaviorsImpl.DoTransaction(DesignerHost, "Creating " + item.DisplayName,
				c => InvokeToolboxItemImpl(DesignerHost, surface, item, bounds),
				n => //we should call here core ISelectionService
				{
					var core = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
					if (core != null)
					{
						core.SetSelectedComponents(_selectActionArgs, SelectionTypes.Replace);
					}
				});
		}

		private void InvokeToolboxItemImpl(IDesignerHost host, SectionSurface surface, ToolboxItem item, RectangleF bounds)
		{
			// Creates the tool's components on the given surface and adds them to its section,
			// between change notifications for the section's Controls property. Null arguments and
			// tools with no resolvable type throw.
			if (host == null)
			{
				throw new ArgumentNullException(nameof(host));
			}

			if (surface == null)
			{
				throw new ArgumentNullException(nameof(surface));
			}

			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			Type ttype = BehaviorsImpl.GetToolboxItemType(item, host);
			if (ttype == null)
			{
				throw new ArgumentException("Don't know how to create report item for this toolbox item type", nameof(item));
			}

			var cPackageService = host.GetService(typeof(IPackageService)) as ICodeDomPackageService ?? host.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
			var arDesignerService = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
			var section = surface.Section;

			IComponent[] components;
			// WinForms control types are wrapped in a CustomControl that hosts the type. When a
			// package service is present, it gets a reference for that type.
			if (ttype.IsSubclassOf(typeof(Control)))
			{
				var control = (CustomControl)host.CreateComponent(typeof(CustomControl));
				control.Type = ttype;
				components = new IComponent[] { control };
				cPackageService?.AddReference(host, ttype);
			}
			else
			{
				components = item.CreateComponents(host);
			}

			var minSize = SizeF.Empty;

			// Descriptor of the section's Controls property, used to raise the changing and
			// changed notifications. Both notifications are skipped when the change service or the
			// descriptor is missing.
			var colMd = TypeDescriptor.GetProperties(section)["Controls"];

			var changeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService != null && colMd != null)
			{
				changeService.OnComponentChanging(section, colMd);
			}

			// Passed by reference to the designer service for each control; the service may clear
			// it to veto the addition. A control handled while it is false is left out of the
			// section.
			bool doIt = true;

			foreach (ARControl arControl in components.OfType<ARControl>())
			{
				IComponent rc = arControl;

				arDesignerService?.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, rc.Site.Name, arControl, null, null, section.Name, ref doIt);

				if (doIt)
				{
					// For an OLE object, the insert dialog opens. The class is set to the ProgID
					// when one is given, else to the class id, and the object is either created
					// empty or created from the chosen file. Cancelling skips all of this.
					if (rc is OleObject obj)
					{
						var dlg = new OleInsertObjectDialog();
						if (dlg.Show(CommonResources.Caption_InsertOleObjectDialog, surface.DesignSurfaceView.Handle))
						{
							BehaviorsImpl.SetProperty(rc, "Class", dlg.ProgID != string.Empty ? dlg.ProgID : dlg.ClassID.ToString());

							if (string.IsNullOrEmpty(dlg.FileName))
								obj.CreateEmbedded();
							else
								obj.CreateFrom(dlg.FileName);
						}
					}
					else if (rc is ReportInfo)
					{
						var rif = rc as ReportInfo;
						// ReportInfo summaries bind to a group. In a group header they bind to
						// that header. In a group footer they bind to the header at the mirrored
						// index: a footer at index 5 of 8 sections maps to index 2. SummaryGroup
						// stays null when that section is not a group header.
						if (section is GroupHeader)
						{
							rif.SummaryGroup = section.Name;
							rif.SummaryRunning = SummaryRunning.Group;
						}
						else if (section is GroupFooter)
						{
							var report = surface.Report;
							var groupIndexG = report.Sections.IndexOf(section);
							int secCount = report.Sections.Count;
							string col = null;
							if (groupIndexG != -1)
							{
								groupIndexG = secCount - groupIndexG - 1;
								if (groupIndexG != -1)
								{
									if (report.Sections[groupIndexG] is GroupHeader gh)
									{
										col = gh.Name;
									}
								}
							}

							rif.SummaryGroup = col;
							rif.SummaryRunning = SummaryRunning.Group;
						}
					}

					// Page breaks are placed at x 0 on the drop's top edge, and other controls at
					// the drop location. Positions go to the report without rounding.
					var loc = rc is PageBreak ? new PointF(0, bounds.Top) : bounds.Location;
					BehaviorsImpl.SetProperty(rc, "Location", surface.LocalToReportNoRound(loc));
					// An empty drop size falls back to the tool's default size, converted to local
					// units.
					if (bounds.Size.IsEmpty)
					{
						bounds.Size = surface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));
					}

					if (rc is CustomControl customControl)
					{
						var control = (Control)customControl.Control;
						// Creating the hosted control's handle lets it settle its initial size,
						// which then overrides the drop size.
						control.CreateControl(); // create handle to accept initial size and location
						bounds.Size = control.ClientRectangle.Size;
					}

					// Lines get their end point at the far corner of the bounds. Cross-section
					// controls get a start and an end, with zero width for cross-section lines, so
					// both ends share one x. Other controls get a size only when the bounds are
					// not zero in both dimensions.
					if (rc is Line)
					{
						var secLoc = surface.LocalToReportNoRound(bounds.Location + bounds.Size);
						BehaviorsImpl.SetProperty(rc, "X2", secLoc.X);
						BehaviorsImpl.SetProperty(rc, "Y2", secLoc.Y);
					}
					else if (rc is CrossSectionControl)
					{
						var size = bounds.Size;
						size.Width = rc is CrossSectionLine ? 0 : size.Width;
						var secLoc = surface.LocalToReportNoRound(bounds.Location + size);
						BehaviorsImpl.SetProperty(rc, "Start", surface.LocalToReportNoRound(loc));
						BehaviorsImpl.SetProperty(rc, "End", secLoc);
					}
					else if (bounds.Width != 0 || bounds.Height != 0)
					{
						BehaviorsImpl.SetProperty(rc, nameof(ARControl.Size), surface.LocalToReportNoRound(bounds.Size));
					}


					// Text-like controls initially show their site name. Rich text wraps it in a
					// minimal HTML document, formatted with the invariant culture.
					var ch = rc.Site.Name;

					if (rc is Label || rc is TextBox || rc is InputFieldText)
					{
						BehaviorsImpl.SetProperty(rc, "Text", ch);
					}
					else if (rc is RichTextBox)
					{
						BehaviorsImpl.SetProperty(rc, "Html", string.Format(
							CultureInfo.InvariantCulture, "<html><body>{0}</body></html>", ch));
					}

					section.Controls.Add(arControl);

					// minSize keeps the furthest right and bottom edges of the controls added in
					// this call, excluding page breaks. The report width and the section height
					// are then grown, never shrunk, to contain them.
					if (!(arControl is PageBreak))
					{
						var rectangle = surface.GetControlItem(arControl).EffectiveBoundsWithinSection;
						minSize.Width = Math.Max(minSize.Width, rectangle.Right);
						minSize.Height = Math.Max(minSize.Height, rectangle.Bottom);
					}

					IActiveReportItem seed = surface.DesignSurfaceView;

					if (seed != null && seed.PrintWidth < minSize.Width)
					{
						seed.UpdateWidth(minSize.Width);
					}

					ISectionItem sectionItem = surface;
					if (sectionItem.Height < minSize.Height)
					{
						sectionItem.UpdateHeight(minSize.Height);
					}

					if (arDesignerService != null)
					{
						arDesignerService.OnLayoutChanged(LayoutChangeType.ControlAdd);
					}
				}
			}

			// The changed notification and the toolbox reset run even when every control was
			// vetoed.
			if (changeService != null && colMd != null)
			{
				changeService.OnComponentChanged(section, colMd, null, null);
			}

			// reset the selected tool if we need to
			if (host.GetService(typeof(IToolboxService)) is IToolboxService service)
			{
				service.SelectedToolboxItemUsed();
			}
			// All created components are kept for the selection step of the transaction started in
			// InvokeToolboxItem.
			_selectActionArgs = components;
		}

		#region IARControlSite Members

		internal float Zoom
		{
			get { return DesignSurfaceView.Zoom; }
		}

		float ISectionItem.Height
		{
			get { return Section.Height; }
		}

		Color ISectionItem.BackColor
		{
			get { return Section.BackColor; }
		}

		/// <summary>
		/// Heights below zero are clamped to 0. A failing property set is shown through the UI
		/// service, or dropped when there is none.
		/// </summary>
		void ISectionItem.UpdateHeight(float newHeight)
		{
			try
			{
				BehaviorsImpl.SetProperty(Section, "Height", Math.Max(newHeight, 0));
			}
			catch (Exception exp)
			{
				var service = DesignerHost.GetService(typeof(IUIService)) as IUIService;
				if (service != null)
				{
					service.ShowError(exp);
				}
			}
		}

		IActiveReportItem ISectionItem.Report
		{
			get { return DesignSurfaceView; }
		}


		/// <summary>
		/// Yields this section's ordinary controls, then the cross-section controls of the sections
		/// from index 0 up to the lesser of this index and its mirror. With 7 sections, section 5
		/// (mirror 1) gets those of sections 0 and 1. For a section in the first half, its own
		/// cross-section controls come from the second pass. If the section is not found, the range
		/// is empty.
		/// </summary>
		IEnumerable<IControlItem> IControlsContainerItem.Controls
		{
			get
			{
				foreach (ARControl control in Section.Controls)
				{
					if (control is CrossSectionControl)
					{
						continue;
					}

					yield return GetControlItem(control);
				}
				var sections = DesignSurfaceView.Report;
				if (sections != null)
				{
					var thisSectionIndex = sections.Sections.IndexOf(Section);
					var invIndex = Math.Min(thisSectionIndex, sections.Sections.Count - thisSectionIndex - 1);
					for (var i = 0; i <= invIndex; ++i)
					{
						foreach (ARControl control in DesignSurfaceView.Report.Sections[i].Controls)
						{
							if (!(control is CrossSectionControl sc))
							{
								continue;
							}
							yield return GetControlItem(sc);
						}
					}
				}
			}
		}

		Section IReportItem<Section>.ReportItem
		{
			get { return Section; }
		}

		IComponent IReportItem.ReportItem
		{
			get { return Section; }
		}

		#endregion

		/// <summary>
		/// Returns the surface of the section at the mirrored position, Count - index - 1; for
		/// example, index 1 of 6 pairs with 4. Throws when the report does not contain the section.
		/// </summary>
		internal SectionSurface GetComplementarySection()
		{
			var sections = Report.Sections;

			int index = sections.IndexOf(Section);

			if (index < 0)
			{
				throw new ArgumentException("Report does not contain this section");
			}
			int compIndex = sections.Count - index - 1;
			return DesignSurfaceView.GetSectionSurface(sections[compIndex]);
		}

		/// <summary>
		/// Returns the item that wraps the given control.
		/// </summary>
		/// <param name="arControl"></param>
		/// <returns></returns>
		internal IControlItem GetControlItem(ARControl arControl)
		{
			if (arControl == null)
			{
				throw new ArgumentNullException(nameof(arControl));
			}

			// The checks run in order, and anything unmatched, such as a rich text box, becomes a
			// generic ArControlItem.
			if (arControl is Line)
			{
				return new LineControlItem(this, arControl as Line);
			}

			if (arControl is CrossSectionBox)
			{
				return new CrossSectionBoxControlItem(DesignSurfaceView, this, arControl as CrossSectionBox);
			}

			if (arControl is CrossSectionLine line)
			{
				return new CrossSectionLineControlItem(DesignSurfaceView, this, line);
			}

			if (arControl is PageBreak)
			{
				return new PageBreakControlItem(this, arControl as PageBreak);
			}
			if (arControl is TextBox || arControl is Label || arControl is CheckBox || arControl is InputFieldText)
			{
				return new TextControlItem(this, arControl);
			}
			return new ArControlItem(this, arControl);
		}

		/// <summary>
		/// Returns the view for the given controlItem
		/// </summary>
		/// <param name="controlItem"></param>
		/// <returns></returns>
		internal IControlItemView GetControlView(IControlItem controlItem)
		{
			if (controlItem == null)
			{
				throw new ArgumentNullException(nameof(controlItem));
			}

			// Picks the view class by item type. Text items and any other unmatched item get
			// ArControlView.
			if (controlItem is LineControlItem)
			{
				return new LineView(this, controlItem);
			}
			else if (controlItem is PageBreakControlItem)
			{
				return new PageBreakView(this, controlItem);
			}
			else if (controlItem is CrossSectionBoxControlItem)
			{
				return new CrossSectionBoxView(this, controlItem);
			}
			else if (controlItem is CrossSectionLineControlItem)
			{
				return new CrossSectionLineView(this, controlItem);
			}
			else
			{
				return new ArControlView(this, controlItem);
			}
		}

		internal IControlItemView GetUnderlyingControlView(IControlItem controlItem)
		{
			// Only cross-section boxes have a background view drawn beneath the controls. Null and
			// every other item yield null.
			if (controlItem == null)
			{
				return null;
			}
			else if (controlItem is CrossSectionBoxControlItem)
			{
				return new CrossSectionBoxBackColorView(this, controlItem);
			}
			return null;
		}

		public void Dispose()
		{
			// Releases the two lazily created brushes and nulls them, so a later access through
			// their properties would rebuild them.
			_backBrush?.Dispose();
			_backBrush = null;

			_inheritanceBrush?.Dispose();
			_inheritanceBrush = null;
		}

		private sealed partial class GridCross : IDisposable
		{
			public GridCross(float dpi, Color color)
			{
				// Builds a square bitmap holding a plus-shaped mark whose side grows with the dpi
				// argument: 1 px below 2, then 3, 5 and 7 px from 2, 4 and 8 upward.
				_color = color;
				_weight = 1; //width of the cross lines
				if (dpi >= 8f)
					_weight = 7;
				else if (dpi >= 4f)
					_weight = 5;
				else if (dpi >= 2f)
					_weight = 3;
				_image = new Bitmap(ImageSize.Width, ImageSize.Height);
				using (Graphics g = Graphics.FromImage(_image))
					CreateImage(g);
			}

			private void CreateImage(Graphics g)
			{
				// A 1x1 image is a single filled pixel. Larger sizes get a centered horizontal
				// stroke and a vertical stroke; weight 5, for example, draws from 0 to 4 through
				// 2.
				if (ImageSize.Width == 1 || ImageSize.Height == 1)
				{
					g.Clear(_color);
					return;
				}
				using (var p = new Pen(_color))
				{
					g.DrawLine(p, _weight / 2, 0, _weight / 2, _weight - 1);
					g.DrawLine(p, 0, _weight / 2, _weight - 1, _weight / 2);
				}
			}

			public void Draw(Graphics g, float x, float y)
			{
				// Centers the mark on the point using integer halves: a 5 px mark at (40, 40) is
				// drawn from (38, 38).
				if (_image != null)
					g.DrawImage(_image, x - ImageSize.Width / 2, y - ImageSize.Height / 2);
			}

			public void Dispose()
			{
				if (_image != null)
				{
					_image.Dispose();
				}
			}

			private Size ImageSize { get => new Size(_weight, _weight); }
		}
		private sealed partial class GridView : IDisposable
		{
			public GridView(SectionSurface parent)
			{
				// Captures the section size and grid options so that Changed can compare them
				// later. Subscribes to zoom changes, which Dispose undoes.
				_parent = parent;
				_width = _parent.Bounds.Width;
				_height = _parent.Bounds.Height;
				_regularLineColor = DesignerOptions.RegularGridLineColor;
				_majorLineColor = DesignerOptions.MajorGridLineColor;
				_size = new SizeF(DesignerOptions.dpiX, DesignerOptions.dpiY);
				_gridSize = new Size(DesignerOptions.GridX, DesignerOptions.GridY);
				_units = DesignerOptions.DesignUnits;
				_parent.DesignSurfaceView.OnZoomChanged += OnZoomChanged;
			}

			public bool Changed
			{
				get
				{
					// True as soon as any captured value differs from the current option or
					// section size; the Grid property then replaces this view.
					if (_width == _parent.Width && _height == _parent.Bounds.Height &&
						_regularLineColor == DesignerOptions.RegularGridLineColor && _majorLineColor == DesignerOptions.MajorGridLineColor &&
						_size.Width == DesignerOptions.dpiX && _size.Height == DesignerOptions.dpiY && _gridSize.Width == DesignerOptions.GridX &&
						_gridSize.Height == DesignerOptions.GridY && _units == DesignerOptions.DesignUnits)
					{
						return false;
					}

					return true;
				}
			}

			private static IEnumerable<float> MakeStreamOfFloats(float initialElement, float step, float upperBound)
			{
				// Yields positions from the first step while they stay below the bound: start 10,
				// step 10 and bound 35 give 10, 20, 30.
				for (float lineX = initialElement; lineX < upperBound; lineX += step)
				{
					yield return lineX;
				}
			}

			private static void DrawGrid(float width, float height, Size areaInPx, Pen pen, Graphics g)
			{
				// Draws vertical lines every width pixels and horizontal lines every height
				// pixels, skipping position 0. Each line stops 2 px short of the far edge.
				var stream1 = MakeStreamOfFloats(width, width, areaInPx.Width);
				CollectionHelper.ForEach(stream1, lineX => g.DrawLine(pen, lineX, 0, lineX, areaInPx.Height - 2));
				var stream2 = MakeStreamOfFloats(height, height, areaInPx.Height);
				CollectionHelper.ForEach(stream2, lineY => g.DrawLine(pen, 0, lineY, areaInPx.Width - 2, lineY));
			}

			private Image PrepareImage(float dpi)
			{
				// Builds a bitmap once, until it is cleared. The bitmap covers one grid unit at
				// the current zoom, with a cross at each grid point. For 1 inch at zoom 1, 96 DPI
				// and 8 intervals, crosses fall every 12 px, from 12 through 96.
				if (_image != null)
					return _image;

				var inchesOfGrid = Inches;
				var pixWidthPerInterval = inchesOfGrid / _gridSize.Width;
				var pixHeightPerInterval = inchesOfGrid / _gridSize.Height;
				var x = pixWidthPerInterval * _size.Width;
				var y = pixHeightPerInterval * _size.Width;
				_image = new Bitmap((int)(inchesOfGrid * DesignerOptions.dpiX + 0.5), (int)(inchesOfGrid * DesignerOptions.dpiY + 0.5));
				using (var g = Graphics.FromImage(_image))
				using (var p = new Pen(_regularLineColor) { Alignment = PenAlignment.Inset })
				using (var cross = new GridCross(dpi, DesignerOptions.DotColor))
				{
					for (var i = x; CompareFloats(i, _image.Width) <= 0; i += x)
					{
						for (var j = y; CompareFloats(j, _image.Height) <= 0; j += y)
						{
							cross.Draw(g, (int)(i + 0.5), (int)(j + 0.5));
						}
					}
				}
				return _image;
			}

			private float Inches
			{
				get
				{
					// Length of one grid unit in inches, times the zoom: 1 inch, or 1 divided by
					// DesignerOptions.CmToInch when the units are metric.
					var inches = 1f;
					if (_units == MeasurementUnits.Metric)
					{
						inches /= DesignerOptions.CmToInch;
					}
					return inches * _parent.DesignSurfaceView.Zoom;
				}
			}

			public void Dispose()
			{
				ClearImage();
				_parent.DesignSurfaceView.OnZoomChanged -= OnZoomChanged;
			}

			private void OnZoomChanged(object sender, EventArgs e)
			{
				// A zoom change drops the cached image, so the next PrepareImage rebuilds it at
				// the new scale.
				ClearImage();
			}

			private void ClearImage()
			{
				_image?.Dispose();
				_image = null;
			}

			private static int CompareFloats(float f1, float f2)
			{
				// Values within 0.001 of each other count as equal, so accumulated float steps
				// still reach the grid point on the image edge.
				return Math.Abs(f1 - f2) < 0.001f ? 0 : Math.Sign(f1 - f2);
			}
		}
	}
}
