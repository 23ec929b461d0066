/*
 * Replaces the manager cached by a generated resource designer class with one that looks strings
 * up first in optional JSON localization data and falls back to the compiled resources. InjectTo
 * reads the current manager through the ResourceManager property. It then overwrites the private
 * static resourceMan field with a LocalizedResourceManager that has the same base name and
 * assembly. Both GetString overloads try LocalizationData first and use the base lookup when it
 * yields nothing.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Web.Internal
{
    internal class LocalizedResourceManager : System.Resources.ResourceManager
    {
        /// <summary>
        /// Injects the Get property of the specified type to use the library resource manager
        /// </summary>
        /// <param name="resourceDesignerType"></param>
        public static void InjectTo(Type resourceDesignerType)
        {
            var property = resourceDesignerType.GetProperty("ResourceManager", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

            if (property == null)
            {
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
                                                      $"Specified type '{resourceDesignerType.Name}' does not contain ResourceManager property.");
            }

            var field = resourceDesignerType.GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);

            if (field == null)
            {
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
                                                      $"Specified type '{resourceDesignerType.Name}' does not contain resourceMan private field");
            }

            // Reading the property first supplies the BaseName that the replacement reuses.
            var resourceManager = (System.Resources.ResourceManager)property.GetValue(null);

            // ReSharper disable once PossibleNullReferenceException
            field.SetValue(null, new LocalizedResourceManager(resourceManager.BaseName, resourceDesignerType.Assembly));
        }

        public JsonElement? LocalizationData { get; set; }

        public LocalizedResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
        {
        }

        public override string GetString(string name)
        {
            return PickFromJson(name) ?? base.GetString(name);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            return PickFromJson(name) ?? base.GetString(name, culture);
        }

        /// <summary>
        /// Splits the name on underscores and walks that path under the top-level "WebViewer"
        /// object. For example, "Toolbar_Print" resolves to WebViewer.Toolbar.Print. A missing
        /// segment, a step that isn't an object or a leaf that isn't a string gives null, which
        /// makes the caller fall back.
        /// </summary>
        private string PickFromJson(string property)
        {
            if (LocalizationData == null)
                return null;
 
            JsonElement element;
            if (LocalizationData.Value.TryGetProperty("WebViewer", out element))
            {
                var parts = property.Split(new[] { '_' });

                foreach (var part in parts)
                {
                    JsonElement child;
                    if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(part, out child))
                        return null;
                    element = child;
                }
            }
                
            // Without a WebViewer property, element is the default JsonElement, whose kind is
            // Undefined, so null is returned.
            return element.ValueKind == JsonValueKind.String ? element.GetString() : null;
        }
    }
}
