/*
 * Attributes that fetch a description or display name from the export resources each time it is
 * read, using the resource name given to the constructor. The text therefore follows the culture
 * in effect when a property grid asks for it. ResourceManager.GetString yields null when no
 * resource has that name.
 */
using System;
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export {
    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDescription : DescriptionAttribute {
        private readonly string _resourceName;
        internal LocalizedDescription(string resourceName) {
            this._resourceName = resourceName;
        }
        public override string Description {
            get {
                return ExportResources.ResourceManager.GetString(this._resourceName);
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal class ExportDisplayNameRes : DisplayNameAttribute
    {
        private readonly string _resourceName;
        internal ExportDisplayNameRes(string resourceName)
        {
            this._resourceName = resourceName;
        }
        public override string DisplayName
        {
            get
            {
                return ExportResources.ResourceManager.GetString(this._resourceName);
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDisplayName : DisplayNameAttribute
    {
        private readonly string _resourceName;
        internal LocalizedDisplayName(string resourceName)
        {
            this._resourceName = resourceName;
        }
        public override string DisplayName
        {
            get
            {
                return ExportResources.ResourceManager.GetString(this._resourceName);
            }
        }
    }
}
