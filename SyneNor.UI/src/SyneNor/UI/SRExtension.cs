/*
 * XAML markup extension that resolves a localized string by Key through StringResources.GetString
 * when the markup is loaded.
 */
using System;
using System.Text;
using System.Windows.Markup;

namespace SyneNor.UI
{
    [MarkupExtensionReturnType(typeof(string))]
    public class SRExtension : MarkupExtension
    {
        public SRExtension(string key)
        {
            Key = key;
        }

        /// <summary>
        /// This maps Key to the positional constructor argument for XAML serialization.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return StringResources.GetString(Key);
        }
    }
}
