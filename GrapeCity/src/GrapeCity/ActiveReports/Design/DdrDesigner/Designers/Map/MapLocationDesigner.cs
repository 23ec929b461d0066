/*
 * Exposes where a dockable map sub-item sits as designer properties. It switches between docked
 * placement (Position, DockOutsideViewport) and an explicit Left/Top/Unit location. Docked means
 * the item has no MapLocation. Docking stores the location object and clears it, and undocking
 * puts the stored object back. UpdateStates makes the group that does not apply read-only.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class MapLocationDesigner : ItemDesignerBase
	{
		private readonly MapDockableSubItem _item;

		/// <summary>
		/// Held while the item is docked; the Left, Top and Unit properties are bound to this
		/// object, so it is the instance reattached on undock.
		/// </summary>
		private MapLocation _location;

		private readonly Action<bool> UpdateStates;

		public ShadowProperty DockOutsideViewportProperty { get; private set; }

		[DefaultValue(true)]
		public bool Docked
		{
			get
			{
				return _item.MapLocation == null;
			}
			set
			{
				if (value)
				{
					if (_item.MapLocation != null)
					{
						// Keeping the current location before clearing it lets a later undock
						// restore the same object with its values.
						_location = _item.MapLocation;
					}
					_item.MapLocation = null;
				}
				else
				{
					_item.MapLocation = _location;
				}
				UpdateStates(value);
			}
		}

		public MapLocationDesigner(MapDockableSubItem item)
		{
			_item = item;
			_location = _item.MapLocation ?? new MapLocation();
			ShadowProperty[] dockedGroup = new ShadowProperty[2]
			{
				AddProperty(item, (MapDockableSubItem m) => m.Position),
				DockOutsideViewportProperty = AddProperty(item, (MapDockableSubItem m) => m.DockOutsideViewport)
			};
			ShadowProperty[] unDockedGroup = new ShadowProperty[3]
			{
				AddProperty(_location, (MapLocation m) => m.Left),
				AddProperty(_location, (MapLocation m) => m.Top),
				AddProperty(_location, (MapLocation m) => m.Unit)
			};
			// Docked makes Left/Top/Unit read-only; undocked makes Position and
			// DockOutsideViewport read-only.
			UpdateStates = delegate(bool isDocked)
			{
				ShadowProperty[] array = unDockedGroup;
				foreach (ShadowProperty element in array)
				{
					element.SetReadonly(isDocked);
				}
				array = dockedGroup;
				foreach (ShadowProperty element2 in array)
				{
					element2.SetReadonly(!isDocked);
				}
			};
			AddProperty(this, (MapLocationDesigner m) => m.Docked);
			// Applies the read-only state that matches the item's placement when the designer is
			// created.
			UpdateStates(_item.MapLocation == null);
		}
	}
}
