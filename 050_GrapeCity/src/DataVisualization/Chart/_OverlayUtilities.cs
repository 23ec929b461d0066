/*
 * Gathers helpers for overlays: path expressions for overlay shapes, a shader that caches one
 * colour taken from an overlay view, a mutable min/max range for both axes, and a process-wide
 * collection of overlay definition builders. The collection is reached through _builders, which
 * creates its single instance on first use. _overlayDefinition then asks the builders in turn
 * until one of them returns a definition.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _OverlayConstants
	{
		/// <summary>
		/// Path expressions for overlay shapes are kept as constant strings. PathBalloonBBox holds
		/// four values that go with PathBalloon.
		/// </summary>
		public const string PathBalloon = "M -0.5421 -0.8857 A 0.6 0.6 0 1 1 0.5421 -0.8857 C 0.3878 -0.5605 0 -0.42 0 0 C 0 -0.42 -0.3878 -0.5605 -0.5421 -0.8857 Z";

		public static readonly List<double> PathBalloonBBox = new List<double> { -0.6000000238418579, -1.742852807044983, 1.2000000476837158, 1.742852807044983 };

		public const string PathTriangle = "m0,100l50,-100l50,100l-100,0z";

		public const string PathGauge = "M 50,0 L 60, 100 Q 60 ,110 50, 110, T 40, 100 Z";

		public const string PathBalloon2 = "m50,0c-14.9112,0 -27.000001,12.6793 -27.000001,28.318866c0,15.643342 27.000001,68.422157 27.000001,68.422157s27.000001,-52.778815 27.000001,-68.422157c0,-15.639566 -12.0852,-28.318866 -27.000001,-28.318866z";
	}

	public class _OverlayShader
	{
		private readonly IOverlayView _overlayView;

		private IColor _paletteColor;

		/// <summary>
		/// Returns the colour captured by the last _applyPaletteColor call. It falls back to the
		/// default style colour before any such call, or when the view returned null. The view is
		/// not read again here, so later changes in it appear only after _applyPaletteColor runs
		/// again.
		/// </summary>
		public IColor _baseColor
		{
			get
			{
				if (_paletteColor != null)
				{
					return _paletteColor;
				}
				return _CssColor._defaultStyleColor();
			}
		}

		public void _applyPaletteColor()
		{
			_paletteColor = _overlayView._getColor();
		}

		public _OverlayShader(IOverlayView overlayView)
		{
			_overlayView = overlayView;
		}
	}

	/// <summary>
	/// Holds four optional bounds with no checks: any of them may be null, and nothing stops a
	/// minimum from exceeding its maximum.
	/// </summary>
	public class _OverlayRange : IOverlayRange
	{
		private double? _minX;

		private double? _maxX;

		private double? _minY;

		private double? _maxY;

		public double? minX
		{
			get
			{
				return _minX;
			}
			set
			{
				_minX = value;
			}
		}

		public double? maxX
		{
			get
			{
				return _maxX;
			}
			set
			{
				_maxX = value;
			}
		}

		public double? minY
		{
			get
			{
				return _minY;
			}
			set
			{
				_minY = value;
			}
		}

		public double? maxY
		{
			get
			{
				return _maxY;
			}
			set
			{
				_maxY = value;
			}
		}
	}

	public class _BuildInOverlayDefinitionBuilderCollection : _BuildInObjectCollection<IOverlayDefinitionBuilder>
	{
		private static _BuildInOverlayDefinitionBuilderCollection _instance;

		public const string _pluginType = "Overlay";

		/// <summary>
		/// A synchronized static method locks on the type, so concurrent first calls still share
		/// one instance, which starts with an empty builder list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static _BuildInOverlayDefinitionBuilderCollection _builders()
		{
			if (_instance == null)
			{
				_instance = new _BuildInOverlayDefinitionBuilderCollection(new List<IOverlayDefinitionBuilder>(), _pluginType);
			}
			return _instance;
		}

		public _BuildInOverlayDefinitionBuilderCollection(List<IOverlayDefinitionBuilder> objects, string type)
			: base(objects, type)
		{
		}

		/// <summary>
		/// Plugins that are not overlay definition builders map to null.
		/// </summary>
		protected override IOverlayDefinitionBuilder _convert(IPlugin plugin)
		{
			if (plugin is IOverlayDefinitionBuilder)
			{
				return plugin as IOverlayDefinitionBuilder;
			}
			return null;
		}

		/// <summary>
		/// Builders are asked in the order _objects yields them, each with its own plugin option.
		/// The first non-null definition is returned and later builders are not called. If no
		/// builder returns one, or there are no builders, the result is null.
		/// </summary>
		public IOverlayDefinition _overlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
		{
			foreach (_BuildInObjectInfo<IOverlayDefinitionBuilder> current in _objects(pluginOptions, pluginCollection))
			{
				IOverlayDefinition result = current.item._buildOverlayDefinition(plotDefinition, option, current.option);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}
	}
}
