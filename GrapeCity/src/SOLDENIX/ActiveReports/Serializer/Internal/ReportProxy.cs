/*
 * Wraps any report object and reads or writes its IsSerializing, MasterReport and Name properties
 * by reflection, looking each property up once in the constructor.
 */
using System.Reflection;

namespace GrapeCity.ActiveReports.Serializer.Internal
{
    internal class ReportProxy
    {
        private readonly object _original;
        private PropertyInfo _isSerializingProperty;
        private PropertyInfo _masterReportProp;
        private PropertyInfo _nameProp;
        public ReportProxy(object original)
        {
            _original = original;
            // GetProperty yields null when the type lacks the property, which the accessors below
            // treat as false or a skipped write.
            _isSerializingProperty = original.GetType().GetProperty("IsSerializing");
            _masterReportProp = original.GetType().GetProperty("MasterReport");
            _nameProp = original.GetType().GetProperty("Name");
        }

        public bool IsSerializing
        {
            get => (bool?)_isSerializingProperty?.GetValue(_original, null) ?? false;
            set => _isSerializingProperty?.SetValue(_original, value, null);
        }

        public bool MasterReport
        {
            get => (bool?)_masterReportProp?.GetValue(_original, null) ?? false;
        }

        /// <summary>
        /// Name has no null check, so the wrapped type must expose Name.
        /// </summary>
        public string Name => (string)_nameProp.GetValue(_original, null);

        public static ReportProxy FromObject(object value) => new ReportProxy(value);
    }
}
