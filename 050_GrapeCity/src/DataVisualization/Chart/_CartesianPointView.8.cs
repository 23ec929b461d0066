/*
 * Resolves template tokens, identifiers and interface queries for a cartesian point view.
 * getTokenValue picks a helper by token name, and most helpers get the path already cut into
 * parts. Identifier lookup goes entirely to _PointViewIdentifierProxyUtility. queryInterface
 * answers for itself under certain model names and leaves the rest to the base view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>,
       ICartesianPointView
    {
        #region ITemplateProxy

        public virtual IValue getTokenValue(string token, string path, double? index)
        {
            // A null token returns null before the path is split.
            if (token == null)
                return null;
            // Splits the path on ".", so "a.b" becomes ["a", "b"]. The sizeField, colorField and
            // shapeField cases ignore these parts and pass the raw path with the plot view's
            // string formatting.
            List<string> pathParts = StringExtension.split(path, ".");
            switch (token)
            {
                case "xField":
                    return _getXFieldValue(pathParts);
                case "valueField":
                    return _getValueFieldValue(pathParts);
                case "sizeField":
                    return _PointViewTokenProxyUtility._getSizeFieldProperty(this, _getCartesianPlotView()._stringFormatting(), path);
                case "PercentageCategory":
                    return _getPercentageCategoryValue(pathParts);
                case "PercentageDetail":
                    return _getPercentageDetailValue(pathParts);
                case "PercentagePlot":
                    return _getPercentagePlotValue(pathParts);
                case "colorField":
                    return _PointViewTokenProxyUtility._getColorFieldProperty(this, _getCartesianPlotView()._stringFormatting(), path);
                case "shapeField":
                    return _PointViewTokenProxyUtility._getShapeFieldProperty(this, _getCartesianPlotView()._stringFormatting(), path);
                case "categoryField":
                    // categoryField is the only token that is passed the optional index.
                    return _getCategoryFieldValue(pathParts, index);
                case "detailFields":
                    return _getDetailFieldsValue(pathParts);
            }
            // Any token without a case here yields null.
            return null;
        }

        #endregion

        #region IIdentifierProxy

        public object getIdentifierValue(string identifier)
        {
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }

        #endregion

        #region IView

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // These four names return this point itself. Every other name is left to the base
                // implementation.
                case "ICartesianPointModel":
                case "IWaterfallPointModel":
                case "ISeriesPointViewModel":
                    return this;
                case "IQueryShowTooltipModel":
                    return this;
            }
            return base.queryInterface(name);
        }

        #endregion
    }
}
