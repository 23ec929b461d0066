/*
 * Handles drag-and-drop, field selection, band resizing, z-order changes and paste for the bands
 * of a banded list designer. BandBehavior turns a dragged or selected data field into a value
 * expression on a report item inside a band, and wraps drops and resize commits in a
 * ComponentUpdate on the banded list component. A resize runs in order: OnMouseSizeCapture records
 * the starting bounds and the height limit, OnMouseMove drives ResizeComponentDesigner, which uses
 * GetNewBounds to get snapped bounds and writes the clamped heights, and OnMouseUp refreshes and
 * commits. BandedListActionList builds the smart-tag items, renumbers ZIndex within the active
 * band for bring-to-front and send-to-back, and pastes clipboard report items into the active
 * band.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using Tool = GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Rectangle = System.Drawing.Rectangle;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	[ToolboxItem(false)]
	[Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
	[ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp"), System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerName("BandedList")]
    internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
	{
		#region behavior
		private sealed partial class BandBehavior : CompositionControlBehavior
		{
			public override void OnDragDrop(Glyph glyph, DragEventArgs e)
			{
				// The update spans the whole drop and is disposed at the end of the using block,
				// including on the early returns below.
				using ( new ComponentUpdate( _designer.Component as System.ComponentModel.IComponent ) )
				{
					// Only an active drag onto a band glyph, with a behavior service, data, and
					// copy or move allowed, is handled here; anything else goes to the base
					// behavior.
					if (!(DragDrop.Dragging &&
						glyph != null &&
						glyph is BandedListDesigner.BandGlyph &&
						DragDrop.BehaviorService != null &&
						e != null && e.Data != null &&
						(e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) > 0))
					{
						base.OnDragDrop(glyph, e);
						return;
					}

					// This branch handles only drops with no dragged glyphs, over a container
					// whose designer is composite, carrying report data; everything else falls
					// through to the base call at the end.
					if (DragDrop.Glyphs == null && DragDrop.ContainerGlyph?.ComponentDesigner is IReportItemCompositeDesigner containerDesigner && DragDrop.DataObjectNavigator?.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						ClearDraggedGlyphs(glyph);
						DragDrop = new DragDropInfo(this, glyph, e, false);
						ReportItem item;
						ReportItemDesigner reportItemDesigner = default;
						// A whole dataset dropped on a host that accepts datasets is handed to
						// that host at the drop point in grid units, and the drag state is reset
						// before returning.
						if (DragDrop.DataObjectNavigator is IDataSetResolver resolver && resolver.IsDataSet() &&
							containerDesigner is IDataSetItemDropHost dataSetHost)
						{
							dataSetHost.Add(resolver.GetDataSet(), _designer.ConversionService.ToGridPoint(DragDrop.PointInClient()));
							TrackingInfo = new MouseTrackingInfo();
							DragDrop = new DragDropInfo();
							return;
						}
						else if (containerDesigner == null)
						{
							item = DragDrop.ContainerGlyph.Component as ReportItem;
							reportItemDesigner = DragDrop.ContainerGlyph.ComponentDesigner as ReportItemDesigner;
						}
						else
						{
							// A TextBox is created by default; an embedded image collection, or
							// data that DesignerHelper judges suitable for an image, creates an
							// Image instead, at the drop point with the default size.
							Type itemType = typeof(PageReportModel.TextBox);
							if (DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection || DesignerHelper.IsDataSuitableForImage(DragDrop.DataObjectNavigator))
								itemType = typeof(PageReportModel.Image);
							item = containerDesigner.Add(itemType, _designer.ConversionService.ToGridPoint(DragDrop.PointInClient()), default(DesignSize));
						}

						// The new item's designer is found through the designer host of its site,
						// since containerDesigner.Add returns only the component.
						if (item != null && item.Site != null)
						{
							IDesignerHost host = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
							reportItemDesigner = host.GetDesigner(item) as ReportItemDesigner;
						}

						// Image designers, and text designers given a whole Report or parameter
						// collection, get their binding adjusted by DesignerHelper; when that
						// returns false or does not apply, the generic field assignment runs
						// instead.
						bool adjusted = false;
						object obj = DragDrop.DataObjectNavigator.GetObject();
						if (reportItemDesigner != null)
						{
							if (
								reportItemDesigner is ImageDesigner ||
								(reportItemDesigner is TextItemDesigner &&
									(obj is Report || obj is ReportParameterCollection)
								)
							)
								adjusted = DesignerHelper.AdjustDataBinding(reportItemDesigner, DragDrop.DataObjectNavigator);
						}

						if (!adjusted)
						{
							// A field dropped on any band other than the detail band is wrapped in
							// an aggregate.
							var shouldAggregate = !(((BandGlyph)glyph).Band is DetailBand);
							AssignDataToReportItem(reportItemDesigner, DragDrop.DataObjectNavigator, shouldAggregate);
						}
						// Resetting tracking and drag info leaves no stale state for the next
						// drag.
						TrackingInfo = new MouseTrackingInfo();
						DragDrop = new DragDropInfo();
						return;
					}

					base.OnDragDrop(glyph, e);
				}
			}

			/// <summary>
			/// Applies a field chosen without dragging to the glyph's report item, falling back to
			/// the base behavior when there is no item designer, site or DataObjectHost. Unlike a
			/// drop, aggregation depends on whether the detail band is active, not on the glyph's
			/// band. Returns true once the field is assigned.
			/// </summary>
			public override bool OnFieldSelected(Glyph glyph, IDataObject dataObject)
			{
				var reportItemDesigner = glyph.ComponentDesigner as ReportItemDesigner;
				if (reportItemDesigner == null)
					return base.OnFieldSelected(glyph, dataObject);
				var site = glyph.Component?.Site;
				if (site == null)
					return base.OnFieldSelected(glyph, dataObject);
				var dataObjectService = site.GetService(typeof(DataObjectHost)) as DataObjectHost;
				if (dataObjectService == null)
					return base.OnFieldSelected(glyph, dataObject);
				var dataObjectNavigator = dataObjectService.GetDataObjectNavigator(dataObject);
				var shouldAggregate = !_designer.IsDetailBandActive();
				AssignDataToReportItem(reportItemDesigner, dataObjectNavigator, shouldAggregate);
				return true;
			}

			/// <summary>
			/// The value is built from the first navigator node when it is a schema field. For a
			/// field F and an aggregate name A from DesignerHelper.GetAggregate, the text is "=A("
			/// + the field expression for F + ")"; without aggregation it is "=" + that expression.
			/// With no schema field, the value is the expression parsed from an empty string.
			/// </summary>
			private void AssignDataToReportItem(ReportComponentDesigner itemDesigner, DataObjectNavigator dataObjectNavigator, bool shouldAggregate)
			{
				var valueExpr = ExpressionInfo.FromString(string.Empty);
				var dataSet = dataObjectNavigator.GetObject() as IDataSet;
				ISchemaField schemaField = null;
				if (dataObjectNavigator.Nodes.Count > 0)
				{
					schemaField = dataObjectNavigator.Nodes[0].GetObject() as ISchemaField;
				}
				if (schemaField != null)
				{
					var expr = new StringBuilder("=");
					var agg = shouldAggregate ? DesignerHelper.GetAggregate(schemaField) : string.Empty;

					if (shouldAggregate)
						expr.Append(agg + "(");

					expr.Append(DesignerHelper.GenerateFieldValueExpression(schemaField.Name));

					if (shouldAggregate)
						expr.Append(")");

					valueExpr = ExpressionInfo.FromString(expr.ToString());
				}

				// All property changes share one transaction, and EndTransaction runs in finally
				// so the transaction is closed even if a setter throws.
				itemDesigner.StartTransaction();
				try
				{
					// The list's DataSetName is set from a dropped dataset only while it has none,
					// so an existing binding is kept.
					if (dataSet != null && string.IsNullOrEmpty(_designer.DataSetName))
					{
						_designer.SetShadowProperty("DataSetName", ((IBaseDataSet)dataSet).Name);
					}
					itemDesigner.SetShadowProperty("Value", valueExpr);
					if (schemaField != null)
						itemDesigner.SetShadowProperty("DataElementName", schemaField.Name);
					// Images read from Database when there is no schema field or the field type is
					// an array, and from Embedded otherwise; the MIME type is fixed to image/bmp
					// in both cases.
					if (itemDesigner is ImageDesigner)
					{
						var imageOptions = schemaField == null || schemaField.DataType.IsArray
							? ImageSource.Database
							: ImageSource.Embedded;
						itemDesigner.SetShadowProperty("Source", imageOptions);
						itemDesigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
					}
				}
				finally
				{
					itemDesigner.EndTransaction();
				}
			}

			/// <summary>
			/// Bands can never be moved, and can be resized only vertically, only with the
			/// north-south sizing cursor, and only when the designer is not locked.
			/// </summary>
			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph g, Point p, Cursor c)
			{
				if (Behavior.Behavior.GetDesignerLock(g))
				{
					return SizeMoveCapabilities.None;
				}

				if (!(c == System.Windows.Forms.Cursors.SizeNS))
				{
					return SizeMoveCapabilities.None;
				}

				return SizeMoveCapabilities.CanSizeVertically;
			}

			/// <summary>
			/// Only a left-button release that ends size tracking opens an update. In finally, the
			/// custom report item is refreshed and the update committed after the base handler
			/// runs, even if it throws.
			/// </summary>
			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				ComponentUpdate update = null;
				if (TrackingInfo.TrackSize && button == MouseButtons.Left)
				{
					update = new ComponentUpdate( _designer.Component as System.ComponentModel.IComponent );
				}

				try
				{
					return base.OnMouseUp(g, button);
				}
				finally
				{
					if (update != null)
					{
						_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
						update.Commit();
					}
				}
			}

			/// <summary>
			/// While size tracking is on, mouse movement resizes the band directly instead of going
			/// to the base handler.
			/// </summary>
			public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (TrackingInfo.TrackSize)
					return ResizeComponentDesigner(g, mouseLoc);

				return base.OnMouseMove(g, button, mouseLoc);
			}

			/// <summary>
			/// Records the starting bounds and the largest height the band may reach: its current
			/// height plus the room left in the list. For example, a 1in band in a 3in list with a
			/// 5in maximum may grow to 3in. For a glyph that is not a band, the limit stays zero.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph g, SizeCaptureArgs args)
			{
				base.OnMouseSizeCapture(g, args);
				_trackingArea = g.Bounds;
				_maxBandHeight = Length.Zero;
				Length bdHeight = _designer.ComponentHeight;
				var areaHeight = _designer.MaximalSize.Height;
				if (g is BandedListDesigner.BandGlyph)
				{
					BandDescriptor descr = _designer.GetBandDescriptor(((BandedListDesigner.BandGlyph)g).Band);
					if (descr != null)
						_maxBandHeight = descr.Height + areaHeight - bdHeight;
				}
			}

			/// <summary>
			/// GlyphChanged is set before the base resize; a null glyph is ignored.
			/// </summary>
			protected override void ResizeComponent(Glyph glyph)
			{
				if (glyph == null)
					return;
				_designer.GlyphChanged = true;
				base.ResizeComponent(glyph);
			}

			/// <summary>
			/// Resizes only band glyphs during size tracking and sends the rest to the base method.
			/// Returns true only when the snapped height differs from the current one and a
			/// designer host is found.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph glyph, Point mouseLoc)
			{
				if (!TrackingInfo.TrackSize ||
					glyph == null ||
					!(glyph is BandedListDesigner.BandGlyph) ||
					glyph.ComponentDesigner == null ||
					glyph.Component == null)
				{
					return base.ResizeComponentDesigner(glyph, mouseLoc);
				}

				var bandGlyph = glyph as BandedListDesigner.BandGlyph;
				Rectangle oldBounds = bandGlyph.Bounds;
				Rectangle newBounds = GetNewBounds(bandGlyph, mouseLoc);
				if (oldBounds.Height != newBounds.Height)
				{
					BandDescriptor descriptor = _designer.GetBandDescriptor(bandGlyph.Band);
					if (descriptor != null)
					{
						// The new height is converted twice, once in the descriptor's unit and
						// once in the band's own unit. Each is clamped to _maxBandHeight through
						// twips, keeping its original unit.
						var height = _designer.ConversionService.ToGridSize(newBounds.Size,
							descriptor.Height.OriginalUnit).Height;
						if (height > _maxBandHeight)
							height = Length.FromTwips(_maxBandHeight.ToTwips(), height.OriginalUnit);
						var height1 = _designer.ConversionService.ToGridSize(newBounds.Size,
							bandGlyph.Band.Height.OriginalUnit).Height;
						if (height1 > _maxBandHeight)
							height1 = Length.FromTwips(_maxBandHeight.ToTwips(), height1.OriginalUnit);
						descriptor.SetHeight(height);
						bandGlyph.Band.SetHeight(height1);
						// Synchronizing after both heights are set lets the banded list pick up
						// the new band height.
						_designer.SynchronizeBandedListWithBands(false, true);
					}

					// The parent designer is looked up by the component's Parent, or else taken
					// from the glyph designer's parent. It gets the banded list's display bounds
					// converted to design units with grid spacing, in the units of Left and Width.
					// Without a host, false is returned.
					IDesignerHost host = ((ReportComponent)_designer.Component).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host == null)
						return false;
					IReportItemCompositeDesigner parentDesigner = host.GetDesigner((IComponent)((ReportComponent)_designer.Component).Parent) as IReportItemCompositeDesigner ?? glyph.ComponentDesigner.Parent as IReportItemCompositeDesigner;
					if (parentDesigner != null)
					{
						parentDesigner.SetBounds(
							_designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(
								_designer.Bounds.Location, _designer.ReportItem.Left.OriginalUnit),
							_designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_designer.Bounds.Size,
								_designer.ReportItem.Width.OriginalUnit)
						);
					}
					return true;
				}

				return false;
			}

			/// <summary>
			/// Starts from the bounds recorded at capture and adds the vertical mouse change. The
			/// height is kept at least the larger of one sizing increment and the glyph's minimal
			/// height, then snapped to the grid. The snapped rectangle is kept only if its height
			/// minus one increment still reaches the minimum; with a 20px minimum and a 10px
			/// increment, a snapped 25px gives 15 and the unsnapped bounds are returned.
			/// </summary>
			private Rectangle GetNewBounds(BandedListDesigner.BandGlyph g, Point mouseLoc)
			{
				var minSize = _designer.ReportDesigner.MinimalSizingIncrement;
				Rectangle newRect = _trackingArea;
				int vChange = TrackingInfo.GetVerticalSizeChange(mouseLoc);

				Size minimalSize = _designer.ConversionService.ToDisplaySize(g.MinimalSize.Width, g.MinimalSize.Height);
				int minHeight = Math.Max(
					_designer.ConversionService.ToDisplayWidth(minSize),
					minimalSize.Height);

				newRect.Height = Math.Max(minHeight, newRect.Height + vChange);
				Rectangle rect = _designer.ConversionService.SnapToGrid(newRect, true);

				if (rect.Height - _designer.ConversionService.ToDisplayHeight(minSize) < minHeight)
					return newRect;

				return rect;
			}
		}
		#endregion

		#region actionlist

		internal sealed partial class BandedListActionList : ComponentActionList
		{
			/// <summary>
			/// A null designer returns early and leaves the fields unset. A designer without a
			/// BandedListComponent throws.
			/// </summary>
			internal BandedListActionList(BandedListDesigner designer)
				: base(designer)
			{
				if (designer == null)
					return;
				_designer = designer;
				_bandedListComponent = designer.BandedListComponent;
				if (_bandedListComponent == null)
					throw new ArgumentException("designer");
			}

			/// <summary>
			/// Starts with the Appearance and Data headers, then adds designer properties of
			/// BandedListComponent, BandedListDesigner or CustomReportItem. Properties whose
			/// component type is the designer act on the designer, and the rest act on the
			/// component. General actions and inferred command items follow.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				items.Add(new ActionHeaderItem("Appearance"));
				items.Add(new ActionHeaderItem("Data"));

				foreach (PropertyDescriptor propDescriptor in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(propDescriptor, typeof(BandedListComponent)) ||
						ReportComponentDesigner.IsDesignerProperty(propDescriptor, typeof(BandedListDesigner)) ||
						ReportComponentDesigner.IsDesignerProperty(propDescriptor, typeof(CustomReportItem)))
					{
						items.Add(
							new PropertyActionItem(propDescriptor,
								(((propDescriptor.ComponentType == (typeof(BandedListDesigner)))) ? (IComponent)_designer : _designer.BandedListComponent))
						);
					}
				}

				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}
				InferCommandItems(this, items);
				return items;
			}

			/// <summary>
			/// Visibility of the z-order commands requires a selection service with at least one
			/// selected component and a designer host.
			/// </summary>
			private CommandState UpdateChangeZindexStatus(int currState)
			{
				bool visible = (_designer.SelectionService != null) && (_designer.SelectionService.SelectionCount > 0) && (DesignerHost != null);
				return new CommandState(true, visible, false);
			}


			/// <summary>
			/// The attribute binds this handler to a UI command, with UpdateChangeZindexStatus as
			/// its status callback.
			/// </summary>
			[Tool.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, "UpdateChangeZindexStatus")]
			private CommandStatus OnBringToFront(ICollection args, out ICollection result)
			{
				result = null;
				this.MoveInZorder(true);
				return CommandStatus.NoError;
			}
			[Tool.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, "UpdateChangeZindexStatus")]
			private CommandStatus OnSendToBack(ICollection args, out ICollection result)
			{
				result = null;
				this.MoveInZorder(false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Reorders only the items of the active band. The work runs in a designer transaction
			/// that is committed if any selected item was a ReportItem with a parent, and cancelled
			/// otherwise. A change also refreshes the contained items' display and repaints the
			/// control glyph.
			/// </summary>
			private void MoveInZorder(bool toFront)
			{
				if (_designer.ActiveBand == null || _designer.ActiveBand.Band == null)
					return;

				ReportItemCollection ric = _designer.ActiveBand.Band.ReportItems;
				if (_designer.SelectionService == null || _designer.SelectionService.SelectionCount == 0 || DesignerHost == null)
					return;

				ICollection selected = _designer.SelectionService.GetSelectedComponents();
				DesignerTransaction tran = null;
				if (TransactionService != null)
					tran = TransactionService.CreateTransaction(Guid.NewGuid().ToString());
				bool changed = false;
				try
				{
					foreach (object item in selected)
					{
						ReportItem ri = item as ReportItem;
						if (ri != null && ri.Parent != null)
						{
							AdjustZorder(ri, ric, toFront);
							changed = true;
						}
					}
					if (changed)
					{
						_designer.ActiveBand.Container.UpdateContainedReportItemsDisplay();
						_designer.BehaviorService.Invalidate(_designer.ControlGlyph.Bounds);
					}
				}
				finally
				{
					if (tran != null && changed)
					{
						tran.Commit();
					}
					else if (tran != null)
					{
						tran.Cancel();
					}
				}
			}

			/// <summary>
			/// Moving to the front sets the item to the current highest index, and the items above
			/// its old index shift down by one. For indices 0,1,2, moving 0 gives the others 0,1
			/// and the item 2. If another item shares the item's index, the item goes one above the
			/// highest and nothing else moves, so 0,1,1 becomes 0,1,2. Sending to the back sets 0
			/// and shifts the lower items up by one, again only without a shared index. ZIndex is
			/// written through its property descriptor.
			/// </summary>
			private void AdjustZorder(ReportItem reportItem, ReportItemCollection ric, bool toFront)
			{
				var valueChanged = HasItemsWithSameIndex(reportItem, ric);
				int newZIndex = 0;
				int previousZIndex = reportItem.ZIndex;
				if (toFront)
				{
					// If the item is already at the top, or already at 0 when sent back, and no
					// other item shares its index, nothing changes.
					newZIndex = this.GetNextZindex(ric) - 1;
					if (valueChanged)
						newZIndex++;
					else if (reportItem.ZIndex == newZIndex)
						return;
				}
				else if (reportItem.ZIndex == 0 && !valueChanged)
					return;

				for (int i = 0; i < ric.Count; i++)
				{
					PropertyDescriptor descriptor = TypeDescriptor.GetProperties(ric[i].GetType())["ZIndex"];
					if (descriptor == null)
						continue;

					if (ric[i] == reportItem)
					{
						descriptor.SetValue(reportItem, toFront ? newZIndex : 0);
						continue;
					}

					if (toFront)
					{
						if (ric[i].ZIndex > previousZIndex && !valueChanged)
							descriptor.SetValue(ric[i], ric[i].ZIndex - 1);
					}
					else
					{
						if (ric[i].ZIndex < previousZIndex && !valueChanged)
							descriptor.SetValue(ric[i], ric[i].ZIndex + 1);
					}
				}
			}

			/// <summary>
			/// True when any other item in the collection has the same ZIndex; a null item gives
			/// false.
			/// </summary>
			private bool HasItemsWithSameIndex(ReportItem reportItem, ReportItemCollection ric)
			{
				if (reportItem == null)
					return false;

				for (int i = 0; i < ric.Count; i++)
				{
					if (ric[i] != reportItem && ric[i].ZIndex == reportItem.ZIndex)
						return true;
				}
				return false;
			}

			/// <summary>
			/// Returns one more than the highest ZIndex, skipping null entries, and 0 for an empty
			/// collection.
			/// </summary>
			private int GetNextZindex(ReportItemCollection ric)
			{
				int newZIndex = 0;
				for (int i = 0; i < ric.Count; i++)
				{
					if (ric[i] != null && ric[i].ZIndex >= newZIndex)
						newZIndex = ric[i].ZIndex + 1;
				}
				return newZIndex;
			}

			#region Clipboard Operations

			/// <summary>
			/// Pastes into the active band inside a designer transaction. Having no active band is
			/// not treated as an error.
			/// </summary>
			[Tool.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection args, out ICollection result)
			{
				result = null;

				var glyph = (BandedListDesigner.BandGlyph)_designer.ActiveBand;
				if (glyph == null)
					return CommandStatus.NoError;
				_designer.StartTransaction();
				try
				{
					DeserializeClipboard(glyph);
				}
				finally
				{
					_designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Runs only when the clipboard holds report-item data whose navigator carries a
			/// non-empty SerializedReportItemCollection. Each entry is deserialized with the banded
			/// list as its container, null results are dropped, and the primary selection's index
			/// is recorded.
			/// </summary>
			private void DeserializeClipboard(BandedListDesigner.BandGlyph glyph)
			{
				if (glyph == null)
					return;

				DataObjectNavigator navigator;
				SerializedReportItemCollection serializedReportItems;
				if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem) &&
					(navigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject())) != null && navigator.ObjectType == typeof(SerializedReportItemCollection) &&
					(serializedReportItems = navigator.SerializedData as SerializedReportItemCollection) != null && serializedReportItems.Count > 0)
				{
					var newReportItems = new List<ReportItem>();
					ReportItem primaryRS = null;
					var primaryRSIdx = 0;
					for (int i = 0; i < serializedReportItems.Count; i++)
					{
						SerializedReportItem element = serializedReportItems[i];
						ReportItem deserialized = element.Deserialize(_designer.Component as IRdlContainer);
						if (element == serializedReportItems.PrimarySelection)
						{
							primaryRS = deserialized;
							primaryRSIdx = i;
						}

						if (deserialized != null)
							newReportItems.Add(deserialized);
					}
					if (newReportItems.Count > 0)
					{
						// Items are positioned relative to the primary selection before they are
						// added to the band's container. The selection is then replaced with all
						// new items, and the primary becomes the mouse-down selection.
						PositionItems(newReportItems, primaryRSIdx, glyph);
						foreach (ReportItem ri in newReportItems)
						{
							glyph.Container.Add(ri);
						}
						SelectionService.SetSelectedComponents(newReportItems, System.ComponentModel.Design.SelectionTypes.Replace);
						SelectionService.SetSelectedComponents(new ReportItem[] { primaryRS }, System.ComponentModel.Design.SelectionTypes.MouseDown);
					}
				}
			}

			#endregion
		}
		#endregion
	}
}
