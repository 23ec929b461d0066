/*
 * Edits one map marker that may not exist yet. MarkerStyle reads a default when there is no
 * marker, and creates the MapMarker on its first write, raising MarkerCreated so the owner can
 * store it. After each write, the marker image's properties are removed and are added back only
 * when the style is Image.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal class MarkerDesigner : ItemDesignerBase, IItemDesigner<MapMarker>
	{
		public readonly PropertyDescriptor MarkerStyleProperty;

		public MarkerDesigner(MapMarker mapMarker)
		{
			Component = mapMarker;
			// The descriptor targets this designer rather than the MapMarker, so the null-aware
			// getter and setter below run instead of touching the model directly.
			MarkerStyleProperty = this.AddProperty(this, m => m.MarkerStyle);
			UpdateMarkerImageProperties();
		}

		public event Action<MapMarker> MarkerCreated;

		/// <summary>
		/// RefreshProperties.All makes the grid re-read the whole list after a change, which is
		/// needed because image properties appear or vanish with the style.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ExpressionBaseType(typeof(Extensibility.Rendering.Components.Map.MapMarkerStyle))]
		[DefaultValue(MapMarker.MarkerStyle.AutomaticSelection)]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MarkerStyle
		{
			get
			{
				// With no marker, the getter returns AutomaticSelection, matching DefaultValue. As
				// a result, a null component in the constructor never triggers creation, and
				// handlers attached after construction still get MarkerCreated.
				if (Component == null)
					return GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(MapMarker.MarkerStyle.AutomaticSelection.ToString());
				return Component.MapMarkerStyle;
			}
			set
			{
				// The marker must exist before assignment, and the refresh must come after it so
				// the comparison sees the new style.
				EnsureMarkerCreated();
				Component.MapMarkerStyle = value;
				UpdateMarkerImageProperties();
			}
		}

		private void EnsureMarkerCreated()
		{
			// MarkerCreated fires only when a marker is actually allocated here, never for one
			// passed in.
			if (Component != null) return;

			Component = new MapMarker();
			MarkerCreated?.Invoke(Component);
		}

		private void UpdateMarkerImageProperties()
		{
			if (Image != null)
			{
				// Old image descriptors are removed first so that re-selecting Image, or switching
				// away from it, leaves no stale or duplicate entries.
				foreach (var prop in Image.GetProperties())
				{
					RemoveProperty(prop.Name);

				}
				Image = null;

			}

			// Compares the expression's text with the enum name, using case-sensitive invariant
			// comparison; any other style, or a computed expression, ends here with no image
			// properties.
			if (MarkerStyle == null || !StringComparer.InvariantCulture.Equals(MarkerStyle.ToString(), Extensibility.Rendering.Components.Map.MapMarkerStyle.Image.ToString())) return;

			EnsureMarkerCreated();
			// An existing MapMarkerImage is reused, so image settings survive switching the style
			// away and back.
			Component.MapMarkerImage ??= new MapMarkerImage();

			Image = new MapMarkerImageDesigner(Component.MapMarkerImage);
			this.GrabProperties(Image);
		}

		public MapMarkerImageDesigner Image { get; private set; }

		public MapMarker Component { get; private set; }
	}
}
