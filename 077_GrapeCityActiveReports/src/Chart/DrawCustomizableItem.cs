/*
 * Base for chart items that turn into core drawable elements and expose their own PreDraw and
 * PostDraw events plus an anti-aliasing mode. GetCoreObject asks the subclass for a core element
 * through ToCoreObject. For a drawable element it then subscribes once to that element's draw
 * events, so they are raised again from this item. The anti-aliasing mode is stored here, marks
 * the item dirty when changed, and is copied onto a core element by ApplyAASettingsToCoreObject.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	public abstract class DrawCustomizableItem : Item, ICustomDrawer
	{
		/// <summary>
		/// Set once the first drawable core object has been hooked, and nothing here resets it.
		/// Core objects returned by later GetCoreObject calls are therefore not subscribed again.
		/// </summary>
		private bool customDrawingSet;

		private AntiAliasMode antiAliasMode;

		private CustomDrawEventHandler preDrawHandler;

		private CustomDrawEventHandler postDrawHandler;

		internal abstract ElementBase ToCoreObject(int generation);

		protected DrawCustomizableItem()
		{
		}

		protected DrawCustomizableItem(AntiAliasMode antiAliasMode)
		{
			AntiAliasMode = antiAliasMode;
		}

		[LocalizedDescription("Description_Item_AntiAliasMode")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(AntiAliasMode), "Auto")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AntiAliasMode AntiAliasMode
		{
			get
			{
				return antiAliasMode;
			}
			set
			{
				// Marking the item dirty spreads to every parent and raises Change, as Item's
				// IsDirty setter does.
				antiAliasMode = value;
				((IGraphItem)this).IsDirty = true;
			}
		}

		internal void ApplyAASettingsToCoreObject(DrawableElement coreObject)
		{
			coreObject.AAMode = AntiAliasMode;
		}

		/// <summary>
		/// Compares only the anti-aliasing mode; event handlers and the hook flag are ignored.
		/// </summary>
		protected bool AASettingsEqual(DrawCustomizableItem itemToCompare)
		{
			return antiAliasMode == itemToCompare.antiAliasMode;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event CustomDrawEventHandler PreDraw
		{
			add
			{
				this.preDrawHandler = (CustomDrawEventHandler)Delegate.Combine(this.preDrawHandler, value);
			}
			remove
			{
				this.preDrawHandler = (CustomDrawEventHandler)Delegate.Remove(this.preDrawHandler, value);
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event CustomDrawEventHandler PostDraw
		{
			add
			{
				this.postDrawHandler = (CustomDrawEventHandler)Delegate.Combine(this.postDrawHandler, value);
			}
			remove
			{
				this.postDrawHandler = (CustomDrawEventHandler)Delegate.Remove(this.postDrawHandler, value);
			}
		}

		internal virtual ElementBase GetCoreObject(int generation)
		{
			ElementBase obj = ToCoreObject(generation);
			DrawableElement drawableElement = obj as DrawableElement;
			if (drawableElement != null && !customDrawingSet)
			{
				PrepareCustomDrawings(drawableElement);
			}
			return obj;
		}

		internal void PrepareCustomDrawings(DrawableElement coreObject)
		{
			coreObject.PreDraw += core_PreDraw;
			coreObject.PostDraw += core_PostDraw;
			customDrawingSet = true;
		}

		/// <summary>
		/// Raises the core element's PreDraw again from this item with a new argument object; the
		/// core source and the renderer are not passed on.
		/// </summary>
		private void core_PreDraw(object source, ProjectionRenderer device)
		{
			if (this.preDrawHandler != null)
			{
				this.preDrawHandler(this, new CustomDrawEventArgs());
			}
		}

		private void core_PostDraw(object source, ProjectionRenderer device)
		{
			if (this.postDrawHandler != null)
			{
				this.postDrawHandler(this, new CustomDrawEventArgs());
			}
		}
	}
}
