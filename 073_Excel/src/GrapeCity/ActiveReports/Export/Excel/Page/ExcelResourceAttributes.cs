/*
 * Supplies property descriptions and display names looked up in the ExcelTdResources table by the
 * key passed to each attribute. The text is fetched on every read with ExcelTdResources.Culture,
 * so changing that culture changes later results.
 */
using GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class ExcelTdResourceDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;

        public ExcelTdResourceDescriptionAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// An unknown key makes GetString return null rather than throw.
        /// </summary>
        public override string Description
        {
            get { return ExcelTdResources.ResourceManager.GetString(_resourceKey, ExcelTdResources.Culture); }
        }
    }


    internal sealed class ExcelTdResourceDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceKey;

        public ExcelTdResourceDisplayNameAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// The lookup is the same as for Description, but the key names a display-name entry such
        /// as "NoHeaderName".
        /// </summary>
        public override string DisplayName
        {
            get { return ExcelTdResources.ResourceManager.GetString(_resourceKey, ExcelTdResources.Culture); }
        }
    }
}
