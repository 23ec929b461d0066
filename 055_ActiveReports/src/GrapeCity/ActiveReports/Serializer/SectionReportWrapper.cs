/*
 * Gives typed access to a report object whose type is not referenced at compile time. Each member
 * is looked up by name once in the constructor, and values are read or written through reflection
 * on every access. Most members turn a member the object lacks into a default: false, null or no
 * action.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Serializer
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class SectionReportWrapper
    {
        private readonly object _original;
        private PropertyInfo _isSerializingProperty;
        private PropertyInfo _masterReportProp;
        private PropertyInfo _nameProp;
        private MethodInfo _saveMethod;
        private PropertyInfo _printerSettingsProp;
        private PropertyInfo _binPathProp;
        private PropertyInfo _showParametersUI;
        private PropertyInfo _resourceLocatorProp;

        /// <summary>
        /// The object must be non-null, since GetType is called on it. Every member lookup that
        /// finds nothing leaves its field null.
        /// </summary>
        public SectionReportWrapper(object original)
        {
            _original = original;
            var originalType = original.GetType();
            _isSerializingProperty = originalType.GetProperty("IsSerializing");
            _masterReportProp = originalType.GetProperty("MasterReport");
            _nameProp = originalType.GetProperty("Name");
            // Matches only an overload that takes a single Stream.
            _saveMethod = originalType.GetMethod("RunAndSaveDocument", new[] { typeof(Stream) });
            _printerSettingsProp = originalType.GetProperty("PrinterSettings");
            _binPathProp = originalType.GetProperty("BinPath");
            _showParametersUI = originalType.GetProperty("ShowParameterUI");
            _resourceLocatorProp = originalType.GetProperty("ResourceLocator");
        }

        public bool IsSerializing
        {
            // A missing property reads as false, because ?? supplies false before the unboxing
            // cast.
            get => (bool)(_isSerializingProperty?.GetValue(_original, null) ?? false);
            set
            {
                _isSerializingProperty?.SetValue(_original, value, null);
            }
        }
        public bool MasterReport => (bool)(_masterReportProp?.GetValue(_original, null) ?? false);

        public string Name => (string)_nameProp?.GetValue(_original, null);

        /// <summary>
        /// Walks up the base-type chain comparing names as strings, so both SectionReport itself
        /// and any type derived from it count. For example, MyReport : SectionReport fails on the
        /// first step and matches on its base.
        /// </summary>
        public bool IsSectionReport
        {
            get
            {
                var type = _original.GetType();
                while (type != null)
                {
                    if (type.Namespace == "GrapeCity.ActiveReports" && type.Name == "SectionReport")
                        return true;
                    type = type.BaseType;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns silently when the locator property, its value, or a settable BaseUri is missing.
        /// </summary>
        public void SetBaseUri(Uri baseUri)
        {
            if (_resourceLocatorProp == null)
                return;
            object resourceLocator = _resourceLocatorProp.GetValue(_original, null);
            if (resourceLocator == null)
                return;
            var baseUrlProp = resourceLocator.GetType().GetProperty("BaseUri");
            if (baseUrlProp == null || baseUrlProp.SetMethod == null)
                return;
            baseUrlProp.SetValue(resourceLocator, baseUri, null);
        }

        public void RunAndSaveDocument(Stream stream)
        {
            _saveMethod?.Invoke(_original, new object[] { stream });
        }
        /// <summary>
        /// Null when the property is absent.
        /// </summary>
        public byte[] PrinterSettings => (byte[])_printerSettingsProp?.GetValue(_original);

        public string BinPath
        {
            set { _binPathProp?.SetValue(_original, value); }
        }
        public bool ShowParametersUi
        {
            get => (bool)_showParametersUI.GetValue(_original);
            set => _showParametersUI.SetValue(_original, value);
        }

        /// <summary>
        /// Creates a new wrapper, and so runs a fresh set of member lookups, on every call.
        /// </summary>
        public static SectionReportWrapper FromObject(object value) => new SectionReportWrapper(value);
    }
}
