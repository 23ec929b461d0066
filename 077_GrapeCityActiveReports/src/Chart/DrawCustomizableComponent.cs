/*
 * Base for chart items that carry a name and raise a Disposed event when disposed. ToString shows
 * the name, falling back to the runtime type name when no name is set.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	public abstract class DrawCustomizableComponent : DrawCustomizableItem, INamedComponent, IDisposable
	{
		private string name;

		[LocalizedDescription("Description_Item_Name")]
		[DefaultValue(null)]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}


		private EventHandler disposedHandler;


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event EventHandler Disposed
		{
			add
			{
				this.disposedHandler = (EventHandler)Delegate.Combine(this.disposedHandler, value);
			}
			remove
			{
				this.disposedHandler = (EventHandler)Delegate.Remove(this.disposedHandler, value);
			}
		}

		/// <summary>
		/// Frees nothing itself: it only raises Disposed, sending this item and EventArgs.Empty to
		/// every subscriber.
		/// </summary>
		public virtual void Dispose()
		{
			if (this.disposedHandler != null)
			{
				this.disposedHandler(this, EventArgs.Empty);
			}
		}

		public override string ToString()
		{
			return name ?? GetType().Name;
		}

		protected DrawCustomizableComponent()
		{
		}
	}
}
