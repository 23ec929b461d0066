/*
 * Presents a map sub-item's placement in the designer as either docked (Position and
 * DockOutsideViewport editable) or free (Left, Top and Unit editable). Docked is derived from
 * whether the item has a MapLocation. Setting it detaches or reattaches a cached MapLocation, so
 * coordinates entered earlier survive switching back and forth. UpdateStates makes whichever
 * property group does not apply read-only.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal sealed class MapLocationDesigner : ItemDesignerBase
    {
        public ShadowProperty DockOutsideViewportProperty { get; private set; }

        private readonly MapDockableSubItem _item;
        private MapLocation _location;
        private readonly Action<bool> UpdateStates;

        public MapLocationDesigner(MapDockableSubItem item)
        {
            _item = item;
            // The free-placement properties are bound to this cached object even while docked, so
            // one is created when the item has none.
            _location = _item.MapLocation ?? new MapLocation();
            var dockedGroup = new[]
            {
                AddProperty(item, m => m.Position),
                DockOutsideViewportProperty = AddProperty(item, m => m.DockOutsideViewport),
           };
            var unDockedGroup = new[]
            {
                AddProperty(_location, m => m.Left),
                AddProperty(_location, m => m.Top),
                AddProperty(_location, m => m.Unit),
            };
            AddProperty(this, m => m.Docked);
            UpdateStates = (docked) =>
            {
                foreach (var p in unDockedGroup)
                    p.SetReadonly(docked);
                foreach (var p in dockedGroup)
                    p.SetReadonly(!docked);
            };
            // The starting state follows the item's current MapLocation, matching the Docked
            // getter.
            UpdateStates(_item.MapLocation == null);
        }

        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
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
                        // Keeps the attached location before clearing it, so undocking later
                        // restores the same coordinates.
                        _location = _item.MapLocation;
                    }
                    _item.MapLocation = null;
                }
                else
                {
                    // Reattaches the cached object itself rather than a copy, so edits made
                    // through the Left, Top and Unit properties apply directly.
                    _item.MapLocation = _location;
                }
                UpdateStates(value);
            }
        }
    }
}
