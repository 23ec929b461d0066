using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// This class contains information available in configuration file.
    /// It is used only to read information from the configuration file.
    /// </summary>
    public class RenderingExtensionInfo
    {
        private readonly string _assemblyName;
        private readonly string _menuName;
        private readonly string _extensionTypeName;
        private readonly ReadOnlyCollection<PropertyElement> _settings;

        /// <summary>
        /// Gets the name of the rendering extension.
        /// </summary>
        public string MenuName
        {
            get { return _menuName; }
        }

        /// <summary>
        /// Gets assembly name of rendering extension.
        /// </summary>
        public string AssemblyName
        {
            get { return _assemblyName; }
        }

        /// <summary>
        /// Gets type name from given extension assembly.
        /// </summary>
        public string TypeName
        {
            get { return _extensionTypeName; }
        }

        /// <summary>
        /// Gets a collection of key-value pairs of the settings retrieved from the configuration file.
        /// </summary>
        public ReadOnlyCollection<PropertyElement> Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderingExtensionInfo"/> class 
        /// using assembly name, extension type name, menu item name and settings .        
        /// </summary>
        /// <param name="assemblyName">Name of the assembly containing rendering extension.</param>
        /// <param name="extensionTypeName">Name of the rendering extension class.</param>
        /// <param name="menuName">Name of the rendering extension.</param>
        /// <param name="settings">Collection of settings retrieved from config.</param>
        /// <seealso cref="RenderingExtensionInfoCollection"/>
        /// <seealso cref="PropertyElement"/>
        public RenderingExtensionInfo(string assemblyName, string extensionTypeName, string menuName, IEnumerable<PropertyElement> settings)
        {
            // An empty string is rejected the same way as null, and both throw
            // ArgumentNullException.
            if (assemblyName == null || assemblyName.Length == 0)
                throw new ArgumentNullException("assemblyName");

            if (extensionTypeName == null || extensionTypeName.Length == 0)
                throw new ArgumentNullException("extensionTypeName");

            if (menuName == null || menuName.Length == 0)
                throw new ArgumentNullException("menuName");

            _menuName = menuName;
            _assemblyName = assemblyName;
            _extensionTypeName = extensionTypeName;
            // ToList runs a deferred query now, so any error in that query surfaces here; settings
            // must not be null.
            _settings = settings.ToList().AsReadOnly();
        }
    }
}
