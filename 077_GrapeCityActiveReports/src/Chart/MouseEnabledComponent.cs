/*
 * Gives mouse-enabled chart items an optional name and a Disposed event. Dispose only raises that
 * event.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	public abstract class MouseEnabledComponent : MouseEnabledItem, INamedComponent, IDisposable
	{
		private string name;
		
		public MouseEnabledComponent()
		{
		}

		[
		DefaultValue(null),
		Internal.LocalizedDescription("Description_Item_Name")
		]
		public virtual string Name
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

		#region IDisposable

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event EventHandler Disposed;

		public virtual void Dispose()
		{
			if (Disposed != null)
				Disposed(this, EventArgs.Empty);
		}

		#endregion

		public override string ToString()
		{
			// If the name is null or empty, the text falls back to the runtime type name.
			if (name == null || name == string.Empty)
				return base.GetType().Name;
			else
				return name;
		}
	}
}
