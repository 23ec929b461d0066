/*
 * Keeps a report item's child collection and its on-screen designer controls in step, and handles
 * adding, inserting and deleting children. Adds come from toolbox types (optionally through a
 * data-region wizard), existing items, drops or z-index inserts. Every change to the collection
 * fires the ItemAdded/ItemRemoved handlers, which grow the container, set the parent, notify the
 * notification service and call UpdateVisuals. UpdateVisuals first rebuilds the set of child
 * designer controls and their z-order, then positions and sizes them. Designer services are looked
 * up lazily through the owning item's site, so the container item must be sited before any member
 * is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Connects <see cref="CustomReportItem">CustomReportItem's</see> <see cref="GrapeCity.ActiveReports.PageReportModel.ReportItemCollection"/> with
	/// report items visualization engine.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public class ReportItemContainerAdapter : IDisposable
	{
		private readonly ReportItemCollection _itemCollection;
		private readonly ReportItemDesigner _designer;
		/// <summary>
		/// Holds exactly the child designers currently added to _designer.Controls, so a rebuild
		/// can tell which ones to keep, add or remove.
		/// </summary>
		private readonly IContainer _designersContainer;
		private bool _isDisposed;
		private IDesignerHost _host;
		private ICoreSelectionTrackService _selectionService;
		private BehaviorService _behaviorService;
		private CoreNotificationService _notificationService;
		private IARDesignerService _eudService;

		internal ReportItemCollection ReportItems => _itemCollection;
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportItemContainerAdapter"/> class.
		/// </summary>
		public ReportItemContainerAdapter(ReportItemDesigner designer, ReportItemCollection itemCollection)
		{
			if (itemCollection == null)
			{
				throw new ArgumentNullException(nameof(itemCollection));
			}
			// Every service lookup goes through designer.ReportItem.Site, so an unsited container
			// is rejected up front.
			if (designer == null || designer.ReportItem == null || designer.ReportItem.Site == null)
			{
				throw new ArgumentException("Invalid designer", nameof(designer));
			}

			_itemCollection = itemCollection;
			_designer = designer;
			_designersContainer = new System.ComponentModel.Container();
			_isDisposed = false;

			// Events are attached before the first refresh. An empty collection gets no visuals
			// until its first ItemAdded event.
			AttachEvents();
			
			//update the adapter to reflect the current state of the item collection
			if (_itemCollection.Count > 0)
			{
				UpdateVisuals();
			}
		}

		/// <inheritdoc/>
		public bool CanAccept(object data)
		{
			// The bool result comes from CompositionCapabilities values, so each branch builds one
			// from an accept/reject flag.
			if (data == null)
			{
				return new CompositionCapabilities(false);
			}

			// Report data navigators are rejected before any other check. The later navigator
			// branch therefore only sees other categories.
			if (data is DataObjectNavigator dataCode)
			{
				if (dataCode.ObjectCategory == DataObjectNavigator.Category.ReportData)
				{
					return new CompositionCapabilities(false); //we dont accept any report data
				}
			}

			if (data is ReportItem reportitem)
			{
				return new CompositionCapabilities(CanAccept(reportitem));
			}

			if (data is Type type)
			{
				return new CompositionCapabilities(CanAccept(type));
			}

			if (data is DataObjectNavigator navigator)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					return new CompositionCapabilities(CanAccept(navigator.ObjectType));
				}

				//check for glyph collection
				var glyphCollection = navigator.GetObject() as GlyphCollection;
				if (glyphCollection != null)
				{
					// Each glyph's component is passed back through this object overload, so it
					// reaches the ReportItem or Type check. An empty glyph collection is accepted.
					foreach (Glyph glyph in glyphCollection)
					{
						if (glyph.Component == null || !CanAccept((object)glyph.Component))
						{
							return new CompositionCapabilities(false);
						}
					}
					return new CompositionCapabilities(true);
				}
			}

			return new CompositionCapabilities(false);
		}

		internal bool Add(ReportItem component, DesignPoint location)
		{
			// Takes the item's current width and height as the requested size, with no wizard and
			// no default initialization.
			return Add(component, location, new DesignSize(component.Width, component.Height), false);
		}

		/// <summary>
		/// Adds specific <paramref name="reportItemType"/> from Toolbox
		/// </summary>
		/// <param name="reportItemType">report item type</param>
		/// <param name="location">position to add</param>
		/// <param name="size">new atom size</param>
		/// <returns>the added report item, or null</returns>
		public ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
		{
			if (Host == null)
			{
				throw new InvalidOperationException("Invalid IDesignerHost");
			}

			ReportItem reportItem;
			// isProcessed and skippedAndCreated tell the private Add whether the wizard already
			// sized the item.
			var isProcessed = false;
			var skippedAndCreated = false;
			var designerService = EudService as Designer;
			var report = designerService?.Report as PageReport;
			var dataSets = WizardActionProcessor.GetValidDataSets(report?.Report, designerService, null);
			// The wizard path is used only when a toolbox item is active and the report has usable
			// data sets. Otherwise the item is created directly through the host.
			if (TryGetItemWizardAction(reportItemType, dataSets, report?.Report, designerService, out var wizardAction))
			{
				var wizardArguments = new ReportItemArgs(location, size, reportItemType, true, null, dataSets);
				EudService.ExecuteAction(wizardAction.Value, wizardArguments);
				(reportItem, _) = WizardActionProcessor.ProcessComponentDesigner(wizardArguments, Host);
				isProcessed = true;
				skippedAndCreated = wizardArguments.SkippedAndCreated;
				// A cancelled wizard still leaves a created component behind, so it is destroyed.
				// The toolbox selection is then marked used, and the method returns null.
				if (wizardArguments.Cancelled)
				{
					// Delete reportItem anyway because it is created before wizard invoke
					if (reportItem != null)
						Host.DestroyComponent(reportItem);

					BehaviorService?.SelectedToolboxItemUsed();
					return null;
				}
			}
			else
			{
				reportItem = ReportHelper.CreateReportItem(Host, reportItemType);
			}

			if (reportItem == null || !Add(reportItem, location, size, isProcessed, true, skippedAndCreated))
			{
				return null;
			}

			return reportItem;
		}

		private bool TryGetItemWizardAction(Type reportItemType, IEnumerable<IDataSet> dataSets, Report report, Designer designer, out DesignerAction? action)
		{
			action = null;

			if (report == null || designer == null)
				return false;

			// Requires a current toolbox item, either from the behavior service or from a
			// selectable toolbox that reports a selection.
			if (BehaviorService?.CurrentToolboxItem == null &&
				!(designer.Toolbox is GrapeCity.ActiveReports.Design.Services.ISelectableToolbox selectableToolbox &&
				selectableToolbox.HasSelectedToolboxItem()))
				return false;

			// Check report/dataSource.
			if (!WizardActionProcessor.CanProcessWizard(report, designer, dataSets))
				return false;

			// Call report item specific wizard
			if (!DataRegionWizardHelper.TryGetWizardAction(reportItemType, out action, designer.AutoInvokeDataRegionWizardConfigurator))
				return false;

			// The general data region wizard is not handled on this path, so the item falls back
			// to direct creation.
			if (action == DesignerAction.OpenDataRegionWizard)
				return false;

			return true;
		}
		/// <summary>
		/// Hook for derived containers to adjust the drop position and size after size clamping and
		/// before the bounds are written to the item.
		/// </summary>
		internal virtual void FixLocationAndSize(ref DesignPoint location, ref DesignSize size, ReportItem component)
		{
		}

		/// <summary>
		/// Add Drop of any reportItem
		/// </summary>
		/// <param name="item">Report item type of ReportItem to be added</param>
		/// <returns>returns true, if item was added</returns>
		public bool Add(ReportItem item)
		{
			return Insert(item, null);
		}

		/// <summary>
		/// Unlike the private Add, this raises no layout events and does not size, select or set a
		/// parent. The ItemAdded handler does the parent and bounds work.
		/// </summary>
		internal bool Insert(ReportItem item, int? zIndex)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException(nameof(item));
			}

			// A duplicate item is refused and the collection is left untouched.
			if (_itemCollection.Contains(item))
			{
				return false;
			}
			
			if (zIndex == null)
			{
				int zindex;
				// Appends above every existing child. GetNextZindex is always at least 1, so the
				// item's ZIndex is always overwritten here.
				if ((zindex = GetNextZindex()) > 0)
				{
					item.ZIndex = zindex;
				}
				_itemCollection.Add(item);
			}
			else
			{
				// Inserts before the first item whose ZIndex is not lower. For ZIndex values 1, 3,
				// 5 and zIndex 4, the position is 2, before the 5. The item's own ZIndex is not
				// changed.
				var listItem = _itemCollection.TakeWhile(it => it.ZIndex < zIndex).Count();

				_itemCollection.Insert(listItem, item);
			}

			return true;
		}

		/// <summary>
		/// Deletes the specified item from the container and service
		/// </summary>
		/// <param name="item">specified report item</param>
		/// <returns>true, if item is deleted</returns>
		public bool Delete(ReportItem item)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException(nameof(item));
			}

			if (!_itemCollection.Contains(item))
			{
				return false;
			}

			var boundDesigner = Host.GetDesigner(item) as ReportItemDesigner;
			
			ReportComponentDesigner parent = null;
			// Falls back to the item's Parent designer when the item has no designer, or its
			// designer has no parent. Without either, the delete is refused.
			if (boundDesigner == null || (parent = boundDesigner.Parent) == null)
			{
				if (item.Parent != null)
				{
					parent = Host.GetDesigner(item.Parent) as ReportItemDesigner;
				}
				if (parent == null)
					return false;
			}

			// Listeners can veto the delete through the ref flag before anything is removed.
			if (!RaiseLayoutChanging(LayoutChangeType.ControlDelete, item.Name, null))
			{
				return false;
			}
			
			// The outline is captured before removal, while the item's glyphs still exist, so the
			// area it occupied can be repainted.
			Rectangle updatedBound = BehaviorService != null ? BehaviorService.GetAllGlyphsOutline(boundDesigner) : default;
			int deletedItemIndex = _itemCollection.IndexOf(item);
			_itemCollection.Remove(item);
			RaiseLayoutChanged(LayoutChangeType.ControlDelete);

			if (BehaviorService != null)
			{
				// The repaint area covers both the old glyphs and the parent's clip bounds,
				// widened by the selection frame so no frame remnants stay.
				updatedBound = Rectangle.Union(updatedBound, parent.ControlGlyph.ClipBounds);
				updatedBound.Inflate(ControlBodyGlyph.SelectionFrameSize);
				BehaviorService.Invalidate(updatedBound);
			}

			// Selects the item that slid into the removed slot, or the new last item. Deleting
			// index 2 of 3 gives Min(2, 1) = 1. Deleting the only item leaves no selection.
			deletedItemIndex = Math.Min(deletedItemIndex, _itemCollection.Count - 1);
			var curItem = _itemCollection.Count > 0 ? _itemCollection[deletedItemIndex] : null;
			if (SelectionService != null && curItem != null && ReportHelper.IsActiveItem(curItem))
			{
				SelectionService.SetSelectedComponents(new object[] { curItem }, SelectionTypes.Replace);
			}

			return true;
		}

		/// <summary>
		/// The ?? caching retries the lookup on every access until a non-null service is found. The
		/// same holds for the other lazy service properties.
		/// </summary>
		private IARDesignerService EudService => _eudService ?? (_eudService = Host.GetService(typeof(IARDesignerService)) as IARDesignerService);

		private bool Add(ReportItem component, DesignPoint location, DesignSize size, bool fromWizard, bool initializeDesigner = false, bool skippedAndCreated = false)
		{
			if (!CanAccept(component))
			{
				return false;
			}

			if (!_designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, component.Name, component, null))
			{
				return false;
			}
			
			var componentDesigner = Host.GetDesigner(component) as ReportItemDesigner;
			if (componentDesigner == null)
			{
				return false;
			}

			// A wizard that built the item already sized it, so its own size wins unless the
			// wizard was skipped. An empty requested size falls back to the designer's preferred
			// size.
			if (fromWizard && !skippedAndCreated)
			{
				size = new DesignSize(component.Width, component.Height);
			}
			else
			{
				if (size == DesignSize.Empty)
				{
					size = componentDesigner.GetPreferableComponentSize();
				}
			}
			// Clamping happens before FixLocationAndSize, so derived hooks see an already
			// restricted size.
			size = ReportHelper.RestrictAtMaxSize(size, _designer.MaximalSize);

			FixLocationAndSize(ref location, ref size, component);

			component.Left = location.Left;
			component.Top = location.Top;
			component.Width = size.Width;
			component.Height = size.Height;

			int zindex;
			if ((zindex = GetNextZindex()) > 0)
			{
				component.ZIndex = zindex;
			}
			// Defaults are applied only to items that did not come through the wizard, and only
			// when the caller asks for them. The non-short-circuit & has the same result here.
			if (!fromWizard & initializeDesigner)
				componentDesigner.InitializeComponentDefaults();

			// Adding to the collection fires ItemAddedHandler synchronously, which grows the
			// container and refreshes visuals before the change is reported and the item selected.
			_itemCollection.Add(component);
			_designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);

			componentDesigner.Select();

			SelectionService?.SetSelectedComponents(new[] { component }, SelectionTypes.Replace);
			BehaviorService?.Invalidate(componentDesigner.ControlGlyph.ClipBounds);

			return true;
		}

		private bool RaiseLayoutChanging(LayoutChangeType changeType, string name, object value)
		{
			// Starts as accepted, so when no designer service is found the change always proceeds.
			var args = true;
			EudService?.OnLayoutChanging(changeType, SelectionType.Control, name, value, null, string.Empty, string.Empty, ref args);

			return args;
		}

		private void RaiseLayoutChanged(LayoutChangeType changeType)
		{
			EudService?.OnLayoutChanged(changeType);
		}

		/// <summary>
		/// Determines whether the item is contained in the item collection.
		/// </summary>
		/// <param name="item">the report item</param>
		/// <returns>returns true, if the item is contained</returns>
		public bool Contains(ReportItem item)
		{
			return _itemCollection.Contains(item);
		}

		/// <summary>
		/// Gets a designer of ReportItem
		/// </summary>
		protected ReportItemDesigner Designer => _designer;

		/// <summary>
		/// Returns one more than the highest ZIndex present, ignoring null entries. ZIndex values
		/// 1, 4, 2 give 5, and an empty collection gives 1.
		/// </summary>
		private int GetNextZindex()
		{
			var nextZindex = 1;
			for (var i = 0; i < _itemCollection.Count; i++)
			{
				if (_itemCollection[i] != null && _itemCollection[i].ZIndex >= nextZindex)
				{
					nextZindex = _itemCollection[i].ZIndex + 1;
				}
			}
			return nextZindex;
		}

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Clears the container
		/// </summary>
		/// <param name="destroyAllObjects">true to destroy the contained controls and report items</param>
		public void Dispose(bool destroyAllObjects)
		{
			// A second call does nothing, even with a different destroyAllObjects value.
			if (_isDisposed)
			{
				return;
			}

			// Detaching first means later collection changes no longer drive visual updates or
			// notifications.
			DetachEvents();

			if (destroyAllObjects)
			{
				foreach (Control control in _designer.Controls)
				{
					control.Dispose();
				}

				var localizationResources = _designer as ILocalizationResources;
				// Resources are kept only when the designer supports localization resources and
				// they are not locked.
				var keepResources = localizationResources != null && !localizationResources.LockResources;

				// Items are destroyed through the host only while the container is still sited and
				// a host is available.
				if (!(_designer.ReportItem.Site == null || Host == null))
				{
					foreach (var item in _itemCollection)
					{
						ReportHelper.DestroyRecursively(Host, item, ReportHelper.GetFplDesigner(_designer), keepResources);
					}
				}
			}
			_isDisposed = true;
		}

		/// <summary>
		/// the default method called in add new item to set parent component.
		/// </summary>
		/// <param name="child">the newly added item</param>
		protected virtual void SetParentComponent(ReportItem child)
		{
			if (child == null)
			{
				return;
			}
			if (_designer == null)
			{
				return;
			}
			// Only containers whose item implements IReportComponentContainer become the parent.
			// Otherwise the child's Parent stays as it was.
			if (!(_designer.ReportItem is IReportComponentContainer))
			{
				return;
			}

			child.Parent = (IReportComponentContainer)_designer.ReportItem;
		}

		/// <summary>
		/// Gets the host service
		/// </summary>
		protected IDesignerHost Host => _host ?? (_host = _designer.ReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost);

		/// <summary>
		/// Gets the selection service
		/// </summary>
		protected ICoreSelectionTrackService SelectionService => _selectionService ?? (_selectionService = _designer.ReportItem.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);

		/// <summary>
		/// Gets the behavior service
		/// </summary>
		protected BehaviorService BehaviorService => _behaviorService ?? (_behaviorService = _designer.ReportItem.Site.GetService(typeof(BehaviorService)) as BehaviorService);

		/// <summary>
		/// Gets the notification service
		/// </summary>
		private CoreNotificationService NotificationService => _notificationService ?? (_notificationService = _designer.ReportItem.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService);

		/// <summary>
		/// Informs whether the passed item can be added to the container.
		/// </summary>
		/// <param name="reportItem">ReportItem to be checked</param>
		/// <returns>returns true, if the item can be accepted</returns>
		protected virtual bool CanAccept(ReportItem reportItem)
		{
			return true;
		}

		/// <summary>
		/// Informs whether the passed type is acceptable.
		/// </summary>
		/// <param name="componentType">Type to be checked</param>
		/// <returns>returns true, if the type can be accepted</returns>
		protected virtual bool CanAccept(Type componentType)
		{
			return true;
		}


		private void AttachEvents()
		{
			_itemCollection.ItemAdded += ItemAddedHandler;
			_itemCollection.ItemRemoved += ItemRemovedHandler;
		}

		private void DetachEvents()
		{
			_itemCollection.ItemAdded -= ItemAddedHandler;
			_itemCollection.ItemRemoved -= ItemRemovedHandler;
		}

		private void ItemAddedHandler(object sender, ReportItemCollectionEventArgs e)
		{
			// Growth is skipped while the host is loading, so serialized sizes are not changed.
			// Parent assignment and notification still run.
			if (!Host.Loading && e != null && e.Value != null)
			{
				EnsureBounds(new DesignPoint(e.Value.Left, e.Value.Top), new DesignSize(e.Value.Width, e.Value.Height));
			}

			if (e != null && e.Value != null)
			{
				// Only a CustomReportItem container sets the parent here. Other containers rely on
				// SetParentComponent during the visual rebuild.
				if (_designer.ReportItem is CustomReportItem)
				{
					e.Value.Parent = (CustomReportItem)_designer.ReportItem;
				}

				NotificationService.OnComponentAdded(_designer.ReportItem, e.Value);
			}

			UpdateVisuals();
		}

		private void ItemRemovedHandler(object sender, ReportItemCollectionEventArgs e)
		{
			NotificationService.OnComponentRemoved(_designer.ReportItem, e.Value);

			UpdateVisuals();
		}

		/// <summary>
		/// Updates the contained items' visuals.
		/// </summary>
		internal void UpdateVisuals()
		{
			UpdateContainedReportItemsDisplay();
			UpdateContainedItemVisuals();
		}

		private static void UpdateInnerXml(CustomReportItem customReportItem, string oldName, string newName)
		{
			// DTD processing is prohibited and no resolver is set, so the item XML is parsed
			// without fetching external content.
			var xDoc = new XmlDocument();
			var readerSettings = new XmlReaderSettings()
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};

			using (var xReader = XmlReader.Create(new StringReader(customReportItem.InnerXml), readerSettings))
			{
				xDoc.Load(xReader);
			}

			// References to a renamed child appear in two forms: a Name attribute on
			// ReportItemReference elements and the text of OverflowName elements. Both are
			// rewritten when they equal the old name.
			foreach (XmlNode element in xDoc.GetElementsByTagName("ReportItemReference"))
			{
				if (element.Attributes == null)
					continue;

				if (element.Attributes["Name"].Value == oldName)
				{
					element.Attributes["Name"].Value = newName;
				}
			}

			foreach (XmlNode element in xDoc.GetElementsByTagName("OverflowName"))
			{
				if (element.InnerText == oldName)
				{
					element.InnerText = newName;
				}
			}

			// The document is written to a memory stream and read back as a string to replace the
			// item's InnerXml.
			using (var ms = new MemoryStream())
			{
				xDoc.Save(ms);
				ms.Position = 0;

				using (var sr = new StreamReader(ms))
				{
					customReportItem.InnerXml = sr.ReadToEnd();
				}
			}

		}

		internal void UpdateContainedReportItemsDisplay()
		{
			var existedDesigners = new List<ReportItemDesigner>(_designersContainer.Components.Count);

			// First pass keeps designer components for reuse and drops any other component from
			// both the control collection and the tracking container.
			foreach (IComponent component in _designersContainer.Components)
			{
				var control = component as Control;
				if (component is ReportItemDesigner designer)
				{
					existedDesigners.Add(designer);
					continue;
				}

				if (control != null && _designer.Controls.Contains(control))
					_designer.Controls.Remove(control);
				_designersContainer.Remove(component);
			}

			var removeExistedDesigners = new Action(() =>
			{
				foreach (var designer in existedDesigners)
				{
					if (designer == null)
						continue;

					if (_designer.Controls.Contains(designer))
						_designer.Controls.Remove(designer);

					_designersContainer.Remove(designer);
				}
			});

			// Without a designer factory, no child can be shown, so every tracked designer is
			// removed.
			var designerFactory = _designer.ReportItem.Site.GetService(typeof(IReportDesignerFactory)) as IReportDesignerFactory;
			if (designerFactory == null)
			{
				removeExistedDesigners();
				return;
			}

			foreach (var reportItem in _itemCollection)
			{
				if (reportItem.Parent == null)
				{
					SetParentComponent(reportItem);
				}
				// The name is captured because getting a designer may rename the item. A change is
				// then carried into the custom item's XML references.
				var prevItemName = reportItem.Name;

				// Use GetDesigner() instead of Host.GetDesigner().
				if (!(designerFactory.GetDesigner(reportItem) is ReportItemDesigner itemDesigner))
					continue;

				string newItemName;
				if ((newItemName = itemDesigner.ReportItem.Name) != prevItemName)
				{
					if (_designer.ReportItem is CustomReportItem)
					{
						UpdateInnerXml((CustomReportItem)_designer.ReportItem, prevItemName, newItemName);
					}
				}

				// A designer still backing an item is taken off the removal list and kept. Only
				// newly obtained designers are added as controls.
				if (existedDesigners.Contains(itemDesigner))
				{
					existedDesigners.Remove(itemDesigner);
					continue;
				}

				_designer.Controls.Add(itemDesigner);
				_designersContainer.Add(itemDesigner);
			}
			// Whatever is left in existedDesigners belongs to items no longer in the collection.
			removeExistedDesigners();

			AdjustChildIndices();
		}

		internal void AdjustChildIndices()
		{
			var designers = new List<ReportItemDesigner>(_designer.Controls.Count);
			for (int i = 0; i < _designer.Controls.Count; i++)
			{
				if (!(_designer.Controls[i] is ReportItemDesigner des))
				{
					continue;
				}
				if (des.ReportItem != null)
				{
					designers.Add(des);
				}
			}
			// Sorts by ZIndex descending, with ties broken by collection order. Child index 0 is
			// the front of the WinForms z-order, so higher ZIndex draws on top. Items A(1), B(3),
			// C(3) give B, C, A.
			designers.Sort((d1, d2) =>
			{
				var compareResult = d2.ReportItem.ZIndex.CompareTo(d1.ReportItem.ZIndex);
				if (compareResult == 0)
				{
					compareResult = _itemCollection.IndexOf(d1.ReportItem).CompareTo(_itemCollection.IndexOf(d2.ReportItem));
				}
				return compareResult;
			});

			for (int i = 0; i < designers.Count; i++)
			{
				_designer.Controls.SetChildIndex(designers[i], i);
			}
		}

		/// <summary>
		/// Expects the tracking container to hold only ReportItemDesigner components, which
		/// UpdateContainedReportItemsDisplay ensures.
		/// </summary>
		internal void UpdateContainedItemVisuals()
		{
			var compositeDesigner = _designer as IReportItemCompositeDesigner;

			// change the bounds of the item respect to the points
			foreach (ReportItemDesigner designer in _designersContainer.Components)
			{
				System.Drawing.Size compSize = designer.ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
				designer.Size = compSize;

				// A composite designer positions the children it contains itself. Other children
				// use their component coordinates converted to display units.
				if (compositeDesigner != null && compositeDesigner.Contains(designer))
				{
					designer.Location = compositeDesigner.GetComponentPosition(designer.ReportItem, out _);
				}
				else
				{
					designer.Location = designer.ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
				}
			}
		}

		/// <summary>
		/// Grows the container to reach the child's right and bottom edges and never shrinks it. A
		/// 2x1 container with a child at top 0.5 and height 1 needs height 1.5, so it becomes
		/// 2x1.5. Returns whether it grew.
		/// </summary>
		internal bool EnsureBounds(DesignPoint location, DesignSize size)
		{
			var reqHeight = location.Top + size.Height;
			var reqWidth = location.Left + size.Width;
			if (_designer.ComponentHeight < reqHeight || _designer.ComponentWidth < reqWidth)
			{
				var height = _designer.ComponentHeight < reqHeight ? reqHeight : _designer.ComponentHeight;
				var width = _designer.ComponentWidth < reqWidth ? reqWidth : _designer.ComponentWidth;
				// Set through the shadow property, not directly on the report item.
				_designer.SetShadowProperty(nameof(ReportItemDesigner.ComponentSize), new DesignSize(width, height));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Measures in display pixels over the child designer controls. -1 marks a bound not set
		/// yet, and no children give an empty Rectangle.
		/// </summary>
		internal Rectangle GetMinimailBounds()
		{
			if (_designersContainer.Components.Count == 0)
				return default;

			int minLeft = -1, minTop = -1, maxRight = -1, maxBottom = -1;
			foreach (Control c in _designersContainer.Components)
			{
				if (minLeft < 0 || minLeft > c.Left)
					minLeft = c.Left;
				if (minTop < 0 || minTop > c.Top)
					minTop = c.Top;
				if (maxRight < 0 || c.Left + c.Width > maxRight)
					maxRight = c.Left + c.Width;
				if (maxBottom < 0 || c.Top + c.Height > maxBottom)
					maxBottom = c.Top + c.Height;
			}

			return new Rectangle(minLeft, minTop, maxRight - minLeft, maxBottom - minTop);
		}

		internal void GetMinimalBounds(out DesignPoint location, out DesignSize size)
		{
			// Measures in report units over the model items. Bounds start undefined, and the first
			// item sets them.
			Length minLeft = default, minTop = default, maxRight = default, maxBottom = default;

			foreach (ReportItem item in _itemCollection)
			{
				// A negative width or height extends the item left or up from its origin. Left 1in
				// with Width -0.5in yields left 0.5in and right 1in.
				var bottom = item.Top + Length.FromTwips(Math.Max(0f, item.Height.ToTwips()), item.Height.OriginalUnit);
				var right = item.Left + Length.FromTwips(Math.Max(0f, item.Width.ToTwips()), item.Width.OriginalUnit);

				var top = item.Top + Length.FromTwips(Math.Min(0f, item.Height.ToTwips()), item.Height.OriginalUnit);
				var left = item.Left + Length.FromTwips(Math.Min(0f, item.Width.ToTwips()), item.Width.OriginalUnit);

				if (minLeft.IsUndefined || minLeft > left)
					minLeft = left;
				if (minTop.IsUndefined || minTop > top)
					minTop = top;
				if (maxRight.IsUndefined || right > maxRight)
					maxRight = right;
				if (maxBottom.IsUndefined || bottom > maxBottom)
					maxBottom = bottom;
			}

			location = new DesignPoint(minLeft, minTop);
			size = new DesignSize(maxRight - minLeft, maxBottom - minTop);
		}
	}
}
