/*
 * Adapts a map viewport's view so the designer can switch it between custom, element and
 * data-bound kinds. One instance of each kind is held for the designer's lifetime, reusing the
 * viewport's current view for its own kind and creating the rest, and a switch just assigns one of
 * them to the viewport. Values typed into a view therefore survive switching away and back. Zoom
 * is written to all three views, while center, layer name and binding fields belong to one kind
 * and are browsable only while that kind is active.
 */
using System;
using System.ComponentModel;
using System.Linq;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;



namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class ViewportViewDesigner : ItemDesignerBase
	{
		public readonly PropertyDescriptor ViewTypeProperty;
		public readonly PropertyDescriptor ZoomProperty;
		public readonly PropertyDescriptor CenterXProperty;
		public readonly PropertyDescriptor CenterYProperty;
		public readonly PropertyDescriptor LayerNameProperty;

		private readonly MapViewport _mapViewPort;
		private readonly MapCustomView _customView;
		private readonly MapElementView _elementView;
		private readonly MapDataBoundView _dataBoundView;

		public ViewportViewDesigner(MapViewport viewport)
		{
			_mapViewPort = viewport;
			// The viewport's current view is reused for its own kind, and the other two are
			// created new.
			_customView = viewport.MapView as MapCustomView ?? new MapCustomView();
			_elementView = viewport.MapView as MapElementView ?? new MapElementView();
			_dataBoundView = viewport.MapView as MapDataBoundView ?? new MapDataBoundView();

			// Copying the current zoom into all three views keeps the zoom unchanged when the view
			// type is switched.
			var zoom = viewport.MapView.Zoom;
			_customView.Zoom = zoom;
			_elementView.Zoom = zoom;
			_dataBoundView.Zoom = zoom;

			ViewTypeProperty = AddProperty(this, m => m.ViewType);
			ZoomProperty = AddProperty(this, x => x.Zoom);

			// The condition is evaluated on each query rather than once. Together with
			// RefreshProperties.All on ViewType, a switch hides or shows CenterX and CenterY.
			var conditionalAttribitue = new ConditionalBrowsableAttribitue(
				() => ViewType == ViewType.Custom);

			CenterXProperty = AddProperty(this, x => x.CenterX,
				conditionalAttribitue);
			CenterYProperty = AddProperty(this, x => x.CenterY,
				conditionalAttribitue);

			// The collection wraps _elementView's pairs even when another view is active. Its
			// contents therefore persist across view switches.
			BindingFields = new BindingFieldsCollection(_elementView);

			// A second attribute instance ties LayerName and BindingFields to the element view
			// being active.
			conditionalAttribitue = new ConditionalBrowsableAttribitue(
				() => ViewType == ViewType.Element);
			LayerNameProperty = AddProperty(this, x => x.LayerName,
				new TypeConverterAttribute(typeof(MapVectorLayerListStringExpressionInfoConverter)),
				conditionalAttribitue);
			AddProperty(this, x => x.BindingFields,
				conditionalAttribitue);
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(ViewType.Custom)]
		public ViewType ViewType
		{
			// The kind is derived from the runtime type of the viewport's current view. Any other
			// type, or null, throws.
			get
			{
				var mapView = _mapViewPort.MapView;
				if (mapView is MapCustomView)
				{
					return ViewType.Custom;
				}
				if (mapView is MapElementView)
				{
					return ViewType.Element;
				}
				if (mapView is MapDataBoundView)
				{
					return ViewType.DataBound;
				}
				throw new ArgumentException("MapView has incorrect type");
			}
			set
			{
				// Assigning the current kind does nothing. A value outside the three cases also
				// leaves MapView unchanged.
				if (value == ViewType)
				{
					return;
				}
				switch (value)
				{
					case ViewType.Custom:
						_mapViewPort.MapView = _customView;
						break;
					case ViewType.Element:
						_mapViewPort.MapView = _elementView;
						break;
					case ViewType.DataBound:
						_mapViewPort.MapView = _dataBoundView;
						break;
				}
			}
		}

		[DefaultValue(100)]
		[ExpressionBaseType(typeof(double))]
		public ExpressionInfo Zoom
		{
			get
			{
				// Reads from the active view. The setter keeps all three views equal, so any one
				// of them gives the same answer.
				return _mapViewPort.MapView.Zoom;
			}
			set
			{
				// object.Equals handles null on either side. Setting an equal expression writes
				// nothing.
				if (Equals(value, Zoom))
				{
					return;
				}

				_customView.Zoom = value;
				_elementView.Zoom = value;
				_dataBoundView.Zoom = value;
			}
		}

		[ExpressionBaseType(typeof(double))]
		[DefaultValue(50)]
		public ExpressionInfo CenterX
		{
			get
			{
				// Returns null when the active view isn't a custom view. The setter throws in that
				// case, and the conditional browsable attribute hides the property then.
				return (_mapViewPort.MapView as MapCustomView)?.CenterX;
			}
			set
			{
				var customView = _mapViewPort.MapView as MapCustomView;
				if (customView == null)
				{
					throw new NotSupportedException();
				}

				customView.CenterX = value;
			}
		}

		[ExpressionBaseType(typeof(double))]
		[DefaultValue(50)]
		public ExpressionInfo CenterY
		{
			get
			{
				return (_mapViewPort.MapView as MapCustomView)?.CenterY;
			}
			set
			{
				var customView = _mapViewPort.MapView as MapCustomView;
				if (customView == null)
				{
					throw new NotSupportedException();
				}

				customView.CenterY = value;
			}
		}

		[ExpressionBaseType(typeof(string))]
		public ExpressionInfo LayerName
		{
			get
			{
				// Null unless the element view is active. The setter throws NotSupportedException
				// for any other view.
				return (_mapViewPort.MapView as MapElementView)?.LayerName;
			}
			set
			{
				var elementView = _mapViewPort.MapView as MapElementView;
				if (elementView == null)
				{
					throw new NotSupportedException();
				}

				elementView.LayerName = value;
			}
		}

		public BindingFieldsCollection BindingFields { get; private set; }

		/// <summary>
		/// Exposes the element view's MapBindingFieldPairs as a designable list, giving each pair
		/// its own BindingFieldDesigner.
		/// </summary>
		internal class BindingFieldsCollection : DesignCollection<MapBindingFieldPair, BindingFieldDesigner>
		{
			public BindingFieldsCollection(MapElementView owner)
			{
				Initialize(owner.MapBindingFieldPairs);
			}

			/// <summary>
			/// The requested type is ignored, and every new item is a blank MapBindingFieldPair.
			/// </summary>
			protected override MapBindingFieldPair CreateItem(Type type)
			{
				return new MapBindingFieldPair();
			}

			public override BindingFieldDesigner CreateDesigner(MapBindingFieldPair item)
			{
				return new BindingFieldDesigner(item);
			}
		}

		internal class BindingFieldDesigner: ItemDesignerBase, IItemDesigner<MapBindingFieldPair>
		{
			public readonly PropertyDescriptor FieldNameProperty;
			public readonly PropertyDescriptor BindingExpressionProperty;

			//Keep reference to bind real object with designer
			private readonly MapBindingFieldPair _item;

			public BindingFieldDesigner(MapBindingFieldPair item)
			{
				_item = item;

				// FieldName and BindingExpression descriptors are built over the pair itself,
				// while Name comes from this designer.
				FieldNameProperty = AddProperty(item, x => x.FieldName, Categories.General);
				BindingExpressionProperty = AddProperty(item, x => x.BindingExpression, Categories.General);

				AddProperty(this, x => x.Name);
			}

			public MapBindingFieldPair Component => _item;

			/// <summary>
			/// Hidden from the grid and used only as a display label. A pair with no FieldName gets
			/// the generic label, and otherwise the field name is formatted into the template.
			/// </summary>
			[Browsable(false)]
			public string Name
			{
				get
				{
					if (_item.FieldName == null)
					{
						return Resources.CommonResources.ViewportViewBindingField;
					}
					return String.Format(Resources.CommonResources.ViewportViewBindingFieldTemplate, _item.FieldName);
				}
			}
		}
	}
}
