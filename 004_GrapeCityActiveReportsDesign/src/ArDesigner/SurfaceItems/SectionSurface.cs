/*
 * Paints one report section on the design surface, answers hit tests and crossing queries for the
 * controls in it, and creates controls dropped or drawn from the toolbox. Render fills the
 * background, may shade a column margin, draws the cached grid, draws controls in passes that
 * depend on inheritance, and then draws selection adornments. Hit testing tries selected controls
 * first and then all listed controls from last to first, and it skips inherited ones.
 * InvokeToolboxItem sends cross-section controls to the surface that ToDesigner returns, then runs
 * InvokeToolboxItemImpl in a designer transaction. The second callback of that transaction selects
 * the components the implementation stored in _selectActionArgs. The control list holds this
 * section's own controls, minus cross-section ones, plus the cross-section controls of the leading
 * sections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CalroRenamics;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.CodeDom;
using Control = System.Windows.Forms.Control;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class SectionSurface : SurfaceItemBase, IARControlSite, ISectionItem, IControlsContainerItem, IReportItem<Section>, IReportItem, IDisposable
	{
		/// <summary>
		/// Built lazily by the Grid property and rebuilt whenever its settings snapshot no longer
		/// matches the current settings.
		/// </summary>
		private SectionSurface.GridView _gridView;
		/// <summary>
		/// May be null, in which case both IsInherited overloads report nothing as inherited.
		/// </summary>
		private readonly IInheritanceService _inheritanceService;
		private Brush _inheritanceBrush;
		private Brush _backBrush;
		/// <summary>
		/// Raw Section.BackColor seen when _backBrush was last built, used by BackBrush to detect a
		/// color change.
		/// </summary>
		private System.Drawing.Color _backColor;
		/// <summary>
		/// Written at the end of InvokeToolboxItemImpl and read by the selection callback passed to
		/// DoTransaction, so the new components become the selection.
		/// </summary>
		private IComponent[] _selectActionArgs;

		public SectionSurface(DesignSurfaceView designSurfaceView, Section section) : base(designSurfaceView, section)
		{
			_backColor = SystemColors.Window;
			_inheritanceService = (IInheritanceService)DesignerHost.GetService(typeof(IInheritanceService));
			// Each behavior receives this surface; they are kept in BehaviorsList in the order
			// added here.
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

		private Brush InheritanceBrush
		{
			// Created on first use as ControlDark at alpha 128, so content painted before the veil
			// stays visible through it; Dispose releases it.
			get { return _inheritanceBrush ?? (_inheritanceBrush = new SolidBrush(System.Drawing.Color.FromArgb(128, SystemColors.ControlDark))); }
		}

		private System.Drawing.Color BackColor
		{
			get
			{
				// An empty or Transparent section color falls back to the window color, so the
				// background fill is never see-through.
				if (!Section.BackColor.IsEmpty &&
					Section.BackColor != System.Drawing.Color.Transparent)
				{
					return Section.BackColor;
				}
				return SystemColors.Window;
			}
		}

		private Brush BackBrush
		{
			get
			{
				// The cache key is the raw section color, not the resolved BackColor, so switching
				// between Empty and Transparent also rebuilds the brush.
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
				{
					_gridView = new GridView(this);
				}
				else if (_gridView.Changed)
				{
					// The replacement is built before the old grid is disposed; disposal drops the
					// old grid's cached image and its zoom handler.
					var gridView = _gridView;
					_gridView = new SectionSurface.GridView(this);
					gridView.Dispose();
				}
				return _gridView;
			}
		}

		private bool IsInherited(IComponent component)
		{
			// Reports true for any inheritance level other than NotInherited, for example
			// inherited read-only as well as inherited.
			return _inheritanceService != null &&
				   _inheritanceService.GetInheritanceAttribute(component).InheritanceLevel !=
				   InheritanceLevel.NotInherited;
		}

		private bool IsInherited(IReportItem control)
		{
			if (control == null)
			{
				// A null wrapper is an error, but a wrapper whose ReportItem is null just counts
				// as not inherited.
				throw new ArgumentNullException("control");
			}

			IComponent component = control.ReportItem;
			return _inheritanceService != null && component != null &&
				   _inheritanceService.GetInheritanceAttribute(component).InheritanceLevel !=
				   InheritanceLevel.NotInherited;
		}

		private void RenderControl(IControlItem controlItem, Graphics graphics)
		{
			var view = GetControlView(controlItem);

			try
			{
				// A failure in one control's view is caught here, so the remaining controls of the
				// section still paint.
				view.Render(new RenderContext(graphics));
			}
			catch (Exception ex)
			{
				// The exception message is drawn inside the control's bounds, scaled by the
				// graphics DPI in each direction; for example X = 1 at 96 DPI puts it at 96.
				graphics.DrawString(ex.Message, SystemFonts.DefaultFont, SystemBrushes.ControlText,
					new RectangleF(
						view.ControlItem.Bounds.X * graphics.DpiX,
						view.ControlItem.Bounds.Y * graphics.DpiY,
						view.ControlItem.Bounds.Width * graphics.DpiX,
						view.ControlItem.Bounds.Height * graphics.DpiY)
					);
			}
		}

		public override void Render(Graphics graphics)
		{
			// The lazy Controls enumeration is copied once, so every pass below sees the same
			// list.
			var controlItems = new List<IControlItem>(((IControlsContainerItem)this).Controls);

			var sizeRegion = new Rectangle(Point.Empty, Bounds.Size);
			graphics.FillRectangle(BackBrush, sizeRegion);

			var dataSection = Section as Detail;
			// For multi-column detail sections, the area beyond the first column is shaded.
			// Example: PrintWidth 6, spacing 1 and 2 columns give controlWidth (6 - 1) / 2 = 2.5
			// report units.
			if (dataSection != null && dataSection.ColumnCount > 0)
			{
				float controlWidth = (Report.PrintWidth -
									  dataSection.ColumnSpacing*(dataSection.ColumnCount - 1))/
									 dataSection.ColumnCount;

				int devicecontrolWidth = ToDevice(new SizeF(controlWidth, 0)).Width;

				var fillRegion = sizeRegion;
				// The band is as wide as the section minus one column, and it is shifted so its
				// right edge sits at the device print width.
				fillRegion.Width -= devicecontrolWidth;

				int deviceReportWidth = ToDevice(new SizeF(Report.PrintWidth, 0)).Width;

				fillRegion.X = deviceReportWidth - fillRegion.Width;

				graphics.FillRectangle(SystemBrushes.Control, fillRegion); // fake report page margin
			}

			if (Globals.DrawGrid)
			{
				Grid.Draw(graphics, Globals.GridMode);
			}

			// ToArgb comparison treats named and unnamed forms of these colors alike;
			// cross-section box back colors show only when the section has no color of its own.
			if (Section.BackColor.ToArgb() == System.Drawing.Color.Empty.ToArgb() ||
				Section.BackColor.ToArgb() == System.Drawing.Color.Transparent.ToArgb())
			{
				foreach (var control in controlItems)
				{
					var view = GetUnderlyingControlView(control);
					if (view != null)
					{
						view.Render(new RenderContext(graphics));
					}
				}
			}

			// In an inherited section, inherited controls are painted first and then veiled, so
			// only the controls painted later appear un-dimmed.
			if (IsInherited(Section))
			{
				foreach (var control in controlItems)
				{
					if (IsInherited(control))
					{
						RenderControl(control, graphics);
					}
				}
				graphics.FillRectangle(InheritanceBrush, sizeRegion);
			}
			else
			{
				// In a master report, the detail section is veiled before its controls are drawn.
				if ((Section is Detail) && Report.MasterReport)
				{
					graphics.FillRectangle(InheritanceBrush, sizeRegion);
				}

				foreach (var control in controlItems)
				{
					// Inherited cross-section controls are drawn under the section's own controls
					// even when the section itself is not inherited.
					if (IsInherited(control) && control is CrossSectionControlItem)
					{
						RenderControl(control, graphics);
					}
				}
			}

			// Non-inherited controls always paint last, on top of any veil.
			foreach (var control in controlItems)
			{
				if (!IsInherited(control))
				{
					RenderControl(control, graphics);
				}
			}

			var controlsCollection = controlItems.ConvertAll(ctl => ctl.ReportItem);

			foreach (var item in DesignSurfaceView.SelectionService.SelectedItems)
			{
				var controlItem = item as IControlItem;
				if (controlItem != null && controlItems.Contains(controlItem))
				{
					// An item that belongs to another surface, such as a cross-section control
					// started elsewhere, is re-wrapped for this surface so its view uses this
					// surface's coordinates.
					if (controlItem.Section != this)
					{
						controlItem = GetControlItem(controlItem.ReportItem);
					}

					IControlItemView view = GetControlView(controlItem);

					// Saving the state lets the clip widening below be undone after each
					// adornment.
					var savedState = graphics.Save();
					// Adornments reaching above the section's top (Top < 0) would be clipped. For
					// cross-section items this applies only on the surface where the item starts.
					if ((!(controlItem is CrossSectionControlItem) &&
						 view.AdornmentBoundsCollection.Any(r => r.Top < 0)) ||
						(controlItem is CrossSectionControlItem &&
						 (view.AdornmentBoundsCollection.Any(r => r.Top < 0) &&
						  Equals((controlItem as CrossSectionControlItem).StartingSurface))) )
					{
						var section = DesignSurfaceView.GetSectionTitle(Section);
						if (section != null)
						{
							var titleBounds = section.Bounds;
							int heightDiff = titleBounds.Height;
							// The clip grows upward by the section title height, so grips drawn
							// over the title bar stay visible.
							var region = new RectangleF(graphics.ClipBounds.X,
								graphics.ClipBounds.Y - heightDiff,
								graphics.ClipBounds.Width,
								graphics.ClipBounds.Height + heightDiff);
							graphics.SetClip(region);
						}						
					}
					
					view.RenderAdornments(new RenderContext(graphics), DesignSurfaceView.SelectionService.IsPrimary(item));
					graphics.Restore(savedState);
				}
			}
		}

		public Size ToDevice(SizeF size)
		{
			// The integer variants round the local-coordinate result; the F variants return it
			// unrounded.
			return Size.Round(ReportToLocal(size));
		}

		public SizeF ToDeviceF(SizeF size)
		{
			return ReportToLocal(size);
		}

		public Rectangle ToDevice(RectangleF r)
		{
			return Rectangle.Round(ReportToLocal(r));
		}

		public RectangleF ToDeviceF(RectangleF r)
		{
			return ReportToLocal(r);
		}

		public short GetModifier(String name)
		{
			// This surface keeps no modifiers, so every name reads 0 and SetModifier ignores
			// writes.
			return 0;
		}

		public void SetModifier(String name, short val)
		{
		}

		public object LoadDTAssembly(String fullName, String assemblyName, String version, String publicKey)
		{
			// No design-time assembly is loaded here; callers always get null.
			return null;
		}

		public int Width
		{
			get { return Bounds.Width; }
		}

		public HitTestInfo GetHitTest(Point localPoint)
		{
			// Selected controls win first, so their grips stay reachable even where they overlap
			// other controls.
			var hitInfo = GetSelectedControlHitTest(localPoint);
			if (hitInfo.IsEmpty)
			{
				var controlItems = new List<IControlItem>(((IControlsContainerItem)this).Controls);
				// Reversed so the control drawn last, and thus on top, is tested first.
				controlItems.Reverse();
				Converter<IControlItemView, HitTestPoints> converter = view => view.HitTest(localPoint);
				hitInfo = GetHitTest(converter, controlItems);
			}

			// A border hit is turned into a move hit that keeps the same control and view, so
			// dragging a border moves the control.
			return hitInfo.HitPoint != HitTestPoints.HitBorder ? hitInfo : new HitTestInfo(this, hitInfo.ControlItem, hitInfo.ControlItemView, HitTestPoints.HitMove);
		}

		private HitTestInfo GetSelectedControlHitTest(Point p)
		{
			var refControl = new List<IControlItem>(((IControlsContainerItem)this).Controls);
			var controls = refControl.FindAll(item => DesignSurfaceView.SelectionService.IsSelected(item))
					.ToArray();
			// A border hit on a selected control's body is returned at once; any other body result
			// is dropped in favour of the adornment test, which may be empty and then sends the
			// caller to the general pass.
			var hitInfo = GetHitTest(view => view.HitTest(p), controls);
			if (hitInfo.HitPoint == HitTestPoints.HitBorder)
			{
				return hitInfo;
			}
			return GetHitTest(view => view.AdornmentHitTest(p), controls);
		}

		private HitTestInfo GetHitTest(Converter<IControlItemView, HitTestPoints> converter,
			IEnumerable<IControlItem> controls)
		{
			// Null and inherited items are skipped, so inherited controls can never be picked; the
			// first result other than HitNone is returned.
			foreach (var controlItem in controls.Where(item => item != null && !IsInherited(item)))
			{
				var view = GetControlView(controlItem);
				var point = converter(view);

				if (point != HitTestPoints.HitNone)
				{
					return new HitTestInfo(this, controlItem, view, point);
				}
			}
			return HitTestInfo.Empty;
		}

		public IList<IControlItem> GetControlItemsCrossing(Rectangle rect)
		{
			// IntersectsWith ignores shared edges, so a rectangle at the top edge is widened one
			// pixel upward. A control at y 0 with height 0, such as a horizontal line, then still
			// counts.
			if (rect.Top == 0)
			{
				rect.Y--;
				rect.Height++;
			}
			IEnumerable<IControlItem> notInheritedItems = ((IControlsContainerItem)this).Controls.Where(control => !IsInherited(control));
			// Views are built per control, so the bounds are the current local bounds; the result
			// is a read-only snapshot.
			return notInheritedItems.Where(control => GetControlView(control).Bounds.IntersectsWith(rect)).ToList().AsReadOnly();

		}

		public void InvokeToolboxItem(ToolboxItem item, Point startPoint, Point endPoint)
		{
			var bounds = new Rectangle(startPoint, (Size)endPoint - (Size)startPoint);
			// When the drag ends above the section, the end point becomes the left-top corner and
			// the start point the right-bottom one.
			if (endPoint.Y < 0)
			{
				bounds = Rectangle.FromLTRB(endPoint.X, endPoint.Y, startPoint.X, startPoint.Y);
			}
			InvokeToolboxItem(item, bounds);
		}

		public void InvokeToolboxItem(ToolboxItem item, RectangleF bounds)
		{
			// Without a designer host nothing is created and no transaction starts.
			if (DesignerHost == null)
			{
				return;
			}

			var surface = this; // keep original surface, it may be replaced with CSB's section
			var type = BehaviorsImpl.GetToolboxItemType(item, DesignerHost);
			// Cross-section controls are created on the surface that ToDesigner returns, not
			// necessarily this one, and bounds are recomputed for it.
			if (type != null && type.IsSubclassOf(typeof(CrossSectionControl)))
			{
				CrossSectionBoxView.ToDesigner(this, Rectangle.Round(bounds), out SectionSurface surface2, out Rectangle csBounds2);
				PointF startLocation;
				PointF endLocation;
				RectangleF locationBounds;
				if (surface.Section is PageFooter ||
					surface.Section is ReportFooter ||
					surface.Section is GroupFooter)
				{
					// Special case for CSL/CSB dropped in Footer sections:
					// Position is required to be at 0 by y coordinate, and default size is required.
					if (bounds == RectangleF.Empty)
					{
						// An empty drop rectangle gets the toolbox item's default size, converted
						// to surface2's local units.
						startLocation = bounds.Location;
						endLocation = bounds.Location + surface2.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));
					}
					else
					{
						float top = surface2.Bounds.Height;
						// h is the drop's Y measured from surface2's top; it replaces surface2's
						// full height only when it is smaller and differs from this footer's
						// height, and negative results clamp to 0.
						float h = surface.Bounds.Y - surface2.Bounds.Y + bounds.Y;
						if (h != surface.Bounds.Height && h < top)
						{
							top = h;
						}
						startLocation = new PointF(bounds.X, top < 0 ? 0 : top);
						endLocation = bounds.Location + bounds.Size;
					}
				}
				else
				{
					//The intersection zone itself is designed to adjust CSB position/size on complementary section's bounds.
					var complementarySurface = surface2.GetComplementarySection();
					startLocation = bounds.Location;
					// The end corner comes from csBounds2's bottom-right, converted into the
					// complementary section's local coordinates.
					endLocation = DesignSurfaceView.DesignerToLocal(complementarySurface, csBounds2.Location + csBounds2.Size);
				}
				locationBounds = RectangleF.FromLTRB(startLocation.X, startLocation.Y, endLocation.X, endLocation.Y);

				surface = surface2;
				bounds = locationBounds;
			}

			// Both callbacks close over the chosen surface and bounds; the second replaces the
			// selection with whatever the first stored in _selectActionArgs.
			BehaviorsImpl.DoTransaction(DesignerHost, "Creating " + item.DisplayName,
				o => InvokeToolboxItemImpl(DesignerHost, surface, item, bounds),
				o =>
					{
						var selSvc = (ISelectionService)DesignerHost.GetService(typeof(ISelectionService));
						if (selSvc != null)
						{
							selSvc.SetSelectedComponents(_selectActionArgs, SelectionTypes.Replace);
						}
					});
		}

		private void InvokeToolboxItemImpl(IDesignerHost host, SectionSurface surface, ToolboxItem item, RectangleF bounds)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			if (surface == null)
			{
				throw new ArgumentNullException("surface");
			}

			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			var itemType = BehaviorsImpl.GetToolboxItemType(item, host);
			if (itemType == null)
			{
				throw new ArgumentException("Don't know how to create report item for this toolbox item type", "item");
			}

			// The package service is looked up first under IPackageService and then under
			// ICodeDomPackageService; either may be missing, and then no reference is added.
			var packageService = host.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if (packageService == null)
			{
				packageService = host.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
			}
			var arDesignerService = (IARDesignerService)host.GetService(typeof(IARDesignerService));

			Section section = surface.Section;

			IComponent[] srcCreatedComponents;

			// A Windows Forms control type is not created directly but wrapped in a CustomControl
			// whose Type is that control type.
			if (itemType.IsSubclassOf(typeof(Control)))
			{
				var customControl = (CustomControl)host.CreateComponent(typeof(CustomControl));
				customControl.Type = itemType;
				srcCreatedComponents = new IComponent[] { customControl };
				if (packageService != null)
				{
					packageService.AddReference(host, itemType);
				}
			}
			else
			{
				srcCreatedComponents = item.CreateComponents(host);
			}

			var newSectionSize = SizeF.Empty;
			var propertyDescriptor = TypeDescriptor.GetProperties(section)["Controls"];
			var componentChangeService = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
			// OnComponentChanging and the matching OnComponentChanged below bracket every addition
			// to the Controls property, so the change is reported to listeners once for the whole
			// batch.
			if (componentChangeService != null && propertyDescriptor != null)
			{
				componentChangeService.OnComponentChanging(section, propertyDescriptor);
			}

			// ok is shared by the loop and never reset, so once the designer service vetoes one
			// control, every later control in this batch is skipped too.
			bool ok = true;

			foreach (var ctl in srcCreatedComponents.OfType<ARControl>())
			{
				IComponent newControl = ctl;
				if (arDesignerService != null)
				{
					arDesignerService.OnLayoutChanging(
						LayoutChangeType.ControlAdd,
						SelectionType.Control,
						newControl.Site.Name,
						ctl,
						null,
						null,
						section.Name,
						ref ok);
				}

				if (!ok) continue;

				if (newControl is OleObject)
				{
					var container = new InsertOleObjectDialog();
					// If the dialog is cancelled, the OLE object is still added, just without a
					// class or content.
					if (container.Show(CommonResources.Caption_InsertOleObjectDialog, surface.DesignSurfaceView.Handle))
					{
						// ProgID is preferred; the class ID string is used only when ProgID is
						// empty.
						BehaviorsImpl.SetProperty(newControl, "Class", container.ProgID != string.Empty ? container.ProgID : container.ClassID.ToString());
						if (string.IsNullOrEmpty(container.FileName))
						{
							((OleObject)newControl).CreateEmbedded();
						}
						else
						{
							((OleObject)newControl).CreateFrom(container.FileName);
						}
					}
				}
				else if (newControl is SectionReportModel.ReportInfo)
				{
					SectionReportModel.ReportInfo ri = newControl as SectionReportModel.ReportInfo;
					if (section is GroupHeader)
					{
						// A report info in a group header summarises that same group.
						ri.SummaryGroup = section.Name;
						ri.SummaryRunning = SectionReportModel.SummaryRunning.Group;
					}
					else if (section is GroupFooter)
					{
						var report = surface.Report;
						// Footers pair with headers by mirror index. Example: with 5 sections, a
						// footer at index 3 pairs with index 5 - 3 - 1 = 1, whose name is used
						// only if it is a GroupHeader; otherwise SummaryGroup is null.
						var groupIndex = report.Sections.IndexOf(section);
						var sectionCount = report.Sections.Count;
						string summaryGroupName = null;
						if (groupIndex != -1)
						{
							groupIndex = sectionCount - groupIndex - 1;
							if (groupIndex != -1)
							{
								if (report.Sections[groupIndex] is GroupHeader)
								{
									summaryGroupName = (report.Sections[groupIndex] as GroupHeader).Name;
								}
							}
						}
						ri.SummaryGroup = summaryGroupName;
						ri.SummaryRunning = SectionReportModel.SummaryRunning.Group;
					}
				}

				// Page breaks are always placed at X 0, keeping only the drop's Y.
				var newLocation = newControl is PageBreak ? new PointF(0, bounds.Top) : bounds.Location;
				BehaviorsImpl.SetProperty(newControl, "Location", surface.LocalToReportNoRound(newLocation));

				// bounds is a by-value copy mutated here, so a default size chosen for one
				// component carries over to later components in the same batch.
				if (bounds.Size.IsEmpty)
				{
					bounds.Size = surface.ReportToLocal(BehaviorsImpl.GetDefaultControlSize(item));
				}

				if (newControl is CustomControl)
				{
					var toBeAdded = ((CustomControl)newControl).Control;
					var toBeAddedControl = (Control)toBeAdded;
					// The wrapped Windows Forms control is created so its client size can serve as
					// the control size.
					toBeAddedControl.CreateControl();
					bounds.Size = toBeAddedControl.ClientRectangle.Size;
				}

				if (newControl is Line)
				{
					// Lines take their second point from the bottom-right of the bounds, in report
					// units.
					var bottom = surface.LocalToReportNoRound(bounds.Location + bounds.Size);
					BehaviorsImpl.SetProperty(newControl, "X2", bottom.X);
					BehaviorsImpl.SetProperty(newControl, "Y2", bottom.Y);
				}
				else if (newControl is CrossSectionControl)
				{
					var size = bounds.Size;
					// A cross-section line is forced to width 0, so Start and End share X and the
					// line is vertical.
					size.Width = newControl is CrossSectionLine ? 0 : size.Width;
					PointF second = surface.LocalToReportNoRound(bounds.Location + size);
					BehaviorsImpl.SetProperty(newControl, "Start", surface.LocalToReportNoRound(newLocation));
					BehaviorsImpl.SetProperty(newControl, "End", second);
				}
				else if (bounds.Width != 0 || bounds.Height != 0)
				{
					BehaviorsImpl.SetProperty(newControl, "Size", surface.LocalToReportNoRound(bounds.Size));
				}

				if (newControl is Label || newControl is TextBox || newControl is InputFieldText)
				{
					// Text controls start with their site name as content; rich text gets it
					// wrapped in a minimal HTML body.
					BehaviorsImpl.SetProperty(newControl, "Text", newControl.Site.Name);
				}
				else if (newControl is RichTextBox)
				{
					BehaviorsImpl.SetProperty(newControl, "Html", String.Format(CultureInfo.InvariantCulture,
						"<html><body>{0}</body></html>", newControl.Site.Name));
				}

				section.Controls.Add(ctl);

				if (!(ctl is PageBreak))
				{
					// Page breaks do not grow the section; for other controls, newSectionSize
					// tracks the largest right and bottom edges seen so far in the batch.
					RectangleF controlBounds = surface.GetControlItem(ctl).EffectiveBoundsWithinSection;
					newSectionSize.Width = Math.Max(newSectionSize.Width, controlBounds.Right);
					newSectionSize.Height = Math.Max(newSectionSize.Height, controlBounds.Bottom);
				}

				IActiveReportItem designSurfaceView = surface.DesignSurfaceView;
				if (designSurfaceView != null && designSurfaceView.PrintWidth < newSectionSize.Width)
				{
					// The report print width and the section height only ever grow here, never
					// shrink.
					designSurfaceView.UpdateWidth(newSectionSize.Width);
				}

				ISectionItem sectionSurface = surface;
				if (sectionSurface.Height < newSectionSize.Height)
				{
					sectionSurface.UpdateHeight(newSectionSize.Height);
				}

				if (arDesignerService != null)
				{
					arDesignerService.OnLayoutChanged(LayoutChangeType.ControlAdd);
				}
			}

			if (componentChangeService != null && propertyDescriptor != null)
			{
				componentChangeService.OnComponentChanged(section, propertyDescriptor, null, null);
			}

			var toolboxService = (IToolboxService)host.GetService(typeof(IToolboxService));
			if (toolboxService != null)
			{
				toolboxService.SelectedToolboxItemUsed();
			}

			_selectActionArgs = srcCreatedComponents;
		}

		internal float Zoom
		{
			get { return DesignSurfaceView.Zoom; }
		}

		float ISectionItem.Height
		{
			get { return Section.Height; }
		}

		System.Drawing.Color ISectionItem.BackColor
		{
			get { return Section.BackColor; }
		}

		void ISectionItem.UpdateHeight(float newHeight)
		{
			try
			{
				// Negative heights clamp to 0; a rejected value is shown through IUIService, and
				// it is dropped without notice when that service is missing.
				BehaviorsImpl.SetProperty(Section, "Height", Math.Max(newHeight, 0));
			}
			catch (Exception e)
			{
				var service = (System.Windows.Forms.Design.IUIService)DesignerHost.GetService(typeof(System.Windows.Forms.Design.IUIService));
				if (service != null)
				{
					service.ShowError(e);
				}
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
				// Cross-section controls are skipped here and picked up by the scan of leading
				// sections below, so none is listed twice from its own section.
				foreach (ARControl arControl in Section.Controls)
				{
					if (arControl is CrossSectionControl)
					{
						continue;
					}

					yield return GetControlItem(arControl);
				}

				if (DesignSurfaceView.Report != null)
				{
					int position = DesignSurfaceView.Report.Sections.IndexOf(Section);
					// Sections 0 to count are scanned, with count the smaller of this position and
					// its mirror. Example: 5 sections and position 3 give min(3, 1) = 1, so
					// sections 0 and 1.
					int count = Math.Min(position, DesignSurfaceView.Report.Sections.Count - position - 1);

					for (int i = 0; i <= count; i++)
					{
						foreach (ARControl arControl2 in DesignSurfaceView.Report.Sections[i].Controls)
						{
							var csb = arControl2 as CrossSectionControl;
							if (csb == null)
							{
								continue;
							}

							yield return GetControlItem(csb);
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

		internal SectionSurface GetComplementarySection()
		{
			var sections = Report.Sections;
			// A missing section throws instead of returning a wrong surface.
			int position = sections.IndexOf(Section);
			if (position < 0)
			{
				throw new ArgumentException("Report does not contain this section");
			}

			// Mirror index: in 7 sections, position 2 maps to 7 - 2 - 1 = 4.
			int complementIndex = sections.Count - position - 1;
			return DesignSurfaceView.GetSectionSurface(sections[complementIndex]);
		}

		internal IControlItem GetControlItem(ARControl arControl)
		{
			if (arControl == null)
			{
				throw new ArgumentNullException("arControl");
			}

			if (arControl is Line)
			{
				// A new wrapper is made on every call, so identity comparisons between calls do
				// not hold.
				return new LineControlItem(this, arControl as Line);
			}
			if (arControl is CrossSectionBox)
			{
				return new CrossSectionBoxControlItem(DesignSurfaceView, this, arControl as CrossSectionBox);
			}
			if (arControl is CrossSectionLine)
			{
				return new CrossSectionLineControlItem(DesignSurfaceView, this, arControl as CrossSectionLine);
			}
			if (arControl is PageBreak)
			{
				return new PageBreakControlItem(this, arControl);
			}
			// TextBox, Label, CheckBox and InputFieldText share TextControlItem; any other type
			// falls back to ArControlItem.
			if (arControl is TextBox)
			{
				return new TextControlItem(this, arControl);
			}
			if (arControl is Label)
			{
				return new TextControlItem(this, arControl);
			}
			if (arControl is CheckBox)
			{
				return new TextControlItem(this, arControl);
			}
			if (arControl is InputFieldText)
			{
				return new TextControlItem(this, arControl);
			}
			return new ArControlItem(this, arControl);
		}

		internal IControlItemView GetControlView(IControlItem controlItem)
		{
			if (controlItem == null)
			{
				throw new ArgumentNullException("controlItem");
			}

			// Views are also rebuilt on each call; text items have no view of their own and use
			// ArControlView.
			if (controlItem is LineControlItem)
			{
				return new LineView(this, controlItem);
			}
			if (controlItem is PageBreakControlItem)
			{
				return new PageBreakView(this, controlItem);
			}
			if (controlItem is CrossSectionBoxControlItem)
			{
				return new CrossSectionBoxView(this, controlItem);
			}
			if (controlItem is CrossSectionLineControlItem)
			{
				return new CrossSectionLineView(this, controlItem);
			}
			return new ArControlView(this, controlItem);
		}

		internal IControlItemView GetUnderlyingControlView(IControlItem item)
		{
			if (item == null)
			{
				return null;
			}

			// Only cross-section boxes have an underlying back-color view; for every other item
			// null is returned and Render skips it.
			if (item is CrossSectionBoxControlItem)
			{
				return new CrossSectionBoxBackColorView(this, item);
			}

			return null;
		}

		public void Dispose()
		{
			// The brushes are nulled after disposal, so their lazy getters would recreate them if
			// the surface were painted again.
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
		/// Carries the Graphics to views through IRenderContext.
		/// </summary>
		internal struct RenderContext : IRenderContext
		{
			private readonly Graphics _graphics;

			public RenderContext(Graphics graphics)
			{
				_graphics = graphics;
			}

			public Graphics Graphics
			{
				get { return _graphics; }
			}
		}

		/// <summary>
		/// Holds a snapshot of the size, colors, DPI, grid spacing and units used for drawing, plus
		/// a cached dot tile. It listens for zoom changes and must be disposed to stop listening.
		/// </summary>
		private sealed class GridView : IDisposable
		{
			private readonly SectionSurface _parent;
			private readonly int _width;
			private readonly int _height;
			private readonly System.Drawing.Color _regularLineColor;
			private readonly System.Drawing.Color _majorLineColor;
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
				_regularLineColor = Globals.RegularGridLineColor;
				_majorLineColor = Globals.MajorGridLineColor;
				_size = new SizeF(Globals.dpiX, Globals.dpiY);
				_gridSize = new Size(Globals.GridX, Globals.GridY);
				_units = Globals.DesignUnits;
				_parent.DesignSurfaceView.OnZoomChanged += OnZoomChanged;
			}

			public bool Changed
			{
				get
				{
					// True as soon as any snapshotted value differs from its current value, which
					// makes the Grid property build a new grid.
					return _width != _parent.Width ||
						   _height != _parent.Bounds.Height ||
						   _regularLineColor != Globals.RegularGridLineColor ||
						   _majorLineColor != Globals.MajorGridLineColor ||
						   _size.Width != Globals.dpiX ||
						   _size.Height != Globals.dpiY ||
						   _gridSize.Width != Globals.GridX ||
						   _gridSize.Height != Globals.GridY ||
						   _units != Globals.DesignUnits;
				}
			}

			public void Draw(Graphics graphics, GridMode gridMode)
			{
				// A zero-sized section draws no grid at all.
				if (_width == 0 || _height == 0)
				{
					return;
				}

				// calculate draw area
				Point lt = _parent.DesignSurfaceView.LocalToScreen(_parent, new Point(0, 0));
				Point rb = _parent.DesignSurfaceView.LocalToScreen(_parent, new Point(_parent.Bounds.Right, _parent.Bounds.Bottom));
				var sizeRegion = new Rectangle(lt.X, lt.Y, rb.X - lt.X, rb.Y - lt.Y);
				var viewport = Globals.DeviceToInches(_parent.DesignSurfaceView.ScreenToLocal(sizeRegion, _parent));

				// calculate region to draw in inches
				float zoom = _parent.DesignSurfaceView.Zoom;
				// Extents are rounded up to the next whole Inches step and then scaled by zoom.
				// Example: Inches 1, viewport right 3.4 and zoom 1 give (3 + 1) * 1 * 1 = 4.
				float right = (float)(((int)(viewport.Right / Inches) + 1) * Inches) * zoom;
				float bottom = (float)(((int)(viewport.Bottom / Inches) + 1) * Inches) * zoom;

				// apply zoom to our drawing context
				graphics.ScaleTransform(1 / zoom, 1 / zoom);

				// draw grid with Inches step
				if (gridMode == GridMode.MultipleDots)
				{
					Image image = PrepareImage(zoom);
					// In dot mode one pre-rendered tile, one Inches step square, is stamped at
					// every step across and down.
					for (float x = 0f; x < right; x += Inches)
					{
						for (float y = 0f; y < bottom; y += Inches)
						{
							graphics.DrawImage(image,
								x * Globals.dpiX,
								y * Globals.dpiY);
						}
					}
				}
				else
				{
					// Minor spacing is one step divided by the grid count. Example: Inches 1,
					// GridX 4 and 96 DPI give an xShift of 24 pixels.
					float xStep = Inches / _gridSize.Width;
					float yStep = Inches / _gridSize.Height;
					float xShift = xStep * _size.Width;
					float yShift = yStep * _size.Width;
					using (System.Drawing.Pen pen = new System.Drawing.Pen(_regularLineColor))
					{
						DrawGrid(xShift, yShift, sizeRegion.Size, pen, graphics);
					}
				}

				using (System.Drawing.Pen pen = new System.Drawing.Pen(_majorLineColor))
				{
					// Major lines, one Inches step apart, are drawn in both modes, over the minor
					// lines or dots.
					DrawGrid(Inches * Globals.dpiX, Inches * Globals.dpiY, sizeRegion.Size, pen, graphics);
				}
				graphics.ScaleTransform(zoom, zoom);
			}

			private static IEnumerable<float> MakeStreamOfFloats(float initialElement, float step, float upperBound)
			{
				// The sequence is lazy and starts at step, not 0. step must be positive, otherwise
				// it never ends.
				for (float i = initialElement; i < upperBound; i += step)
				{
					yield return i;
				}
			}

			private static void DrawGrid(float xShift, float yShift, System.Drawing.Size areaInPx, System.Drawing.Pen pen, Graphics g)
			{
				var gridPositionsX = MakeStreamOfFloats(xShift, xShift, areaInPx.Width);
				var gridPositionsY = MakeStreamOfFloats(yShift, yShift, areaInPx.Height);

				// Lines stop 2 pixels short of the far edge of the area.
				CollectionHelper.ForEach(gridPositionsX, posInPixels => g.DrawLine(pen, posInPixels, 0, posInPixels, areaInPx.Height - 2));
				CollectionHelper.ForEach(gridPositionsY, posInPixels => g.DrawLine(pen, 0, posInPixels, areaInPx.Width - 2, posInPixels));
			}

			private Image PrepareImage(float zoom)
			{
				// The tile is reused until ClearImage drops it, which happens on a zoom change and
				// on disposal.
				if (_image != null)
				{
					return _image;
				}

				float inches = Inches;
				float xStep = inches / _gridSize.Width;
				float yStep = inches / _gridSize.Height;
				float x = xStep * _size.Width;
				float y = yStep * _size.Width;

				// Tile size in pixels is one Inches step times DPI, rounded to the nearest
				// integer.
				_image = new Bitmap((int)(inches * Globals.dpiX + 0.5f),
					(int)(inches * Globals.dpiY + 0.5f));

				using (Graphics graphics = Graphics.FromImage(_image))
				{
					using (System.Drawing.Pen pen = new System.Drawing.Pen(_regularLineColor))
					{
						pen.Alignment = PenAlignment.Inset;
						using (var cross = new GridCross(zoom, Globals.DotColor))
						{
							// CompareFloats lets a dot land on the far edge despite float drift
							// from repeated addition.
							for (float xx = x; CompareFloats(xx, _image.Width) <= 0; xx += x)
							{
								for (float yy = y; CompareFloats(yy, _image.Height) <= 0; yy += y)
								{
									cross.Draw(graphics,
										(int)(xx + .5f),
										(int)(yy + .5f));
								}
							}
						}
					}
				}
				return _image;
			}

			private float Inches
			{
				get
				{
					float value = 1;
					if (_units == MeasurementUnits.Metric)
					{
						// In metric units the step is 1 divided by CmToInch rather than 1; either
						// way it is scaled by the current zoom.
						value /= Globals.CmToInch;
					}
					return value * _parent.DesignSurfaceView.Zoom;
				}
			}

			public void Dispose()
			{
				ClearImage();
				_parent.DesignSurfaceView.OnZoomChanged -= OnZoomChanged;
			}

			private void OnZoomChanged(object sender, System.EventArgs e)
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

			private static int CompareFloats(float f1, float f2)
			{
				// Values closer than 0.001 count as equal; otherwise the sign of the difference is
				// returned.
				if (Math.Abs(f1 - f2) < .001f)
				{
					return 0;
				}
				return Math.Sign(f1 - f2);
			}
		}

		private sealed class GridCross : IDisposable
		{
			private readonly System.Drawing.Color _color;
			private readonly int _weight;
			private readonly Image _image;

			public GridCross(float zoom, System.Drawing.Color color)
			{
				_color = color;
				_weight = 1;
				// Dot size grows with zoom: 1 pixel below 2, then 3, 5 and 7 at zoom 2, 4 and 8 or
				// more.
				if (zoom >= 8)
				{
					_weight = 7;
				}
				else if (zoom >= 4)
				{
					_weight = 5;
				}
				else if (zoom >= 2)
				{
					_weight = 3;
				}

				_image = new Bitmap(Size.Width, Size.Height);
				using (Graphics graphics = Graphics.FromImage(_image))
				{
					CreateImage(graphics);
				}
			}

			private Size Size
			{
				get { return new Size(_weight, _weight); }
			}

			private void CreateImage(Graphics graphics)
			{
				// A 1-pixel cross is just the pixel filled in the dot color.
				if (Size.Width == 1 || Size.Height == 1)
				{
					graphics.Clear(_color);
					return;
				}

				using (System.Drawing.Pen pen = new System.Drawing.Pen(_color))
				{
					// The horizontal and vertical strokes cross at the middle pixel; for weight 5
					// that is pixel 2, with strokes from 0 to 4.
					graphics.DrawLine(pen, _weight / 2, 0, _weight / 2, _weight - 1);
					graphics.DrawLine(pen, 0, _weight / 2, _weight - 1, _weight / 2);
				}
			}

			public void Draw(Graphics graphics, float x, float y)
			{
				if (_image != null)
				{
					// The integer half size centers the cross on the point; for weight 5 the image
					// starts 2 pixels up and left.
					graphics.DrawImage(_image,
						x - Size.Width / 2,
						y - Size.Height / 2);
				}
			}

			public void Dispose()
			{
				if (_image != null)
				{
					_image.Dispose();
				}
			}
		}
	}
}
