using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Provides binding between component designer and component collection.
	/// [Not for TextBoxes]
	/// Designer contains a reference to the component. Attaches collection events.
	/// </summary>
	/// <remarks>
	/// This adapter conforms to iso requirements clearly stated in adapter pattern
	/// for designer, component and component collection.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportItemContainerAdapter : IDisposable
	{
		private readonly ReportItemCollection _itemCollection;
		private readonly ReportItemDesigner _designer;
		private readonly IContainer _designersContainer;
		private bool _isDisposed;
		private IDesignerHost _host;
		private ICoreSelectionTrackService _selectionService;
		private BehaviorService _behaviorService;
		private CoreNotificationService _notificationService;
		private UndoService _undoService;
		private IARDesignerService _eudService;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="designer">Designer to be bound.</param>
		/// <param name="itemCollection">Component collection.</param>
		public ReportItemContainerAdapter(ReportItemDesigner designer, ReportItemCollection itemCollection)
		{
			if (itemCollection == null)
			{
				throw new ArgumentNullException("itemCollection");
			}

			// The designer must already be sited, because Host, SelectionService, BehaviorService
			// and NotificationService are all resolved lazily through designer.ReportItem.Site.
			if (designer == null || designer.ReportItem == null || designer.ReportItem.Site == null)
			{
				throw new ArgumentException("Invalid designer", "designer");
			}

			this._itemCollection = itemCollection;
			this._designer = designer;
			this._designersContainer = new System.ComponentModel.Container();
			this._isDisposed = false;
			// Handlers are attached before the first UpdateVisuals, so items added later flow
			// through ItemAddedHandler, while items already present are synced once here.
			this.AttachEvents();

			if (this._itemCollection.Count > 0)
			{
				this.UpdateVisuals();
			}
		}

		/// <summary>
		/// Item collection.
		/// </summary>
		internal ReportItemCollection ReportItems
		{
			get
			{
				return this._itemCollection;
			}
		}

		/// <summary>
		/// Checks if item can be added to container.
		/// </summary>
		/// <param name="data"></param>
		/// <returns>returns true if item can be added to container otherwise false.</returns>
		public bool CanAccept(object data)
		{
			// Returns CompositionCapabilities where the signature says bool, so this relies on a
			// conversion from CompositionCapabilities to bool.
			if (data == null)
			{
				return new CompositionCapabilities(false);
			}

			var dataObject = data as Services.Data.DataObjectNavigator;
			// Dragged report data is refused up front, before the ReportItem and Type checks below
			// run.
			if (dataObject != null
				&& (dataObject.ObjectCategory == Services.Data.DataObjectNavigator.Category.ReportData))
			{
				return new CompositionCapabilities(false);
			}

			if (data is ReportItem)
			{
				return new CompositionCapabilities(this.CanAccept(data as ReportItem));
			}

			if (data is Type)
			{
				return new CompositionCapabilities(this.CanAccept(data as Type));
			}

			if (dataObject != null)
			{
				if (dataObject.ObjectCategory == Services.Data.DataObjectNavigator.Category.ReportItem)
				{
					var dataObjType = dataObject.ObjectType;

					return new CompositionCapabilities(this.CanAccept(dataObjType));
				}
                
				// A drag of existing glyphs is accepted only if every glyph has a component and
				// each one passes CanAccept; a single failure rejects the whole set, and an empty
				// collection is accepted.
				var objects = dataObject.GetObject() as GlyphCollection;
				if (objects != null)
				{
					foreach (Glyph glyph in objects)
					{
						if (glyph.Component == null || !this.CanAccept((object)glyph.Component))
						{
							return new CompositionCapabilities(false);
						}
					}

					return new CompositionCapabilities(true);
				}
			}

			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Adds specified existing component to handled collection providing specified location and size and
		/// possibly showing the configuration wizard if needed.
		/// It checks if component already contained in composite.
		/// Puts it to the end of containers collection. Sets its location and parent. Possibly shows wizard if component is
		/// complex and shows it for the first time.
		/// </summary>
		/// <param name="componentToAdd">reportitem to add to composite.</param>
		/// <param name="location">component location</param>
		/// <returns>Returns true if reportItem is added otherwise false.</returns>
		internal bool Add(ReportItem componentToAdd, DesignPoint location)
		{
			// Existing items keep their current width and height, and no wizard is considered for
			// them.
			return Add(componentToAdd, location, new DesignSize(componentToAdd.Width, componentToAdd.Height), false);
		}

		/// <summary>
		/// Adds specified type of new component on specified location and optionally displays the configuration wizard.
		/// </summary>
		/// <param name="reportItemType">type to create</param>
		/// <param name="location">component top-left corner.</param>
		/// <param name="size">component size.</param>
		/// <returns>created report item</returns>
		public ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
		{
			if (this.Host == null)
			{
				throw new InvalidOperationException("Invalid IDesignerHost");
			}

			ReportItem rpi;
			bool tryInvokeWizard = false;
			bool skippedDuringWizardConfigAndCreated = false;

			var designer = this.EudService as Designer;
			var rep = designer?.Report as PageReport;
			var validDataSources = ReportItemWizardHelper2.GetValidDataSets(rep?.Report, designer, null);
			// The wizard route runs only when a toolbox item is selected, the report and designer
			// are present, and the action is not OpenDataRegionWizard; otherwise a plain item is
			// created.
			if (TryGetItemWizardAction(reportItemType, validDataSources, rep?.Report, designer, out var daction))
			{
				var connected = new DropItemRequest(location, size, reportItemType, true, null, validDataSources);
				this.EudService.ExecuteAction(daction.Value, connected);
				rpi = ReportItemWizardHelper2.ProcessComponentDesigner(connected, this.Host).Item1;
				tryInvokeWizard = true;
				skippedDuringWizardConfigAndCreated = connected.SkippedAndCreated;
				// On cancel, any half-built item is destroyed and the toolbox item is marked as
				// used, so the tool is released and nothing is left in the host.
				if (connected.Cancelled)
				{
					if (rpi != null)
					{
						this.Host?.DestroyComponent(rpi);
					}
					// This uses the BehaviorService property, which is null when the service is not
					// registered at the site.
					this.BehaviorService?.SelectedToolboxItemUsed();
					return null;
				}
			}
			else
			{
				rpi = DesignerHelpers.CreateReportItem(this.Host, reportItemType);
			}

			// The wizard flag is passed as wizardShown, so size is then taken from the item unless
			// the wizard was skipped and still created the item.
			return rpi != null && this.Add(rpi, location, size, tryInvokeWizard, true, skippedDuringWizardConfigAndCreated) ? rpi : null;
		}

		/// <summary>
		/// Determines whether a wizard action should be run for the new report item of the specified type.
		/// </summary>
		/// <param name="reportItemType">type to create</param>
		/// <param name="validDataSets">data sets that can be used by the wizard</param>
		/// <param name="report">the report being designed</param>
		/// <param name="designer">the report designer</param>
		/// <param name="action">the wizard action to run</param>
		/// <returns>true if a wizard action should be run otherwise false.</returns>
		private bool TryGetItemWizardAction(Type reportItemType, IEnumerable<IDataSet> validDataSets, Report report, Designer designer, out DesignerAction? action)
		{
			action = null;
			if (report == null || designer == null)
			{
				return false;
			}

			bool hasToolboxItem;
			// With no current toolbox item on the behavior service, the designer's toolbox is
			// asked instead; anything other than ISelectableToolbox counts as having no selection.
			if (this.BehaviorService?.CurrentToolboxItem == null)
			{
				var toolbox = designer.Toolbox as GrapeCity.ActiveReports.Design.Services.ISelectableToolbox;
				hasToolboxItem = toolbox != null && toolbox.HasSelectedToolboxItem();
			}
			else
			{
				hasToolboxItem = true;
			}

			return hasToolboxItem
				&& ReportItemWizardHelper2.CanProcessWizard(report, designer, validDataSets)
				&& WizardModel2.TryGetWizardAction(reportItemType, out action, designer.AutoInvokeDataRegionWizardConfigurator)
				&& action.GetValueOrDefault() != DesignerAction.OpenDataRegionWizard;
		}

		/// <summary>
		/// Fix location and size of added report item according to position of report item in report item container.
		/// </summary>
		/// <param name="location">location of top left corner of adding report item</param>
		/// <param name="size">size of adding report item</param>
		/// <param name="reportItem">added report item</param>
		internal virtual void FixLocationAndSize(ref DesignPoint location, ref DesignSize size, ReportItem reportItem)
		{ }

		/// <summary>
		/// Adds specified component instance at the end of container.
		/// </summary>
		/// <param name="item">Component to re-add.</param>
		public bool Add(ReportItem item)
		{
			return this.Insert(item, null);
		}

		/// <summary>
		/// Inserts specified component instance into container.
		/// Without z-index the component gets the next z-index and is put at the end,
		/// otherwise it is put before the first component with not smaller z-index.
		/// </summary>
		/// <param name="item">Component to insert.</param>
		/// <param name="zIndex">z-index of the component.</param>
		/// <returns>Returns true if reportItem is inserted otherwise false.</returns>
		internal bool Insert(ReportItem item, int? zIndex)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (this._itemCollection.Contains(item))
			{
				return false;
			}

			// Without a z-index the item goes to the end. GetNextZindex returns at least 1, so the
			// > 0 check always holds; for z-indexes 1, 4 and 2 the new item gets 5.
			if (zIndex == null)
			{
				int nextZIndex;
				if ((nextZIndex = this.GetNextZindex()) > 0)
				{
					item.ZIndex = nextZIndex;
				}
				this._itemCollection.Add(item);
			}
			else
			{
				// This counts the leading items whose z-index is below zIndex. For z-indexes 1, 3,
				// 3, 5 and zIndex 3, the count is 1, so the item lands before the first 3. The
				// lookup assumes the collection is already sorted by z-index.
				var index = this._itemCollection.TakeWhile(reportItem => reportItem.ZIndex < zIndex).Count();
				this._itemCollection.Insert(index, item);
			}

			return true;
		}

		/// <summary>
		/// Deletes component from collection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns>Returns true if reportItem is deleted otherwise false.</returns>
		public bool Delete(ReportItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (!this._itemCollection.Contains(item))
			{
				return false;
			}

			var itemDesigner = this.Host.GetDesigner(item) as ReportItemDesigner;
			ReportComponentDesigner parentDesigner = null;

			// Falls back to the item's model parent when its designer has no parent designer; the
			// parent designer's clip bounds are needed below to repaint.
			if (itemDesigner == null || (parentDesigner = itemDesigner.Parent) == null)
			{
				if (item.Parent != null)
					parentDesigner = this.Host.GetDesigner(item.Parent) as ReportItemDesigner;
				if (parentDesigner == null)
				{
					return false;
				}
			}

			// A veto from the layout-changing notification cancels the delete before the
			// collection is touched.
			if (!this.RaiseLayoutChanging(LayoutChangeType.ControlDelete, item.Name, null))
			{
				return false;
			}

			// The glyph outline is captured before removal, while the item's glyphs still exist,
			// so the vacated area can be repainted afterwards.
			var region = this.BehaviorService == null
				? new Rectangle()
				: this.BehaviorService.GetAllGlyphsOutline(itemDesigner);

			var index = this._itemCollection.IndexOf(item);
			this._itemCollection.Remove(item);

			this.RaiseLayoutChanged(LayoutChangeType.ControlDelete);

			if (this.BehaviorService != null)
			{
				region = Rectangle.Union(region, parentDesigner.ControlGlyph.ClipBounds);
				region.Inflate(ControlBodyGlyph.SelectionFrameSize);
				this.BehaviorService.Invalidate(region);
			}

			// Selection moves to the item that now occupies the removed slot, or to the last item
			// if the removed one was at the end. For 3 items with index 2 deleted, index 1 is
			// chosen; if the collection is now empty, nothing is selected.
			index = Math.Min(index, this._itemCollection.Count - 1);
			var reportItem = this._itemCollection.Count > 0 ? this._itemCollection[index] : null; //prevent index out of range
			if (this.SelectionService != null && reportItem != null && DesignerHelpers.IsActiveItem(reportItem))
			{
				this.SelectionService.SetSelectedComponents(
					new object[] { reportItem },
					SelectionTypes.Replace);
			}

			return true;
		}

		private IARDesignerService EudService => this._eudService ?? 
			(this._eudService = this.Host.GetService(typeof(IARDesignerService)) as IARDesignerService);

		private bool Add(ReportItem item, DesignPoint location, DesignSize size, bool wizardShown, bool tryInvokeWizard = false, bool skippedDuringWizardConfigAndCreated = false)
		{
			if (!this.CanAccept(item))
			{
				return false;
			}

			if (!this._designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item, null))
			{
				return false;
			}

			var designer = this.Host.GetDesigner(item) as ReportItemDesigner;
			if (designer == null)
			{
				return false;
			}

			// After a completed wizard, the wizard-set item size wins over the requested size.
			if (wizardShown && !skippedDuringWizardConfigAndCreated)
			{
				// Size is already set for report item added in wizard via invokeWizard 
				size = new DesignSize(item.Width, item.Height);
			}
			else
			{
				if (size == DesignSize.Empty)
				{
					size = designer.GetPreferableComponentSize();
				}
			}

			// Size is clamped to the container's maximum before FixLocationAndSize, so overrides
			// see the clamped value.
			size = DesignerHelpers.RestrictAtMaxSize(size, this._designer.MaximalSize);

			this.FixLocationAndSize(ref location, ref size, item);
			item.Left = location.Left;
			item.Top = location.Top;
			item.Width = size.Width;
			item.Height = size.Height;

			//Apply next z-index
			int zIndex;
			if ((zIndex = this.GetNextZindex()) > 0)
			{
				item.ZIndex = zIndex;
			}

			// Defaults are applied only on the wizard route when no wizard was shown.
			if (!wizardShown && tryInvokeWizard)
			{
				designer.InitializeComponentDefaults();
			}

			// Adding raises ItemAdded, and ItemAddedHandler then grows the container, sets the
			// parent and refreshes designers, all before selection.
			this._itemCollection.Add(item);
			this._designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);
			designer.Select();
			this.SelectionService?.SetSelectedComponents(new IComponent[] { item }, SelectionTypes.Replace);
			this.BehaviorService?.Invalidate(designer.ControlGlyph.ClipBounds);

			return true;
		}

		private bool RaiseLayoutChanging(LayoutChangeType layoutChangeType, string member, object changingObject)
		{
			bool raise = true;
			if (this.EudService != null)
			{
				this.EudService.OnLayoutChanging(
					layoutChangeType,
					SelectionType.Control,
					member,
					changingObject,
					null,
					string.Empty,
					string.Empty,
					ref raise);
			}
			return raise;
		}

		private void RaiseLayoutChanged(LayoutChangeType layoutChangeType)
		{
			if (this.EudService != null)
			{
				this.EudService.OnLayoutChanged(layoutChangeType);
			}
		}

		/// <summary>
		/// Checks if composite already contains specified item
		/// </summary>
		/// <param name="item"></param>
		/// <returns>Returns true if item is contained by self otherwise false.</returns>
		public bool Contains(ReportItem item)
		{
			return this._itemCollection.Contains(item);
		}

		/// <summary>
		/// Access to the Container Designer
		/// </summary>
		protected ReportItemDesigner Designer
		{
			get
			{
				return this._designer;
			}
		}

		/// <summary>
		/// Gets zindex that should be applied to next component added to composite.
		/// </summary>
		/// <returns></returns>
		private int GetNextZindex()
		{
			// Returns one more than the highest z-index present, or 1 when the collection is empty
			// or all z-indexes are below 1; null entries are skipped.
			var zIndex = 1;
			for (var i = 0; i < this._itemCollection.Count; i++)
			{
				if (this._itemCollection[i] != null && this._itemCollection[i].ZIndex >= zIndex)
				{
					zIndex = this._itemCollection[i].ZIndex + 1;
				}
			}

			return zIndex;
		}

		/// <summary>
		/// Releases all the resources used by this IContainerAdapter object.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Releases all the resources used by this IContainerAdapter object.
		/// </summary>
		/// <param name="destroyAllObjects">Switch if physically destroy all component's instances with their descendants.</param>
		public void Dispose(bool destroyAllObjects)
		{
			if (this._isDisposed)
			{
				return;
			}

			// Events are detached first so destroying items below does not run the removal
			// handlers against a half-disposed adapter.
			this.DetachEvents();

			if (destroyAllObjects)
			{
				foreach (System.Windows.Forms.Control control in this._designer.Controls)
				{
					control.Dispose();
				}

				var resourcesDesigner = this._designer as ILocalizationResources;
				// Report items are removed along with their designers only when the designer is
				// ILocalizationResources and its resources are not locked.
				var needForRemoveReportItems = resourcesDesigner != null && !resourcesDesigner.LockResources;

				if (this._designer.ReportItem.Site != null && this.Host != null)
				{
					foreach (ReportItem reportItem in this._itemCollection)
					{
						DesignerHelpers.DestroyRecursively(this.Host, reportItem, DesignerHelpers.GetFplDesigner(this._designer), needForRemoveReportItems);
					}
				}
			}

			this._isDisposed = true;
		}

		/// <summary>
		/// Called so that child components may be parented to their new parent a component at a time.
		/// Override if your item container child components must be reparented to an internal component
		/// </summary>
		/// <param name="child">Report item to reparent</param>
		protected virtual void SetParentComponent(ReportItem child)
		{
			if (child != null)
			{
				if (this._designer != null)
				{
					if (this._designer.ReportItem is IReportComponentContainer)
					{
						child.Parent = (IReportComponentContainer)this._designer.ReportItem;
					}
				}
			}
		}

		protected IDesignerHost Host
		{
			get
			{
				return this._host ??
					(this._host = this._designer.ReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost);
			}
		}

		protected ICoreSelectionTrackService SelectionService
		{
			get
			{
				return this._selectionService ?? (this._selectionService = this._designer.ReportItem.Site.GetService(
					typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);
			}
		}

		protected BehaviorService BehaviorService
		{
			get
			{
				return this._behaviorService ?? (this._behaviorService = this._designer.ReportItem.Site.GetService(typeof(BehaviorService)) as BehaviorService);
			}
		}

		private CoreNotificationService NotificationService
		{
			get
			{
				return this._notificationService ?? (this._notificationService = this._designer.ReportItem.Site.GetService(
					typeof(CoreNotificationService)) as CoreNotificationService);
			}
		}

		/// <summary>
		/// Determines if specified ReportItem object can be accepted by this container.
		/// </summary>
		/// <param name="reportItem"></param>
		/// <returns>returns true if specified ReportItem object can be accepted by this container</returns>
		protected virtual bool CanAccept(ReportItem reportItem)
		{
			return true;
		}

		/// <summary>
		/// Determines if object of passed type can be added in this container.
		/// Avoids instancing objects only to get types.
		/// </summary>
		/// <param name="componentType"></param>
		/// <returns>returns true if object of passed type can be added in this container otherwise false.</returns>
		protected virtual bool CanAccept(Type componentType)
		{
			return true;
		}

		//can be called independent of designer event monitor state 
		private void AttachEvents()
		{
			this._itemCollection.ItemAdded +=
				new ReportItemCollectionEventHandler(this.ItemAddedHandler);
			this._itemCollection.ItemRemoved +=
				new ReportItemCollectionEventHandler(this.ItemRemovedHandler);
		}

		//can be called independent of designer event monitor state
		private void DetachEvents()
		{
			this._itemCollection.ItemAdded -=
				new ReportItemCollectionEventHandler(this.ItemAddedHandler);
			this._itemCollection.ItemRemoved -=
				new ReportItemCollectionEventHandler(this.ItemRemovedHandler);
		}

		private void ItemAddedHandler(object sender, ReportItemCollectionEventArgs e)
		{
			// The container is not grown while the host is loading, but parenting and the added
			// notification still run.
			if (!this.Host.Loading && e != null && e.Value != null)
			{
				this.EnsureBounds(
					new DesignPoint(e.Value.Left, e.Value.Top), new DesignSize(e.Value.Width, e.Value.Height));
			}
			if (e != null && e.Value != null)
			{
				if (this._designer.ReportItem is CustomReportItem)
				{
					e.Value.Parent = (CustomReportItem)this._designer.ReportItem;
				}
				this.NotificationService.OnComponentAdded(this._designer.ReportItem, e.Value);
			}

			this.UpdateVisuals();
		}

		private void ItemRemovedHandler(object sender, ReportItemCollectionEventArgs e)
		{
			this.NotificationService.OnComponentRemoved(this._designer.ReportItem, e.Value);

			this.UpdateVisuals();
		}

		internal void UpdateVisuals()
		{
			this.UpdateContainedReportItemsDisplay();
			this.UpdateContainedItemVisuals();
		}

		/// <summary>
		/// Renames item references held in the custom item's XML: the Name attribute of
		/// ReportItemReference elements and the text of OverflowName elements.
		/// </summary>
		private static void UpdateInnerXml(CustomReportItem customReportItem, string oldName, string newName)
		{
			var doc = new XmlDocument();
			doc.LoadXml(customReportItem.InnerXml);
			var reportItemReferenceElements = doc.GetElementsByTagName("ReportItemReference");

			foreach (XmlNode node in reportItemReferenceElements)
			{
				// Only the null collection is guarded; a ReportItemReference element with
				// attributes but no Name attribute makes the indexer return null.
				if (node.Attributes != null && node.Attributes["Name"].Value == oldName)
				{
					node.Attributes["Name"].Value = newName;
				}
			}

			var overflowNameElements = doc.GetElementsByTagName("OverflowName");

			foreach (XmlNode node in overflowNameElements)
			{
				if (node.InnerText == oldName)
				{
					node.InnerText = newName;
				}
			}
			// Round-trips through a stream so the saved document, including its declaration,
			// replaces InnerXml.
			using (var stream = new MemoryStream())
			{
				doc.Save(stream);
				stream.Position = 0;
				using (var sr = new StreamReader(stream))
				{
					customReportItem.InnerXml = sr.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Syncronize our internal componentlist with the components in the my container
		/// </summary>
		internal void UpdateContainedReportItemsDisplay()
		{
			// cache the current set of designers
			var existedDesigners = new List<ReportItemDesigner>(this._designersContainer.Components.Count);
			// Any non-designer component in the container is dropped, from both the controls and
			// the container. What remains becomes the candidate list for removal.
			foreach (IComponent c in this._designersContainer.Components)
			{
				var ctrl = c as System.Windows.Forms.Control;
				var rc = ctrl as ReportItemDesigner;
				if (rc != null)
				{
					existedDesigners.Add(rc);
				}
				else
				{
					if (ctrl != null && this._designer.Controls.Contains(ctrl))
					{
						this._designer.Controls.Remove(ctrl);
					}
					this._designersContainer.Remove(c);
				}
			}
			Action removeRedundantDesigners = () =>
			{
				//remove unused designers
				foreach (var designer in existedDesigners)
				{
					if (designer != null)
					{
						if (this._designer.Controls.Contains(designer))
						{
							this._designer.Controls.Remove(designer);
						}
					}
					this._designersContainer.Remove(designer);
				}
			};

			//collect designers
			var drf = this._designer.ReportItem.Site.GetService(typeof (IReportDesignerFactory)) as IReportDesignerFactory;
			if (drf == null)
			{
				removeRedundantDesigners();
				return;
			}

			foreach (ReportItem item in this._itemCollection)
			{
				if (item.Parent == null)
				{
					this.SetParentComponent(item);
				}
				// Getting the designer may rename the item, so the name is read before the call
				// and compared with the name afterwards.
				var oldItemName = item.Name;
				var rd = drf.GetDesigner(item) as ReportItemDesigner;
				if (rd != null)
				{
					var newItemName = rd.ReportItem.Name;
					if (newItemName != oldItemName && this._designer.ReportItem is CustomReportItem)
					{
						UpdateInnerXml((CustomReportItem)this._designer.ReportItem, oldItemName, newItemName);
					}
					// Designers still in use are removed from the candidate list; whatever remains
					// in it afterwards is torn down.
					if (existedDesigners.Contains(rd))
					{
						//it's time to remove it her
						existedDesigners.Remove(rd);
					}
					else
					{
						//add this new one
						this._designer.Controls.Add(rd);
						this._designersContainer.Add(rd);
					}
				}
			}
			removeRedundantDesigners();

			//keep components from the ComponentCollection (_itemCollection) ordered in 
			//the designer di collection the same way.
			this.AdjustChildIndices();
		}

		internal void AdjustChildIndices()
		{
			var list = new List<ReportItemDesigner>(this._designer.Controls.Count);
			for (var i = 0; i < this._designer.Controls.Count; i++)
			{
				var rd = this._designer.Controls[i] as ReportItemDesigner;
				if (rd != null)
				{
					if (rd.ReportItem != null)
					{
						list.Add(rd);
					}
				}
			}
			list.Sort(
				(a, b) =>
				{
					// Sorts by descending z-index, so the highest item gets child index 0 and is
					// drawn on top. Ties keep collection order.
					var result = b.ReportItem.ZIndex.CompareTo(a.ReportItem.ZIndex);
					if (result == 0)
					{
						result = this._itemCollection.IndexOf(a.ReportItem).CompareTo(this._itemCollection.IndexOf(b.ReportItem));
					}
					return result;
				});

			// reset designer di
			for (var i = 0; i < list.Count; i++)
			{
				this._designer.Controls.SetChildIndex(list[i], i);
			}
		}

		/// <summary>
		/// Updates all contained elements.
		/// Taking into account any changes in container
		/// such as moving or zooming.
		/// Assures:
		/// * anchors' locations;
		/// * contols' size and location;
		/// * control refresh
		/// </summary>
		internal void UpdateContainedItemVisuals()
		{
			var icd = this._designer as IReportItemCompositeDesigner;

			foreach (ReportItemDesigner rd in this._designersContainer.Components)
			{
				var size = rd.ConversionService.ToDisplaySize(rd.ComponentWidth, rd.ComponentHeight);
				rd.Size = size;

				// Composite designers place their own children; other children are placed from the
				// item's position converted to display units.
				if (icd != null && icd.Contains(rd))
				{
					Point tmpCP;
					rd.Location = icd.GetComponentPosition(rd.ReportItem, out tmpCP);
				}
				else
				{
					rd.Location = rd.ConversionService.ToDisplayPoint(rd.ComponentLeft, rd.ComponentTop);
				}
			}
		}

		internal bool EnsureBounds(DesignPoint location, DesignSize size)
		{
			var bottom = location.Top + size.Height;
			var right = location.Left + size.Width;

			// The container only grows, never shrinks. For a 2x3 container and an item at (1,1) of
			// size 2x1, the size becomes 3x3.
			if (this._designer.ComponentHeight < bottom || this._designer.ComponentWidth < right)
			{
				var height = this._designer.ComponentHeight < bottom ? bottom : this._designer.ComponentHeight;
				var width = this._designer.ComponentWidth < right ? right : this._designer.ComponentWidth;

				// Setting ComponentSize as a shadow property lets the designer handle the resize.
				this._designer.SetShadowProperty("ComponentSize", new DesignSize(width, height));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reports display-pixel bounds of the child controls, and an empty Rectangle when there
		/// are none. The -1 values are sentinels for "unset".
		/// </summary>
		internal Rectangle GetMinimailBounds()
		{
			if (this._designersContainer.Components.Count == 0)
			{
				return new Rectangle();
			}

			var x = -1;
			var y = -1;
			var right = -1;
			var bottom = -1;

			foreach (System.Windows.Forms.Control c in this._designersContainer.Components)
			{
				if (x < 0 || x > c.Left)
				{
					x = c.Left;
				}
				if (y < 0 || y > c.Top)
				{
					y = c.Top;
				}

				if (right < 0 || (c.Left + c.Width) > right)
				{
					right = c.Left + c.Width;
				}
				if (bottom < 0 || (c.Top + c.Height) > bottom)
				{
					bottom = c.Top + c.Height;
				}
			}
			return new Rectangle(x, y, right - x, bottom - y);
		}

		internal void GetMinimalBounds(out DesignPoint location, out DesignSize size)
		{
			Length minLeft = new Length();
			Length minTop = new Length();
			Length maxRight = new Length();
			Length maxBottom = new Length();
			foreach (ReportItem item in this._itemCollection)
			{
				// Negative width or height stretch the item toward the top and left. For Top 5 and
				// Height -2, top becomes 3 and bottom stays 5.
				var bottom = item.Top + Length.FromTwips(
					Math.Max(0.0f, item.Height.ToTwips()), item.Height.OriginalUnit);
				var right = item.Left + Length.FromTwips(
					Math.Max(0.0f, item.Width.ToTwips()), item.Width.OriginalUnit);
				var top = item.Top + Length.FromTwips(
					Math.Min(0.0f, item.Height.ToTwips()), item.Height.OriginalUnit);
				var left = item.Left + Length.FromTwips(
					Math.Min(0.0f, item.Width.ToTwips()), item.Width.OriginalUnit);
				if (minLeft.IsUndefined || minLeft > left)
				{
					minLeft = left;
				}
				if (minTop.IsUndefined || minTop > top)
				{
					minTop = top;
				}
				if (maxRight.IsUndefined || right > maxRight)
				{
					maxRight = right;
				}
				if (maxBottom.IsUndefined || bottom > maxBottom)
				{
					maxBottom = bottom;
				}
			}
			// With no items, all four lengths stay undefined, and that is what goes into location
			// and size.
			location = new DesignPoint(minLeft, minTop);
			size = new DesignSize(maxRight - minLeft, maxBottom - minTop);
		}
	}
}
