/*
 * Static helpers for chart legends: they merge legend layout options, map legend types to kind
 * flags, work out a shared color or style for a legend symbol, and keep each itemized legend
 * item's selected flag in step with its related models. The symbol helpers share one path: go from
 * the symbol to its legend item view, ask the legend view's plot area view for the related point
 * views, keep the first value and return null as soon as a later one differs. A symbol therefore
 * gets a concrete color or style only when all of its related views agree. The private equality
 * helpers decide what "agree" means for each option type.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart._Constants;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LegendUtility
	{
		/// <summary>
		/// Starts from fixed defaults (left and top alignment, vertical orientation, zero padding)
		/// and lets each option in order override only the properties it sets, so the last non-null
		/// value wins. Example: [A{groupHAlign=Right}, B{groupHAlign=Center}] gives Center. An
		/// empty list gives just the defaults, and left and top stay null unless some option sets
		/// them.
		/// </summary>
		public static ILegendsOption _mergeOptions(params ILegendsOption[] list)
		{
			var mergedOption = new _LegendOption();
			mergedOption.groupHAlign = HAlign.Left;
			mergedOption.groupVAlign = VAlign.Top;
			mergedOption.groupOrientation = Orientation.Vertical;
			mergedOption.groupPadding = _PaddingUtility._buildPadding(0, 0, 0, 0);
			foreach (var option in list)
			{
				if (option.left != null)
				{
					mergedOption.left = option.left;
				}
				if (option.top != null)
				{
					mergedOption.top = option.top;
				}
				if (option.groupHAlign != null)
				{
					mergedOption.groupHAlign = option.groupHAlign;
				}
				if (option.groupVAlign != null)
				{
					mergedOption.groupVAlign = option.groupVAlign;
				}
				if (option.groupOrientation != null)
				{
					mergedOption.groupOrientation = option.groupOrientation;
				}
				if (option.groupPadding != null)
				{
					mergedOption.groupPadding = option.groupPadding;
				}
			}
			return mergedOption;
		}

		/// <summary>
		/// Maps the public LegendType to the internal _LegendKind. Any value without a case throws
		/// RuntimeError(UnexpectedValue), so a new LegendType member needs a case here or _isType
		/// will throw for it.
		/// </summary>
		public static _LegendKind _typeToKind(LegendType legendType)
		{
			switch (legendType)
			{
				case LegendType.Shape:
					return _LegendKind.PlotShape;
				case LegendType.Color:
					return _LegendKind.PlotColor;
				case LegendType.BackgroundColor:
					return _LegendKind.BackgroundColor;
				case LegendType.Overlay:
					return _LegendKind.OverlayColor;
				case LegendType.Size:
					return _LegendKind.PlotSize;
				case LegendType.Lightness:
					return _LegendKind.Lightness;
				default:
					throw new RuntimeError(ErrorCode.UnexpectedValue);
			}
		}

		/// <summary>
		/// Whether the legend covers the given type; a merged legend covers every type of the
		/// legends merged into it.
		/// </summary>
		public static bool _isType(ILegendDataModel legend, LegendType legendType)
		{
			// The kind is read as a bit mask: a nonzero AND with the single mapped flag means that
			// type's bit is set.
			return (legend._kind() & (int)_typeToKind(legendType)) != 0;
		}

		/// <summary>
		/// Returns the color of the series that own the related point views, or null when those
		/// series colors differ. It also returns null when the item data is not point-based.
		/// </summary>
		public static IColor _getRelatedSeriesViewColor(ILegendSymbolView symbol)
		{
			IItemizedLegendItemDataModel data = symbol._legendItemView()._data;
			IColor retColor = null;
			if (data is IItemizedPointLegendItemDataModel pointData)
			{
				foreach (var pointView in pointData._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView()))
				{
					// A related point whose parent does not expose ISeriesModel ends the whole
					// lookup with null, not just that point.
					ISeriesModel seriesModel = pointView.parent.queryInterface("ISeriesModel") as ISeriesModel;
					if (seriesModel == null)
					{
						return null;
					}
					if (retColor == null)
					{
						retColor = seriesModel.color;
					}
					else if (!_colorCompare(retColor, seriesModel.color))
					{
						return null;
					}
				}
			}

			return retColor;
		}

		/// <summary>
		/// Only legends of the data-point itemized kind get a result. Every related point's parent
		/// must be a series view with a detail value; all detail keys must match the first, and all
		/// series styles must be equal under _styleEquals. Any other case gives null.
		/// </summary>
		public static ISeriesStyleOption _getRelativedSeriesViewStyle(ILegendSymbolView symbol)
		{
			if (symbol._legendItemView()._data._legend is IDataPointItemizedLegendDataModel)
			{
				ISeriesStyleOption ret = null;
				_ItemizedPointLegendItemDataModel legendData = symbol._legendItemView()._data as _ItemizedPointLegendItemDataModel;
				DataValueType  key = null;
				// A separate flag marks the first point, because the first series style may itself
				// be null and so cannot be used as the "not yet set" marker.
				bool firstFlag = true;

				foreach (var pointView in legendData._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView()))
				{
					ISeriesView seriesView = pointView.parent.queryInterface("ISeriesView") as ISeriesView;
					if (seriesView == null)
					{
						return null;
					}

					IDetailValue detailValue = seriesView._getDetailValue();
					if (detailValue == null)
					{
						return null;
					}

					if (firstFlag)
					{
						ret = seriesView._getSeriesStyle();
						key = detailValue._key();
						firstFlag = false;
					}
					else if (key != detailValue._key() || !_styleEquals(ret, seriesView._getSeriesStyle()))
					{
						return null;
					}
				}

				{
					// When there are no related point views the loop never runs, and ret is still
					// null.
					return ret;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same first-wins, null-on-mismatch scheme as _getRelatedSeriesViewColor, but it compares
		/// each point view's own color and does not need a series parent.
		/// </summary>
		public static IColor _getRelatedPointViewsColor(ILegendSymbolView symbol)
		{
			IItemizedLegendItemDataModel data = symbol._legendItemView()._data;
			IColor retColor = null;

			if (data is IItemizedPointLegendItemDataModel pointData)
			{
				foreach (var pointView in pointData._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView()))
				{
					if (retColor == null)
					{
						retColor = pointView._getPointColor();
					}
					else if (!_colorCompare(retColor, pointView._getPointColor()))
					{
						return null;
					}
				}
			}

			return retColor;
		}

		/// <summary>
		/// Returns the style shared by all related point views, compared with
		/// _dataPointStyleEquals. It returns null when the data is not point-based, when there are
		/// no related views, or when any style differs from the first.
		/// </summary>
		public static IDataPointStyleOption _getRelatedPointViewsStyle(ILegendSymbolView symbol)
		{
			IItemizedLegendItemDataModel data = symbol._legendItemView()._data;
			if (data is IItemizedPointLegendItemDataModel)
			{

				var relatedPointViews = ((IItemizedPointLegendItemDataModel)data)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
				if (relatedPointViews.Count > 0)
				{
					IDataPointStyleOption style = null;
					// Index 0 seeds the result. Later indexes fall through the empty branch when
					// they match and return null on the first mismatch.
					for (int i = 0; relatedPointViews.Count > i; i++)
					{
						if (i == 0)
						{
							style = relatedPointViews.get(0).style;
						}
						else if (_dataPointStyleEquals(style, relatedPointViews.get(i).style))
						{

						}
						else
						{
							return null;
						}
					}

					return style;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same scheme as _getRelatedPointViewsStyle, applied to each point's selectedStyle and
		/// compared with _selectedStyleEquals.
		/// </summary>
		public static ISelectionStyleOption _getRelatedPointViewsSelectedStyle(ILegendSymbolView symbol)
		{
			IItemizedLegendItemDataModel data = symbol._legendItemView()._data;
			if (data is IItemizedPointLegendItemDataModel)
			{

				var relatedPointViews = ((IItemizedPointLegendItemDataModel)data)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
				if (relatedPointViews.Count > 0)
				{
					ISelectionStyleOption style = null;
					for (int i = 0; relatedPointViews.Count > i; i++)
					{
						if (i == 0)
						{
							style = relatedPointViews.get(0).selectedStyle;
						}
						else if (_selectedStyleEquals(style, relatedPointViews.get(i).selectedStyle))
						{

						}
						else
						{
							return null;
						}
					}

					return style;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same scheme, applied to unselectedStyle. It reuses _selectedStyleEquals because both
		/// values are ISelectionStyleOption.
		/// </summary>
		public static ISelectionStyleOption _getRelatedPointViewsUnselectedStyle(ILegendSymbolView symbol)
		{
			IItemizedLegendItemDataModel data = symbol._legendItemView()._data;
			if (data is IItemizedPointLegendItemDataModel)
			{
				
				var relatedPointViews= ((IItemizedPointLegendItemDataModel)data)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
				if (relatedPointViews.Count> 0)
				{
					ISelectionStyleOption style = null;
					for (int i = 0; relatedPointViews.Count > i; i++)
					{
						if (i == 0)
						{
							style = relatedPointViews.get(0).unselectedStyle;
						}
						else if (_selectedStyleEquals(style, relatedPointViews.get(i).unselectedStyle))
						{

						}
						else
						{
							return null;
						}
					}

					return style;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same scheme, applied to each point's text.textStyle and compared with _textStyleEquals.
		/// </summary>
		public static ITextStyleOption _getRelatedPointViewsTextStyle(ILegendSymbolView symbol)
		{
			IItemizedLegendItemDataModel data = symbol._legendItemView()._data;
			if (data is IItemizedPointLegendItemDataModel)
			{

				var relatedPointViews = ((IItemizedPointLegendItemDataModel)data)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
				if (relatedPointViews.Count > 0)
				{
					ITextStyleOption style = null;
					for (int i = 0; relatedPointViews.Count > i; i++)
					{
						if (i == 0)
						{
							style = relatedPointViews.get(0).text.textStyle;
						}
						else if (_textStyleEquals(style, relatedPointViews.get(i).text.textStyle))
						{

						}
						else
						{
							return null;
						}
					}

					return style;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Two null styles are equal, and a null style never equals a non-null one. Each nullable
		/// field counts as equal when both sides are null or both are set and ==; one null against
		/// one set is unequal, e.g. symbolSize null vs 5 gives false. Color fields go through the
		/// shared color comparer, and strokeWidth goes through its extension.
		/// </summary>
		[SuppressMessage("ReSharper", "SimplifyConditionalTernaryExpression",
			Justification = "comparation of nullables cant be reduced for simplicity")]
		private static bool _styleEquals(ISeriesStyleOption a, ISeriesStyleOption b)
		{
			if (a is null)
			{
				return b is null;
			}
			if (b is null)
			{
				return false;
			}

			return a.symbolShape == b.symbolShape
				&& ((a.symbols == null && b.symbols == null) ? true :
					((a.symbols != null && b.symbols != null) ? a.symbols == b.symbols : false))
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolFill, b.symbolFill)
				&& ((a.symbolStrokeDasharray == null && b.symbolStrokeDasharray == null) ? true :
					((a.symbolStrokeDasharray != null && b.symbolStrokeDasharray != null) ? a.symbolStrokeDasharray == b.symbolStrokeDasharray : false))
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolStroke, b.symbolStroke)
				&& ((a.symbolSize == null && b.symbolSize == null) ? true :
					((a.symbolSize != null && b.symbolSize != null) ? a.symbolSize == b.symbolSize : false))
				&& ((a.symbolStrokeOpacity == null && b.symbolStrokeOpacity == null) ? true :
					((a.symbolStrokeOpacity != null && b.symbolStrokeOpacity != null) ? a.symbolStrokeOpacity == b.symbolStrokeOpacity : false))
				&& ((a.symbolStrokeWidth == null && b.symbolStrokeWidth == null) ? true :
					((a.symbolStrokeWidth != null && b.symbolStrokeWidth != null) ? a.symbolStrokeWidth == b.symbolStrokeWidth : false))
				&& ((a.symbolOpacity == null && b.symbolOpacity == null) ? true :
					((a.symbolOpacity != null && b.symbolOpacity != null) ? a.symbolOpacity == b.symbolOpacity : false))
				&& ((a.strokeDasharray == null && b.strokeDasharray == null) ? true :
					((a.strokeDasharray != null && b.strokeDasharray != null) ? a.strokeDasharray == b.strokeDasharray : false))
				&& ((a.strokeOpacity == null && b.strokeOpacity == null) ? true :
					((a.strokeOpacity != null && b.strokeOpacity != null) ? a.strokeOpacity == b.strokeOpacity : false))
				&& _StrokeWidthOptionExtension._equalsStrokeWidthOption(a.strokeWidth, b.strokeWidth) 
				&& ((a.opacity == null && b.opacity == null) ? true :
					((a.opacity != null && b.opacity != null) ? a.opacity == b.opacity : false))
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.stroke, b.stroke)
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.fill, b.fill)
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.backgroundColor, b.backgroundColor);

		}

		/// <summary>
		/// Compares every data-point style field through the per-type comparers (color, number,
		/// string, stroke width). Any single difference makes the whole result false.
		/// </summary>
		private static bool _dataPointStyleEquals(IDataPointStyleOption a, IDataPointStyleOption b)
		{
			return _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.backgroundColor, b.backgroundColor)
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolFill, b.symbolFill)
				&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.symbolOpacity, b.symbolOpacity)
				&& _StringEqualityComparer._stringEqualityComparer._equalsWith(a.symbolShape, b.symbolShape)
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolStroke, b.symbolStroke)
				&& _StringEqualityComparer._stringEqualityComparer._equalsWith(a.symbolStrokeDasharray, b.symbolStrokeDasharray)
				&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.symbolStrokeOpacity, b.symbolStrokeOpacity)
				&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.symbolStrokeWidth, b.symbolStrokeWidth)
				&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.symbolSize, b.symbolSize)
				&& _StringEqualityComparer._stringEqualityComparer._equalsWith(a.strokeDasharray, b.strokeDasharray)
				&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.strokeOpacity, b.strokeOpacity)
				&& _StrokeWidthOptionEqualityComparer._strokeWidthOptionEqualityComparer._equalsWith(a.strokeWidth, b.strokeWidth)
				&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.opacity, b.opacity)
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.stroke, b.stroke)
				&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.fill, b.fill);
		}


		[SuppressMessage("ReSharper", "SimplifyConditionalTernaryExpression",
			Justification = "comparation of nullables cant be reduced for simplicity")]
		private static bool _selectedStyleEquals(ISelectionStyleOption a, ISelectionStyleOption b)
		{
			// A selection style is a data-point style plus adorners, so it reuses
			// _dataPointStyleEquals and then compares adorners with the same both-null,
			// both-set-and-== rule.
			return _dataPointStyleEquals(a, b) && ((a.adorners == null && b.adorners == null) ? true :
													((a.adorners != null && b.adorners != null) ? a.adorners == b.adorners : false));

		}


		[SuppressMessage("ReSharper", "SimplifyConditionalTernaryExpression",
			Justification = "comparation of nullables cant be reduced for simplicity")]
		private static bool _textStyleEquals(ITextStyleOption a, ITextStyleOption b)
		{

			// String-like fields (color, font family, size, weight) and opacity use the shared
			// comparers. fontStyle, overflow, writingMode and alignment count as equal when both
			// are null or when == holds.
			return(_StringEqualityComparer._stringEqualityComparer._equalsWith(a.color, b.color))
			&&(_StringEqualityComparer._stringEqualityComparer._equalsWith(a.fontFamily, b.fontFamily))
			&&(_StringEqualityComparer._stringEqualityComparer._equalsWith(a.fontSize, b.fontSize))
			&& ((a.fontStyle == null && b.fontStyle == null) ? true :
				a.fontStyle == b.fontStyle)
			&& (_StringEqualityComparer._stringEqualityComparer._equalsWith(a.fontWeight, b.fontWeight))
			&& (_TextDecorationOptionEqualityComparer._textDecorationOptionEqualityComparer._equalsWith(a.textDecoration, b.textDecoration))
			&& ((a.overflow == null && b.overflow == null) ? true :
				(a.overflow == b.overflow))
			&& (_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.opacity, b.opacity))
			&& ((a.writingMode == null && b.writingMode == null) ? true :
				(a.writingMode == b.writingMode))
			&& ((a.alignment == null && b.alignment == null) ? true :
				(a.alignment == b.alignment));
		}

		/// <summary>
		/// Null equals only null. Otherwise the check is delegated to IColor.equalsWith, so that
		/// method is never called with a null argument.
		/// </summary>
		private static bool _colorCompare(IColor a, IColor b)
		{
			if (a is null)
			{
				return b is null;
			}

			if (b is null)
			{
				return a is null;
			}

			return a.equalsWith(b);
		}

		/// <summary>
		/// For every itemized legend on the plot area, sets each item's selected flag to true only
		/// when all of its related data points and series are selected. Related models of other
		/// element kinds are ignored.
		/// </summary>
		[SuppressMessage("ReSharper", "FunctionComplexityOverflow")]
		public static void _updateLegendItemSelectedState(IPlotAreaModel plotArea)
		{
			foreach (var legend in plotArea.legends)
			{ 
				if (legend is IItemizedLegendModel legendData)
				{
					foreach (var item in legendData.items)
					{
						// Null means no point or series has been seen yet. The first one seeds the
						// state, and any later unselected one drops it to false.
						bool? state = null;
						foreach (var relatedModel in item.relatedModels())
						{
							if (relatedModel.ElementKind == ElementType.DataPoint)
							{
								IPointModel pointModel = relatedModel as IPointModel;
								if (!state.HasValue)
								{
									state = pointModel.selected;
								}
								else if (state == true && !pointModel.selected)
								{
									// Once false, the state never returns to true, so [true,
									// false, true] ends false. The loop still visits the remaining
									// models without changing the result.
									state = false;
								}
							}
							else if (relatedModel.ElementKind == ElementType.Series)
							{
								ISeriesModel seriesModel = relatedModel as ISeriesModel;
								if (!state.HasValue)
								{
									state = seriesModel.selected;
								}
								else if (state == true && !seriesModel.selected)
								{
									state = false;
								}
							}
						}

						// An item with no related point or series models keeps a null state and is
						// written as not selected.
						item.selected = state.HasValue ? state.Value : false;
					}
				}
			}
		}
	}
}
