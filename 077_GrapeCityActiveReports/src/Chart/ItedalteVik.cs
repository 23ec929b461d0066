/*
 * Named chart item that derives from Item directly, so it has no draw events or anti-aliasing
 * mode. Dispose only raises Disposed, and ToString returns the name or, when it is null, the
 * runtime type name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	public abstract class ItedalteVik : Item, INamedComponent, IDisposable
	{
		private string name;

		private EventHandler disposedHandler;

		public ItedalteVik()
		{
		}

		[DefaultValue(null)]
		[LocalizedDescription("Description_Item_Name")]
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

		public virtual void Dispose()
		{
			if (this.disposedHandler != null)
			{
				disposedHandler(this, EventArgs.Empty);
			}
		}

		public override string ToString()
		{
			if (name != null)
			{
				return name;
			}
			return GetType().Name;
		}
	}
}
