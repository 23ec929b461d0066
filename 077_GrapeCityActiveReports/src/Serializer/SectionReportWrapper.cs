/*
 * Reads and writes a report object's IsSerializing, MasterReport, Name and ResourceLocator
 * properties through reflection, so callers need no compile-time reference to the report type.
 * Property lookups happen once in the constructor. A missing property reads as false or null, and
 * writes to it are ignored.
 */
namespace GrapeCity.ActiveReports.Serializer
{
    using System;
    using System.Reflection;

    internal class SectionReportWrapper
    {
        private readonly object _original;
        private PropertyInfo _isSerializingProperty;
        private PropertyInfo _masterReportProp;
        private PropertyInfo _nameProp;
        private PropertyInfo _resourceLocatorProp;

        public SectionReportWrapper(object original)
        {
            _original = original;
            // original must be non-null, since GetType is called on it for each lookup.
            _isSerializingProperty = original.GetType().GetProperty("IsSerializing");
            _masterReportProp = original.GetType().GetProperty("MasterReport");
            _nameProp = original.GetType().GetProperty("Name");
            _resourceLocatorProp = original.GetType().GetProperty("ResourceLocator");
        }

        public bool IsSerializing
        {
            get { return (bool)(_isSerializingProperty?.GetValue(_original, null) ?? false); }
            set { _isSerializingProperty?.SetValue(_original, value, null); }
        }

        public bool MasterReport
        {
            get { return (bool)(_masterReportProp?.GetValue(_original, null) ?? false); }
        }

        public string Name
        {
            get { return (string)_nameProp?.GetValue(_original, null); }
        }

        public bool IsSectionReport
        {
            // Walks the base type chain, so any class derived from
            // GrapeCity.ActiveReports.SectionReport also counts; namespace and name must match
            // exactly.
            get
            {
                var type = _original.GetType();
                while (type != null)
                {
                    if (type.Namespace == "GrapeCity.ActiveReports" && type.Name == "SectionReport")
                    {
                        return true;
                    }

                    type = type.BaseType;
                }

                return false;
            }
        }

        public void SetBaseUri(Uri baseUri)
        {
            if (_resourceLocatorProp == null)
            {
                return;
            }

            var resourceLocator = _resourceLocatorProp.GetValue(_original, null);
            if (resourceLocator == null)
            {
                return;
            }

            var baseUriProp = resourceLocator.GetType().GetProperty("BaseUri");
            if (baseUriProp == null || baseUriProp.SetMethod == null)
            {
                return;
            }

            baseUriProp.SetValue(resourceLocator, baseUri, null);
        }

        public static SectionReportWrapper FromObject(object value)
        {
            // Always returns a new wrapper, even for objects that have none of the looked-up
            // properties.
            return new SectionReportWrapper(value);
        }
    }
}
