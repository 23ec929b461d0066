/*
 * Lets the property grid show and pick tile providers by display name, while the layer's Provider
 * expression keeps the provider's Name. Provider lists come from the ITileProvidersManager
 * registered with the designer host found through the context. ConvertTo maps a stored name to its
 * display name, and ConvertFrom maps a chosen display name back to an expression holding the name.
 * Text that matches no provider is handled by the base expression converter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.Enterprise.Data.Expressions;
using ServiceProviderExtension = GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal sealed class TileProviderExpressionInfoConverter : StringExpressionInfoConverter
    {
        /// <summary>
        /// Filled on the first GetStandardValues call and then reused by this converter instance,
        /// so providers added later do not appear in the list.
        /// </summary>
        private StandardValuesCollection _standardValues;
        /// <summary>
        /// Overwritten by every GetTileProviders call.
        /// </summary>
        private TileProviderInfo[] _tileProviders;

        private TileProviderInfo[] GetTileProviders(ITypeDescriptorContext a)
        {
            var tileProvidersManager = ServiceProviderExtension.GetService<ITileProvidersManager>(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), a) as IDesignerHost);
            // Without a designer host or a registered manager the list is empty. Conversions then
            // fall through to the base converter, and the drop-down is empty.
            _tileProviders = tileProvidersManager == null ? new TileProviderInfo[0] : tileProvidersManager.Providers.ToArray();
            return _tileProviders;
        }

        public override object ConvertFrom(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c)
        {
            // The value is cast directly, so the input must be a string. Matching by display name
            // is exact and case-sensitive.
            string providerName = (string)c;
            TileProviderInfo[] tileProviders = GetTileProviders(a);
            TileProviderInfo tileProvider = tileProviders.FirstOrDefault(by => by.DisplayName == providerName);
            if (tileProvider != null)
            {
                // The first provider with that display name wins. The expression holds its Name,
                // not the display text.
                return ExpressionInfo.FromString(tileProvider.Name);
            }
            return base.ConvertFrom(a, b, c);
        }

        public override object ConvertTo(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c, Type type)
        {
            if (type == typeof(string))
            {
                if (c is ExpressionInfo)
                {
                    var providerName = c.ToString();
                    TileProviderInfo[] tileProviders = GetTileProviders(a);
                    // Looks up by Name using the expression's text. An unknown name is shown as
                    // the base converter renders it.
                    TileProviderInfo tileProvider = tileProviders.FirstOrDefault(by => by.Name == providerName);
                    if (tileProvider != null)
                    {
                        return tileProvider.DisplayName;
                    }

                }
            }
            return base.ConvertTo(a, b, c, type);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext a)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a)
        {
            if (_standardValues == null)
            {
                TileProviderInfo[] tileProviders = GetTileProviders(a);
                _standardValues = new StandardValuesCollection(tileProviders.Select(by => by.DisplayName).ToArray());
            }
            return _standardValues;
        }
    }
}
