/*
 * Handles dragging field-list entries onto a report section and turns each dropped string into a
 * bound TextBox. OnDragEnter reads an ArrayList of strings stored under a custom data format. When
 * that list is present, it creates a decoration layer and starts a container-surface move of a
 * hidden placeholder TextBox. OnDragOver feeds the pointer offset through MoveControls and redraws
 * the outline and ruler highlight at the resulting point. OnDragDrop creates one TextBox per entry
 * inside a single designer transaction and selects them. A non-null _fieldListDataObject marks an
 * active drag, and both leave and drop must run Cleanup and then null the list so the move
 * session, layer and highlight end.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DropFromFieldListBehavior : SectionBehaviorBase
	{
		/// <summary>
		/// Marks a report-parameter entry; the prefix is stripped before the control name is built,
		/// while DataField still receives the original string with the prefix.
		/// </summary>
		private const string PARAM = "param:";
		private const string DOT = ".";
		private const string COLON = ":";
		private const string HYPHEN = "-";
		private const string UNDERSCORE = "_";

		public DropFromFieldListBehavior(SectionSurface surfaceItem) : base(surfaceItem)
		{
			// No initialization
		}

		/// <summary>
		/// Non-null only from a recognized drag enter until the matching leave or drop; every other
		/// handler returns early while it is null.
		/// </summary>
		private ArrayList _fieldListDataObject;
		/// <summary>
		/// Pointer position at drag enter in report coordinates; OnDragOver measures each move
		/// offset from it.
		/// </summary>
		private PointF _ptStart;
		/// <summary>
		/// Last drop position after any adjustment by MoveControls; OnDragDrop places every new
		/// control here.
		/// </summary>
		private PointF _ptEnd;
		/// <summary>
		/// Invisible placeholder whose view is moved during the drag; it is never added to the
		/// section.
		/// </summary>
		private ARControl _fakeControl;
		private IDecorationLayer _decorationLayer;
		/// <summary>
		/// Fixed outline size, 1 by 0.2 in report units, used for the preview rectangle and ruler
		/// highlight.
		/// </summary>
		private SizeF _size;

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			// Another behavior already claimed this drag, so this one stays inactive and the list
			// stays null.
			if (e.Handled)
				return;

			// Capture data about dragging data
			_fieldListDataObject = e.Data.GetData("{FCED4213-77BB-42ec-8358-0482CEDDA500}") as ArrayList;
			if (_fieldListDataObject != null)
			{
				var control = HostControl;
				var surface = (SectionSurface)SurfaceItem;

				IDecorationLayerSite dls = control;
				if (dls == null)
					throw new InvalidOperationException("Host control must implement IDecorationLayerSite");
				_decorationLayer = dls.CreateDecorationLayer();

				// Initialize drop rectangle
				_size = new SizeF(1f, 0.2f);
				_ptStart = surface.LocalToReport(e.Location);
				_fakeControl = new TextBox
				{
					Visible = false,
					Bounds = new RectangleF(_ptStart, _size),
				};
				BehaviorsImpl.ShowRulersHighlight(surface, _fakeControl.Bounds);
				// Starts the move session that MoveControls and PaintDecoration rely on during
				// drag over; Cleanup ends it with EndMove.
				HostControl.ContainerSurface.BeginMove(new[] { surface.GetControlView(surface.GetControlItem(_fakeControl)) }, HitTestPoints.HitMove);

				e.Effect = DragDropEffects.Copy;
				e.Handled = true;
			}
		}

		public override void OnDragOver(BehaviorDragEventArgs e)
		{
			// Check if local field
			if (_fieldListDataObject == null)
				return;

			var control = HostControl;
			var surface = (SectionSurface)SurfaceItem;

			_ptEnd = surface.LocalToReport(e.Location);

			SizeF moveSize = new SizeF(_ptEnd.X - _ptStart.X, _ptEnd.Y - _ptStart.Y);
			// Holding Alt passes KeepSize to the move; otherwise no options are used.
			MoveControlsOptions options = ((Control.ModifierKeys & Keys.Alt) == Keys.Alt) ? MoveControlsOptions.KeepSize : 0;
			SizeF offsetSize = HostControl.ContainerSurface.MoveControls(moveSize, options);
			// MoveControls returns the offset it actually applied; when the surface adjusted the
			// requested offset, the end point is rebuilt from the start so the outline sits where
			// the placeholder moved.
			if (!moveSize.Equals(offsetSize))
			{
				_ptEnd = _ptStart + offsetSize;
			}

			RectangleF rect = new RectangleF(_ptEnd, _size);
			// Clearing first leaves exactly one outline on screen per drag-over event.
			_decorationLayer.Clear();
			_decorationLayer.Add(new BoundsRectangle(surface.ToDesigner(rect)));

			HostControl.ContainerSurface.PaintDecoration(offsetSize, options);

			BehaviorsImpl.ShowRulersHighlight(surface, rect);

			e.Effect = DragDropEffects.Copy;
			e.Handled = true;
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			if (_fieldListDataObject != null)
			{
				// Cleanup runs before the list is cleared because OnDragOver and OnDragDrop use
				// the null list to tell that no drag is active.
				Cleanup();

				_fieldListDataObject = null;

				e.Handled = true;
			}
		}

		public override void OnDragDrop(BehaviorDragEventArgs e)
		{
			if (_fieldListDataObject == null)
				return;

			var control = HostControl;
			var srv = DesignerHost;
			var surface = (SectionSurface)SurfaceItem;
			var section = surface.Section;
			var eudService = control.EUDService as IARDesignerService;

			bool hasControl = false;
			// Converted to local coordinates without rounding and converted back for each control,
			// so every TextBox from one drop gets the same Location and they stack.
			PointF dropPointLocal = SurfaceItem.ReportToLocalNoRound(_ptEnd);

			// Start NEW TRANSACTION
			IContainer container = srv.GetService(typeof(IContainer)) as IContainer;

			PropertyDescriptor pdControls = TypeDescriptor.GetProperties(section)["Controls"];
			IComponentChangeService changeSvc = srv.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			TextBox tb = null;

			List<TextBox> selectedControls = new List<TextBox>();
			// All controls and the Controls change notification are grouped under one designer
			// transaction.
			using (DesignerTransaction tran = srv.CreateTransaction("Creating Datafields"))
			{
				if (changeSvc != null && pdControls != null)
				{
					// Paired with OnComponentChanged after the loop so the section's Controls
					// property change is reported once for the whole batch.
					changeSvc.OnComponentChanging(section, pdControls);
				}

				// add controls
				foreach (string itemData0 in _fieldListDataObject)
				{
					string name = string.Empty;
					string itemData = itemData0;
					bool isParam = false;
					bool isExpr = false;
					try
					{
						// see if this is a report parameter field
						if (itemData.StartsWith(PARAM))
						{
							isParam = true;
							itemData = itemData.Substring(PARAM.Length);
						}
						else
						{
							// ".", "@", "@...."or contains "/", there is an expression
							isExpr = itemData.Length == 1 && itemData[0] == '.';
							// For example "Orders/Total" or "@id" count as expressions and keep
							// their text verbatim, while "Customer Name" does not.
							if (!isExpr && itemData.IndexOfAny(new[] { '/', '@' }) != -1)
							{
								isExpr = true;
							}
						}

						// Make valid field name
						// Avoid duplicate names in section
						if (!isExpr)
							itemData = MakeValidFieldName(itemData);
						// For example "Customer Name" becomes "Customer_Name", then
						// "txtCustomer_Name", and CreateUniqueName returns "txtCustomer_Name1"
						// unless that name is already taken; expression entries compute a name but
						// create the component without it.
						string defName = string.Format("txt{0}", itemData);
						name = CreateUniqueName(container, defName);

						if (isExpr)
							tb = srv.CreateComponent(typeof(TextBox)) as TextBox;
						else
							tb = srv.CreateComponent(typeof(TextBox), name) as TextBox;
					}
					catch (Exception ex)
					{
						// If creation fails, the error is shown and this field is skipped.
						MessageBox.Show(control, ex.Message);
						// A failed entry is skipped entirely, so none of its properties are set
						// and it is not added.
						continue;
					}

					// The TextBox shows the expression itself, or the generated control name for
					// fields and parameters.
					BehaviorsImpl.SetProperty(tb, "Text", isExpr ? itemData : name);
					// For report params, prefix with marker, so designer knows to bind to Parameters property instead of Fields collection
					if (isParam)
					{
						itemData = PARAM + itemData;
					}
					if (!isExpr)
					{
						// Non-expression entries, parameters included, bind to the original
						// dropped string, so DataField keeps the unsanitized field name and any
						// "param:" prefix.
						itemData = itemData0;
					}
					BehaviorsImpl.SetProperty(tb, "DataField", itemData);
					BehaviorsImpl.SetProperty(tb, "Location", surface.LocalToReportNoRound(dropPointLocal));

					if (srv.GetDesigner(tb) is ComponentDesigner designer)
					{
						designer.OnSetComponentDefaults();
					}

					var enable = true;
					// The EUD service can veto the add through the ref flag; when it is vetoed,
					// the TextBox is neither added to the section nor selected.
					if (eudService != null) eudService.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, tb.Name, tb, null,
																		null, section.Name, ref enable);
					if (enable)
					{
						section.Controls.Add(tb);
						control.Invalidate();

						selectedControls.Add(tb);

						hasControl = true;
						if (eudService != null) eudService.OnLayoutChanged(LayoutChangeType.ControlAdd);
					}
				}

				if (changeSvc != null && pdControls != null)
				{
					changeSvc.OnComponentChanged(section, pdControls, null, null);
				}

				// Finish NEW TRANSACTION
				tran.Commit();

				// Replaces the selection with the controls that were actually added, which is an
				// empty list when every entry failed or was vetoed.
				var selService = srv.GetService(typeof(ISelectionService)) as ISelectionService;
				if (selService != null)
					selService.SetSelectedComponents((ICollection)selectedControls);
			}

			// The host is activated and focused only when at least one control was added.
			if (hasControl)
			{
				srv.Activate();
				control.Focus();
			}

			Cleanup();

			_fieldListDataObject = null;
		}

		/// <summary>
		/// Appends 1, 2, 3 and so on to baseName until the result matches no sited component name,
		/// ignoring case; for example, if "txtA1" and "TXTA2" exist, it returns "txtA3". The bare
		/// baseName is never returned.
		/// </summary>
		private static string CreateUniqueName(IContainer container, string baseName)
		{
			if (container == null)
				throw new ArgumentNullException("container");
			if (string.IsNullOrEmpty(baseName))
				throw new ArgumentNullException("baseName");

			HashSet<string> names = new HashSet<string>();
			foreach (IComponent comp in container.Components)
			{
				names.Add(comp.Site.Name);
			}

			int index = 1;
			while (true)
			{
				string name = string.Format("{0}{1}", baseName, index);
				if (!names.Contains(name, StringComparer.InvariantCultureIgnoreCase))
				{
					return name;
				}
				index++;
			}
		}

		/// <summary>
		/// Replaces dots, colons, hyphens and spaces with underscores, and falls back to "Field"
		/// when the result is still not a valid identifier. For example, "Order.Date" becomes
		/// "Order_Date", and "123" becomes "Field".
		/// </summary>
		private static string MakeValidFieldName(string name)
		{
			name = name ?? "";
			name = name
				.Replace(DOT, UNDERSCORE)
				.Replace(COLON, UNDERSCORE)
				.Replace(HYPHEN, UNDERSCORE)
				.Replace(" ", UNDERSCORE);

			if (!CodeGenerator.IsValidLanguageIndependentIdentifier(name))
			{
				name = "Field";
			}
			return name;
		}

		/// <summary>
		/// Exposes the private naming helper to unit tests without changing its behavior.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0#", Justification = "Public API surface for unit tests")]
		[Browsable(false)]
		internal static string CreateUniqueNameForTests(IContainer container, string baseName)
		{
			return CreateUniqueName(container, baseName);
		}

		[Browsable(false)]
		internal static string MakeValidFieldNameForTests(string name)
		{
			return MakeValidFieldName(name);
		}

		/// <summary>
		/// Undoes the setup done in OnDragEnter: removes the decoration layer, hides the ruler
		/// highlight and ends the move. It does not clear _fieldListDataObject, so callers must do
		/// that.
		/// </summary>
		private void Cleanup()
		{
			var control = HostControl;
			control.RemoveDecorationLayer(_decorationLayer);
			BehaviorsImpl.HideRulersHighlight(HostControl);
			control.ContainerSurface.EndMove();
		}
	}
}
