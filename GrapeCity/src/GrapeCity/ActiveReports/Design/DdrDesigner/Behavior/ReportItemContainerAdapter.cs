/*
 * Keeps a report item designer's child report items in step with the child designer controls that
 * draw them. The Add, Insert and Delete members edit the shared ReportItemCollection, and some of
 * them first raise a layout-changing notification that can cancel the edit. The collection's
 * ItemAdded and ItemRemoved events fire even when the collection is changed directly, and the
 * handlers then report the change to the notification service and call UpdateVisuals.
 * UpdateVisuals rebuilds the set of child designers through the designer factory, orders them by
 * ZIndex, and then sizes and places them. All services are looked up through the container item's
 * site and cached on first success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.IO;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	using Action = System.Action;
	/// <summary>
	/// Subclasses can limit what is accepted by overriding the CanAccept overloads, adjust
	/// placement in FixLocationAndSize, and choose the parent in SetParentComponent. The base class
	/// accepts everything and leaves placement unchanged.
	/// </summary>
	public class ReportItemContainerAdapter : IDisposable
	{
		private ReportItemCollection _itemCollection = null;
		private readonly ReportItemDesigner _designer;
		/// <summary>
		/// Holds the child designer controls created for the items, apart from _designer.Controls.
		/// UpdateContainedReportItemsDisplay compares it with the collection to decide which
		/// designers to add or drop.
		/// </summary>
		private readonly IContainer _designersContainer;
		private bool _isDisposed;
		private IDesignerHost _host = null;
		private ICoreSelectionTrackService _selectionService = null;
		private BehaviorService _behaviorService = null;
		private CoreNotificationService _notificationService = null;
		private UndoService _undoService;
		/// <summary>
		/// Resolved lazily by EudService. While it is null, no layout events are raised and every
		/// change is allowed.
		/// </summary>
		GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService _eudService = null;

		public ReportItemContainerAdapter(ReportItemDesigner designer, ReportItemCollection itemCollection)
		{
			if (itemCollection == null)
			{
				throw new ArgumentNullException("itemCollection");
			}
			// The site is required because every service used here, including the designer
			// factory, is resolved through it.
			if (designer == null || designer.ReportItem == null || designer.ReportItem.Site == null)
			{
				throw new ArgumentException("Invalid designer", "designer");
			}
			_itemCollection = itemCollection;
			_designer = designer;
			_designersContainer = new System.ComponentModel.Container();
			_isDisposed = false;
			// Handlers are attached first so that later collection changes rebuild the visuals.
			// Items that are already present raise no ItemAdded, so they are displayed once here.
			AttachEvents();
			if (_itemCollection.Count > 0)
			{
				UpdateVisuals();
			}
		}

		internal ReportItemCollection ReportItems
		{
			get { return _itemCollection; }
		}

		/// <summary>
		/// Checks run in order: null is rejected, then navigators of the ReportData category, then
		/// ReportItem and Type values are passed to the virtual overloads, then ReportItem
		/// navigators are tested by their ObjectType. Other navigators pass only if they carry a
		/// GlyphCollection in which every glyph has a component that CanAccept accepts, so an empty
		/// collection passes and a glyph with a null component fails the whole drop. Anything else
		/// is rejected.
		/// </summary>
		public bool CanAccept(object data)
		{
			if (data == null)
				return new CompositionCapabilities(false);

			DataObjectNavigator navigator = data as DataObjectNavigator;

			if (navigator is DataObjectNavigator)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					return new CompositionCapabilities(false);
			}

			if (data is ReportItem)
				return new CompositionCapabilities(CanAccept(data as ReportItem));

			if (data is Type)
				return new CompositionCapabilities(CanAccept(data as Type));

			if (navigator is DataObjectNavigator)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					return new CompositionCapabilities(CanAccept(navigator.ObjectType));
				}
				else
				{
					GlyphCollection glyphs = navigator.GetObject() as GlyphCollection;
					if (glyphs != null)
					{
						foreach (Glyph glyph in glyphs)
						{
							if (glyph.Component == null || !CanAccept(glyph.Component))
								return new CompositionCapabilities(false);
						}
						return new CompositionCapabilities(true);
					}
				}

			}

			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Keeps the item's current size, applies no defaults, and goes through the private Add
		/// with its acceptance, veto and selection steps.
		/// </summary>
		internal bool Add(ReportItem item, DesignPoint position)
		{
			return Add(item, position, new DesignSize(item.Width, item.Height), false);
		}

		/// <summary>
		/// Creates the item through the host, then places it with defaults applied. It returns null
		/// if the item can't be created or if the private Add rejects it. When size is
		/// DesignSize.Empty, the item designer's preferred size is used, capped at the container's
		/// maximal size.
		/// </summary>
		public ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
		{
			if (Host == null)
			{
				throw new InvalidOperationException("Invalid IDesignerHost");
			}

			ReportItem item = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.CreateReportItem(Host, reportItemType);
			if (item == null) return null;
			if (Add(item, location, size, true))
				return item;
			else return null;
		}

		/// <summary>
		/// Hook that lets subclasses move or resize an item before its bounds are written. The base
		/// does nothing.
		/// </summary>
		internal virtual void FixLocationAndSize(ref DesignPoint position_, ref DesignSize size_, ReportItem reportItem_)
		{
		}

		/// <summary>
		/// Appends with the next ZIndex and returns false if the item is already present. Unlike
		/// the private Add, it skips CanAccept, layout events and selection.
		/// </summary>
		public bool Add(ReportItem item)
		{
			return Insert(item, null);
		}

		/// <summary>
		/// With no zIndex, the item receives the next ZIndex and goes to the end. With a zIndex,
		/// the item's own ZIndex is left unchanged, and it is placed after the leading run of items
		/// whose ZIndex is lower. For ZIndex 1, 3, 5 and zIndex 4, the run counts 2, so the item
		/// lands between 3 and 5.
		/// </summary>
		internal bool Insert(ReportItem item, int? zIndex)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (_itemCollection.Contains(item))
				return false;

			if (!zIndex.HasValue)
			{
				int nextZindex;
				if ((nextZindex = GetNextZindex()) > 0)
				{
					item.ZIndex = nextZindex;
				}

				_itemCollection.Add(item);
			}
			else
			{
				var index = _itemCollection.TakeWhile(i => i.ZIndex < zIndex).Count();
				_itemCollection.Insert(index, item);
			}
			return true;
		}

		/// <summary>
		/// Returns false if the item isn't present, if no container designer can be found, or if
		/// the layout change is vetoed. The container comes from the item designer's Parent, or
		/// else from the designer of item.Parent.
		/// </summary>
		public bool Delete(ReportItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (!_itemCollection.Contains(item)) return false;

			ReportItemDesigner itemDesigner = Host.GetDesigner(item) as ReportItemDesigner;
			ReportComponentDesigner itemContainer = null;

			if (itemDesigner == null || (itemContainer = itemDesigner.Parent) == null)
			{
				if (item.Parent != null)
					itemContainer = Host.GetDesigner(item.Parent) as ReportItemDesigner;

				if (itemContainer == null) return false;
			}

			if (!RaiseLayoutChanging(LayoutChangeType.ControlDelete, item.Name, null)) return false;

			// The outline is read before the item is removed from the collection.
			Rectangle itemRect = BehaviorService == null ? new Rectangle() : BehaviorService.GetAllGlyphsOutline(itemDesigner);
			int index = _itemCollection.IndexOf(item);

			_itemCollection.Remove(item);

			RaiseLayoutChanged(LayoutChangeType.ControlDelete);

			if (BehaviorService != null)
			{
				// The repaint area covers the item's glyphs and the container's clip bounds, grown
				// by the selection frame size.
				itemRect = Rectangle.Union(itemRect, itemContainer.ControlGlyph.ClipBounds);
				itemRect.Inflate(ControlBodyGlyph.SelectionFrameSize);
				BehaviorService.Invalidate(itemRect);
			}

			// Selection moves to the item that now sits at the removed position, or to the last
			// item. With three items, removing index 2 gives Min(2, 1) = 1, so the new last item
			// is selected, but only if it is an active item.
			index = Math.Min(index, _itemCollection.Count - 1);
			ReportItem selectedItem = _itemCollection.Count > 0 ? _itemCollection[index] : null;

			if (SelectionService != null && selectedItem != null
				&& GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsActiveItem(selectedItem))
				SelectionService.SetSelectedComponents(new object[] { selectedItem }, SelectionTypes.Replace);

			return true;
		}

		GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService EudService
		{
			get { return _eudService ?? (_eudService = Host.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService); }
		}

		/// <summary>
		/// The order matters: acceptance, veto through _designer, item designer lookup, default
		/// size, subclass fix-up, bounds, ZIndex, defaults, append, layout changed, select,
		/// repaint. The append fires ItemAdded, which may grow the container and rebuilds the
		/// visuals before LayoutChanged is raised.
		/// </summary>
		private bool Add(ReportItem item, DesignPoint position, DesignSize size, bool applyDefaults = false)
		{
			if (!CanAccept(item))
			{
				return false;
			}

			if (!_designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item, null)) return false;
			ReportItemDesigner itemDesigner = Host.GetDesigner(item) as ReportItemDesigner;
			if (itemDesigner == null) return false;

			if (size == DesignSize.Empty)
			{
				size = itemDesigner.GetPreferableComponentSize();
				size = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.RestrictAtMaxSize(size, _designer.MaximalSize);
			}

			FixLocationAndSize(ref position, ref size, item);

			item.Left = position.Left;
			item.Top = position.Top;
			item.Width = size.Width;
			item.Height = size.Height;

			int nextZindex;
			if ((nextZindex = GetNextZindex()) > 0)
			{
				item.ZIndex = nextZindex;
			}

			// Defaults are applied after the bounds are written and before the item enters the
			// collection, so the ItemAdded handlers see an initialized item.
			if (applyDefaults) itemDesigner.InitializeComponentDefaults();

			_itemCollection.Add(item);
			_designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);

			itemDesigner.Select();
			if (SelectionService != null)
			{
				SelectionService.SetSelectedComponents(new IComponent[] { item }, SelectionTypes.Replace);
			}

			if (BehaviorService != null)
			{
				BehaviorService.Invalidate(itemDesigner.ControlGlyph.ClipBounds);
			}
			return true;
		}

		/// <summary>
		/// allowed starts true, and only the service can clear it through the ref argument. Without
		/// a service, every change passes.
		/// </summary>
		private bool RaiseLayoutChanging(LayoutChangeType type_, string name_, object value_)
		{

			bool allowed = true;
			if (EudService != null) EudService.OnLayoutChanging(type_, SelectionType.Control, name_, value_, null, string.Empty, string.Empty, ref allowed);

			return allowed;
		}

		private void RaiseLayoutChanged(LayoutChangeType type_)
		{
			if (EudService != null) EudService.OnLayoutChanged(type_);
		}

		public bool Contains(ReportItem item)
		{
			return _itemCollection.Contains(item);
		}

		protected ReportItemDesigner Designer
		{
			get { return _designer; }
		}

		/// <summary>
		/// Returns one more than the highest ZIndex, with 1 as the minimum and null entries
		/// skipped. ZIndex values 0, 4, 2 give 5, and an empty collection or all-negative values
		/// give 1.
		/// </summary>
		private int GetNextZindex()
		{
			int result = 1;
			for (int i = 0; i < _itemCollection.Count; i++)
			{
				if (_itemCollection[i] != null && _itemCollection[i].ZIndex >= result)
				{
					result = _itemCollection[i].ZIndex + 1;
				}
			}
			return result;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Repeat calls do nothing. Handlers are always detached. With true, the designer's child
		/// controls are disposed and each item is destroyed recursively through the host, as long
		/// as the site and host still exist.
		/// </summary>
		public void Dispose(bool destroyAllObjects)
		{
			if (_isDisposed) return;
			DetachEvents();

			if (destroyAllObjects)
			{
				foreach (Control designer in _designer.Controls)
				{
					designer.Dispose();
				}

				if (_designer.ReportItem.Site != null && Host != null)
				{
					foreach (ReportItem item in _itemCollection)
					{
						GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.DestroyRecursively(Host, item,
							GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetFplDesigner(_designer), true);
					}
				}
			}
			_isDisposed = true;
		}
		#endregion

		/// <summary>
		/// Sets the parent only when the container's report item implements
		/// IReportComponentContainer. It is called for items whose Parent is null during the
		/// display update.
		/// </summary>
		protected virtual void SetParentComponent(ReportItem child_)
		{
			if (child_ != null)
			{
				if (_designer != null)
				{
					if (_designer.ReportItem is IReportComponentContainer)
					{
						child_.Parent = (IReportComponentContainer)_designer.ReportItem;
					}
				}
			}
		}

		/// <summary>
		/// Because ?? only stores a non-null result, a failed lookup is retried on the next read.
		/// The same holds for the other service properties.
		/// </summary>
		protected IDesignerHost Host
		{
			get
			{
				return _host ?? (_host = _designer.ReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost);
			}
		}

		protected ICoreSelectionTrackService SelectionService
		{
			get
			{
				return _selectionService ??
						(_selectionService = _designer.ReportItem.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);
			}
		}

		protected BehaviorService BehaviorService
		{
			get
			{
				return _behaviorService ??
						(_behaviorService = _designer.ReportItem.Site.GetService(typeof(BehaviorService)) as BehaviorService);
			}
		}
		private CoreNotificationService NotificationService
		{
			get
			{
				return _notificationService ??
						(_notificationService = _designer.ReportItem.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService);
			}
		}

		protected virtual bool CanAccept(ReportItem reportItem)
		{
			return true;
		}

		protected virtual bool CanAccept(Type componentType)
		{
			return true;
		}

		#region Events handling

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

		/// <summary>
		/// While the host is loading, the container is not grown, so its size stays as loaded.
		/// Otherwise it is enlarged to fit the new item. A CustomReportItem container also becomes
		/// the new item's Parent before the notification and rebuild.
		/// </summary>
		private void ItemAddedHandler(object sender, ReportItemCollectionEventArgs args)
		{
			if (!Host.Loading)
			{
				if (args != null && args.Value != null)
					EnsureBounds(new DesignPoint(args.Value.Left, args.Value.Top), new DesignSize(args.Value.Width, args.Value.Height));
			}

			if (args != null && args.Value != null)
			{
				var item = _designer.ReportItem as CustomReportItem;
				if (item != null) args.Value.Parent = item;
				NotificationService.OnComponentAdded(_designer.ReportItem, args.Value);
			}
			UpdateVisuals();
		}

		private void ItemRemovedHandler(object sender, ReportItemCollectionEventArgs args)
		{
			NotificationService.OnComponentRemoved(_designer.ReportItem, args.Value);
			UpdateVisuals();
		}

		#endregion

		internal void UpdateVisuals()
		{
			UpdateContainedReportItemsDisplay();
			UpdateContainedItemVisuals();
		}

		/// <summary>
		/// Renames references from oldName to newName in the custom item's InnerXml. It changes the
		/// Name attribute of ReportItemReference elements and the text of OverflowName elements. A
		/// null XmlResolver stops external resources from being resolved during parsing.
		/// </summary>
		private static void UpdateInnerXml(CustomReportItem customReportItem, string oldName, string newName)
		{
			var doc = new XmlDocument { XmlResolver = null };
			doc.LoadXml(customReportItem.InnerXml);
			foreach (XmlNode reportItemReference in doc.GetElementsByTagName("ReportItemReference"))
			{
				if (reportItemReference.Attributes != null && reportItemReference.Attributes["Name"].Value == oldName)
				{
					reportItemReference.Attributes["Name"].Value = newName;
				}
			}
			foreach (XmlNode overflow in doc.GetElementsByTagName("OverflowName"))
			{
				if (overflow.InnerText == oldName)
				{
					overflow.InnerText = newName;
				}
			}
			using (var ms = new MemoryStream())
			{
				doc.Save(ms);
				ms.Position = 0;
				using (var r = new StreamReader(ms))
				{
					customReportItem.InnerXml = r.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// The first pass drops any non-ReportItemDesigner component from the container and from
		/// Controls, and collects the existing designers. Each item then gets its designer from the
		/// factory. Designers already present are kept by taking them off the list, and new ones
		/// are added to Controls and the container. Whatever remains on the list has no matching
		/// item and is removed by cleanUp.
		/// </summary>
		internal void UpdateContainedReportItemsDisplay()
		{
			List<ReportItemDesigner> existedDesigners = new List<ReportItemDesigner>(_designersContainer.Components.Count);
			foreach (IComponent componentDesignerObject in _designersContainer.Components)
			{
				Control controlObject = componentDesignerObject as Control;
				ReportItemDesigner controlObjectItemDesigner = controlObject as ReportItemDesigner;

				if (controlObjectItemDesigner != null)
				{
					existedDesigners.Add(controlObjectItemDesigner);
				}
				else
				{
					if (controlObject != null && _designer.Controls.Contains(controlObject))
					{
						_designer.Controls.Remove(controlObject);
					}
					_designersContainer.Remove(componentDesignerObject);
				}
			}

			// Runs only after matching designers have been taken off the list, or on its own when
			// there is no factory, in which case every existing designer is removed.
			var cleanUp = new Action(() =>
			{
				foreach (var s in existedDesigners)
				{
					if (s == null)
						continue;

					if (_designer.Controls.Contains(s))
					{
						_designer.Controls.Remove(s);
					}

					_designersContainer.Remove(s);
				}
			});

			var designerFactory = _designer.ReportItem.Site.GetService(typeof(IReportDesignerFactory)) as IReportDesignerFactory;

			if (designerFactory == null)
			{
				cleanUp();
				return;
			}

			foreach (var itemReportCompositeDesignerObject in _itemCollection)
			{
				if (itemReportCompositeDesignerObject.Parent == null)
				{
					SetParentComponent(itemReportCompositeDesignerObject);
				}

				string name = itemReportCompositeDesignerObject.Name;

				ReportItemDesigner itemDesigner = designerFactory.GetDesigner(itemReportCompositeDesignerObject) as ReportItemDesigner;
				if (itemDesigner != null)
				{
					var itemName = itemDesigner.ReportItem.Name;
					// Runs when the name of the designer's report item differs from the name read
					// before the factory call, so the custom container's XML references follow the
					// new name.
					if (itemName != name && _designer.ReportItem is CustomReportItem)
					{
						UpdateInnerXml((CustomReportItem)_designer.ReportItem, name, itemName);
					}

					if (existedDesigners.Contains(itemDesigner))
					{
						existedDesigners.Remove(itemDesigner);
					}
					else
					{
						_designer.Controls.Add(itemDesigner);
						_designersContainer.Add(itemDesigner);
					}
				}

			}

			cleanUp();
			// Called last so that newly added designers are included in the ordering.
			AdjustChildIndices();
		}
		/// Creates new list according to Z-order and re-ordering all report items 
		/// Description: if ReportItem has bigger Z-index index than prior one - then it should be located closer to the begin of the list of child elements
		/// If two elements have same Z index - then prior is the one that comes first in the underlying item collection

		internal void AdjustChildIndices()
		{
			// Only ReportItemDesigner children with a report item are reordered. Other child
			// controls end up after them.
			List<ReportItemDesigner> sortedControl = new List<ReportItemDesigner>(_designer.Controls.Count);
			for (int i = 0; i < _designer.Controls.Count; i++)
			{
				ReportItemDesigner childControl = _designer.Controls[i] as ReportItemDesigner;
				if (childControl != null)
				{
					if (childControl.ReportItem != null)
					{
						sortedControl.Add(childControl);
					}
				}
			}

			// Sorts by higher ZIndex first and breaks ties by collection position. In WinForms,
			// child index 0 is frontmost. A(Z=1, index 0), B(Z=3, index 1) and C(Z=1, index 2)
			// sort to B, A, C, so B is drawn on top.
			sortedControl.Sort((a, b) =>
			{
				if (b == null && a == null)
				{
					return 0;
				}
				else
				{
					if (b != null && a != null)
					{
						int result = b.ReportItem.ZIndex.CompareTo(a.ReportItem.ZIndex);

						if (result != 0)
						{
							return result;
						}
						else
						{
							return _itemCollection.IndexOf(a.ReportItem).CompareTo(_itemCollection.IndexOf(b.ReportItem));
						}
					}
					else
					{
						if (a != null)
						{
							return 1;

						}
						else
						{
							return -1;
						}

					}
				}
			});

			int i1 = 0;
			while (i1 < sortedControl.Count)
			{
				_designer.Controls.SetChildIndex(sortedControl[i1], i1);
				i1++;
			}
		}

		internal void UpdateContainedItemVisuals()
		{
			IReportItemCompositeDesigner compDesigner = _designer as IReportItemCompositeDesigner;

			// The cast to ReportItemDesigner relies on UpdateContainedReportItemsDisplay having
			// removed other components first, which is the order UpdateVisuals uses.
			foreach (ReportItemDesigner itemDesignerObject in _designersContainer.Components)
			{
				Size reportItemSize = itemDesignerObject.ConversionService.ToDisplaySize(
					itemDesignerObject.ComponentWidth, itemDesignerObject.ComponentHeight);

				itemDesignerObject.Size = reportItemSize;

				// Composite containers decide their children's positions. Other children are
				// placed by converting their component coordinates to display units.
				if (compDesigner != null && compDesigner.Contains(itemDesignerObject))
				{
					Point p1;
					itemDesignerObject.Location = compDesigner.GetComponentPosition(itemDesignerObject.ReportItem, out p1);
				}
				else
				{
					itemDesignerObject.Location = itemDesignerObject.ConversionService.ToDisplayPoint(
						itemDesignerObject.ComponentLeft, itemDesignerObject.ComponentTop);
				}
			}
		}

		/// <summary>
		/// Grows the container's ComponentSize to cover the item's bottom-right corner, never
		/// shrinks it, and returns whether it grew. For a 2in x 1in container and an item at
		/// (1.5in, 0.5in) sized 1in x 0.25in, right is 2.5in and bottom is 0.75in, so the size
		/// becomes 2.5in x 1in.
		/// </summary>
		internal bool EnsureBounds(DesignPoint position, DesignSize size)
		{
			Length bottom = position.Top + size.Height;
			Length right = position.Left + size.Width;
			if (_designer.ComponentHeight < bottom || _designer.ComponentWidth < right)
			{
				Length h = _designer.ComponentHeight < bottom ? bottom : _designer.ComponentHeight;
				Length w = _designer.ComponentWidth < right ? right : _designer.ComponentWidth;

				_designer.SetShadowProperty("ComponentSize", new DesignSize(w, h));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the display-pixel rectangle enclosing all child designer controls, or an empty
		/// rectangle when there are none. -1 marks a side not yet set. Controls at (10, 20, 30x40)
		/// and (50, 5, 10x10) give Rectangle(10, 5, 50, 55).
		/// </summary>
		internal Rectangle GetMinimailBounds()
		{
			if (_designersContainer.Components.Count == 0)
			{
				return new Rectangle();
			}
			int left = -1;
			int top = -1;
			int right = -1;
			int bottom = -1;
			foreach (Control c in _designersContainer.Components)
			{
				if (left < 0 || left > c.Left)
				{
					left = c.Left;
				}
				if (top < 0 || top > c.Top)
				{
					top = c.Top;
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
			return new Rectangle(left, top, right - left, bottom - top);
		}

		// Returns real bounds of the report items: their Height or Width can be negative
		internal void GetMinimalBounds(out DesignPoint position, out DesignSize size)
		{
			// Each side is taken from the first item while it is still undefined.
			Length left = new Length();
			Length right = new Length();
			Length top = new Length();
			Length bottom = new Length();

			foreach (ReportItem item in _itemCollection)
			{
				// A negative height extends the item upward. With Top 1in and Height -0.5in, the
				// item's top is 0.5in and its bottom is 1in. Widths work the same way, and each
				// Length keeps the unit of the item's size.
				Length itemBottom = item.Top + Length.FromTwips(Math.Max(0f, item.Height.ToTwips()), item.Height.OriginalUnit);
				Length itemRight = item.Left + Length.FromTwips(Math.Max(0f, item.Width.ToTwips()), item.Width.OriginalUnit);

				Length itemTop = item.Top + Length.FromTwips(Math.Min(0f, item.Height.ToTwips()), item.Height.OriginalUnit);
				Length itemLeft = item.Left + Length.FromTwips(Math.Min(0f, item.Width.ToTwips()), item.Width.OriginalUnit);

				if (left.IsUndefined || left > itemLeft) left = itemLeft;
				if (top.IsUndefined || top > itemTop) top = itemTop;
				if (right.IsUndefined || itemRight > right) right = itemRight;
				if (bottom.IsUndefined || itemBottom > bottom) bottom = itemBottom;
			}
			position = new DesignPoint(left, top);
			size = new DesignSize(right - left, bottom - top);
		}
	}
}
