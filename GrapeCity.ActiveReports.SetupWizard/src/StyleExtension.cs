/*
 * Replaces the first merged dictionary of a resource set with the English Style.xaml from this
 * assembly and keeps it at index 0. The set must already hold at least one merged dictionary.
 */
using System;
using System.Windows;

namespace GrapeCity.ActiveReports.SetupWizard
{
    internal static class StyleExtension
    {
        public static void ApplyStyle(this ResourceDictionary resources)
        {
            string culture = "en";
            resources.MergedDictionaries.Remove(resources.MergedDictionaries[0]);
            var uri = new Uri($"pack://application:,,,/GrapeCity.ActiveReports.SetupWizard;component/Styles/{culture}/Style.xaml");
            var styleSource = new ResourceDictionary { Source = uri };
            resources.MergedDictionaries.Insert(0, styleSource);
        }
    }
}
