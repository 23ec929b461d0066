/*
 * Exposes a map marker's style as a design-time property and creates the marker only when a style
 * is first set, announcing it through MarkerCreated so the owner can store it. Whenever the style
 * changes, any image properties shown earlier are removed. If the style then reads as Image, an
 * image designer is built and its properties are shown on this designer. MapMarkerImageDesigner
 * registers the marker image's own properties.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal class MarkerDesigner : ItemDesignerBase, IItemDesigner<MapMarker>
	{
		public readonly PropertyDescriptor MarkerStyleProperty;
		/// <summary>
		/// Backing delegate for MarkerCreated; it is invoked only from EnsureMarkerCreated.
		/// </summary>
		private Action<MapMarker> markerCreated;

		public MarkerDesigner(MapMarker marker)
		{
			Component = marker;
			MarkerStyleProperty = this.AddProperty(this, m => m.MarkerStyle);
			// Shows image properties at once when an existing marker already uses the Image style;
			// with no marker the getter falls back to None.
			UpdateMarkerImageProperties();
		}

		public event Action<MapMarker> MarkerCreated
		{
			add => markerCreated += value;
			remove => markerCreated -= value;
		}

		[RefreshProperties(RefreshProperties.All)]
		[Rdl.ExpressionBaseType(typeof(MapMarkerStyle))]
		[DefaultValue(MapMarker.MarkerStyle.None)]
		public ExpressionInfo MarkerStyle
		{
			// With no marker the grid still gets a value, the None style, and nothing is created
			// just by reading.
			get => Component == null
				? ExpressionInfo.FromString(MapMarker.MarkerStyle.None.ToString())
				: Component.MapMarkerStyle;
			set
			{
				// Ensures there is a marker to assign to; subscribers get the new marker before
				// its style is set.
				EnsureMarkerCreated();
				Component.MapMarkerStyle = value;
				UpdateMarkerImageProperties();
			}
		}

		private void EnsureMarkerCreated()
		{
			if (Component != null)
				return;

			Component = new MapMarker();
			markerCreated?.Invoke(Component);
		}

		private void UpdateMarkerImageProperties()
		{
			// Drops the image properties grabbed last time, by name, so stale entries never
			// survive a style change.
			if (Image != null)
			{
				foreach (PropertyDescriptor prop in Image.GetProperties())
					RemoveProperty(prop.Name);

				Image = null;
			}

			// The string form is compared, so "Image" continues while "Circle" or any expression
			// text returns with no image properties shown.
			if (MarkerStyle == null || !StringComparer.InvariantCulture.Equals(MarkerStyle.ToString(), MapMarkerStyle.Image.ToString()))
				return;

			EnsureMarkerCreated();

			// Gives the image designer an object to edit when the marker has no image yet.
			if (Component.MapMarkerImage == null)
				Component.MapMarkerImage = new MapMarkerImage();

			Image = new MapMarkerImageDesigner(Component.MapMarkerImage);
			this.GrabProperties(Image);
		}

		public MapMarkerImageDesigner Image { get; private set; }

		public MapMarker Component { get; private set; }
	}

	internal class MapMarkerImageDesigner : ItemDesignerBase
	{
		public readonly MapMarkerImage Image;
		public readonly PropertyDescriptor MimeTypeProperty;
		public readonly PropertyDescriptor ResizeModeProperty;
		public readonly PropertyDescriptor SourceProperty;
		public readonly PropertyDescriptor TransparentColorProperty;
		public readonly PropertyDescriptor ValueProperty;

		public MapMarkerImageDesigner(MapMarkerImage markerImage)
		{
			Image = markerImage;
			// MIME type gets its own converter; the other plain properties use the defaults.
			MimeTypeProperty = this.AddProperty(markerImage, m => m.MIMEType, new TypeConverterAttribute(typeof(Tools.MimeTypeExpressionInfoConverter)));
			ResizeModeProperty = this.AddProperty(markerImage, m => m.ResizeMode);
			SourceProperty = this.AddProperty(markerImage, m => m.Source);
			TransparentColorProperty = this.AddProperty(markerImage, m => m.TransparentColor);
			// Value gets both a type converter and a custom editor.
			ValueProperty = this.AddProperty(markerImage, m => m.Value,
				Attributes.Get<TypeConverterAttribute>(typeof(MarkerImageValueExpressionInfoConverter)),
				Attributes.Get<EditorAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.MapMarkerImageValueEditor)));
		}
	}
}
