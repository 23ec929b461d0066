/*
 * Provides lazily created default styles and a lookup that climbs a view's chain of owners. Each
 * default style is built on its first request, and the same instance is then returned to every
 * caller. Changing a returned style therefore changes the default for all later callers.
 */
using System.Text.Json;
using JsonClass = System.Text.Json.JsonElement;
namespace GrapeCity.DataVisualization.Chart
{
	public class _ViewUtility
	{
		private static IStyle _defaultStyleOject;
		private static IStyle _defaultTextStyleOject;
		private static IStyle _defaultLineStyleOject;
		private static IStyle _defaultBorderStyleOject;
		public static IStyle _defaultStyle()
		{
			if (_defaultStyleOject == null)
			{
				_defaultStyleOject = _StyleUtility._buildStyle(null, "#666666", null, "#666666", 1);
			}

			return _defaultStyleOject;
		}

		public static IStyle _defaultTextStyle()
		{
			if (_defaultTextStyleOject == null)
			{
				_defaultTextStyleOject = _StyleUtility._buildStyle();
				_defaultTextStyleOject.textFill = "#666666";
			}
			return _defaultTextStyleOject;
		}

		public static IStyle _defaultLineStyle()
		{
			if (_defaultLineStyleOject == null)
			{
				_defaultLineStyleOject = _StyleUtility._buildStrokeStyle(null, "#666666", 1);
			}

			return _defaultLineStyleOject;
		}

		public static IStyle _defaultBorderStyle()
		{
			if (_defaultBorderStyleOject == null)
			{
				// The border style is built like the line style, except that the last argument is
				// 0 instead of 1.
				_defaultBorderStyleOject = _StyleUtility._buildStrokeStyle(null, "#666666", 0);
			}

			return _defaultBorderStyleOject;
		}

		/// <summary>
		/// Returns the view itself if it is an IDvView. Otherwise it follows _getOwnerView upward
		/// until an IDvView is found or the chain ends in null.
		/// </summary>
		public static IDvView _dvView(IView view)
		{
			while (true)
			{
				switch (view)
				{
					case null:
						return null;
					case IDvView _:
						return view as IDvView;
					default:
						view = view._getOwnerView();
						break;
				}
			}
		}
	}
}
