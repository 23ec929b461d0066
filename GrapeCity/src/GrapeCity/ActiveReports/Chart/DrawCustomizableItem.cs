/*
 * Connects a chart item's drawing to user handlers. A subclass builds a drawing element through
 * CreateDrawElement, and GetDrawElement hooks that element's BeforeRender and AfterRender so they
 * raise this item's PreDraw and PostDraw. GetDrawElement subscribes only while customDrawingSet is
 * false, so it hooks at most one element. Changing AntiAliasMode marks the item dirty, and
 * ApplyAntiAliasMode copies the mode onto a render element.
 */
using System;
using System.ComponentModel;

using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;

using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Serves as an extendable item, which allows drawing customization via PreDraw and
	/// PostDraw methods.
	/// </summary>
	[Serializable]
	public abstract class DrawCustomizableItem : Item, ICustomDrawer
	{
		/// <summary>
		/// Set by SubscribeCustomDraw; once it is true, GetDrawElement returns new elements without
		/// subscribing them.
		/// </summary>
		private bool customDrawingSet = false;
		private AntiAliasMode antiAliasMode;
		private CustomDrawEventHandler mPreDraw;
		private CustomDrawEventHandler mPostDraw;

		/// <summary>
		/// Implemented by subclasses to build the element for a given id; GetDrawElement passes its
		/// hash argument straight through.
		/// </summary>
		internal abstract ElementBase CreateDrawElement(int eventID);

		protected DrawCustomizableItem()
		{
		}

		protected DrawCustomizableItem(AntiAliasMode antiAliasMode)
		{
			// Goes through the property setter rather than the field, so an item built with a mode
			// starts out dirty.
			AntiAliasMode = antiAliasMode;
		}

		/// <summary>
		/// Gets or sets whether antialiasing is on when item is drawn.
		/// </summary>
		[LocalizedDescription("Description_Item_AntiAliasMode")]
		[DefaultValue(typeof(AntiAliasMode), "Auto"), RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AntiAliasMode AntiAliasMode
		{
			get { return antiAliasMode; }
			set
			{
				// Setting true always runs the virtual IsDirty setter, which also dirties every
				// parent and raises Change.
				antiAliasMode = value;
				((IGraphItem)this).IsDirty = true;
			}
		}

		internal void ApplyAntiAliasMode(RenderElementBase e)
		{
			// Only copies the mode; it does not hook the element's render events.
			e.AntiAlias = this.AntiAliasMode;
		}

		/// <summary>
		/// Compares appearance-related properties from the item specified
		/// with the current one.
		/// </summary>
		/// <param name="itemToCompare"></param>
		/// <returns>true if the settings are equal</returns>
		protected bool AASettingsEqual(DrawCustomizableItem itemToCompare)
		{
			// Compares the anti-alias mode only, reading the other item's private field directly;
			// a null argument throws.
			return antiAliasMode == itemToCompare.antiAliasMode;
		}

		#region ICustomDrawer Members
		/// <summary>
		/// Occurs before item is drawn.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event CustomDrawEventHandler PreDraw
		{
			add
			{
				CustomDrawEventHandler currentHandler;
				CustomDrawEventHandler priorHandler;
				do
				{
					// The new delegate is stored only if mPreDraw still holds the value read;
					// otherwise the loop retries.
					currentHandler = mPreDraw;
					CustomDrawEventHandler newHandler = (CustomDrawEventHandler)Delegate.Combine(currentHandler, value);
					priorHandler = System.Threading.Interlocked.CompareExchange(ref mPreDraw, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
			remove
			{
				CustomDrawEventHandler currentHandler;
				CustomDrawEventHandler priorHandler;
				do
				{
					currentHandler = mPreDraw;
					CustomDrawEventHandler newHandler = (CustomDrawEventHandler)Delegate.Remove(currentHandler, value);
					priorHandler = System.Threading.Interlocked.CompareExchange(ref mPreDraw, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
		}

		/// <summary>
		/// Occurs after item is drawn.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event CustomDrawEventHandler PostDraw
		{
			add
			{
				CustomDrawEventHandler currentHandler;
				CustomDrawEventHandler priorHandler;
				do
				{
					currentHandler = mPostDraw;
					CustomDrawEventHandler newHandler = (CustomDrawEventHandler)Delegate.Combine(currentHandler, value);
					priorHandler = System.Threading.Interlocked.CompareExchange(ref mPostDraw, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
			remove
			{
				CustomDrawEventHandler currentHandler;
				CustomDrawEventHandler priorHandler;
				do
				{
					currentHandler = mPostDraw;
					CustomDrawEventHandler newHandler = (CustomDrawEventHandler)Delegate.Remove(currentHandler, value);
					priorHandler = System.Threading.Interlocked.CompareExchange(ref mPostDraw, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
		}
		#endregion

		internal virtual ElementBase GetDrawElement(int hash)
		{
			// Non-render elements are returned unchanged. A render element is hooked only if no
			// earlier element has been hooked.
			ElementBase res = CreateDrawElement(hash);
			if (res is RenderElementBase && !this.customDrawingSet)
			{
				this.SubscribeCustomDraw((RenderElementBase)res);
			}
			return res;
		}

		internal void SubscribeCustomDraw(RenderElementBase sda)
		{
			// Both handlers ignore the render state argument and raise the item's own events with
			// this item as sender.
			sda.BeforeRender += this.PreDrawHandler;
			sda.AfterRender += this.PostDrawHandler;
			customDrawingSet = true;
		}

		private void PreDrawHandler(object sender, GraphicsStateBase args)
		{
			// Each raise passes a new CustomDrawEventArgs built with no arguments, so the drawing
			// element is not passed on.
			if (mPreDraw != null) mPreDraw(this, new CustomDrawEventArgs());
		}

		private void PostDrawHandler(object sender, GraphicsStateBase args)
		{
			if (mPostDraw != null) mPostDraw(this, new CustomDrawEventArgs());
		}
	}
}
