namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Indicates about external or user-defined report class.
    /// </summary>
    public readonly struct ExternalBaseClassInfo
    {
        /// <summary>
        /// Gets path to assembly where class is located.
        /// </summary>
        public string? AssemblyPath { get; }

        /// <summary>
        /// Gets full type name.
        /// </summary>
        public string? TypeFullName { get; }

        /// <summary>
        /// Constructor of ExternalBaseClassInfo result class.
        /// </summary>
        public ExternalBaseClassInfo(string? assemblyPath, string? typeFullName)
        {
            // Either value may be null. HasValue is true only when both are non-empty.
            AssemblyPath = assemblyPath;
            TypeFullName = typeFullName;
        }

        /// <summary>
        /// Indicates that both fields have been initialized.
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(AssemblyPath) && !string.IsNullOrEmpty(TypeFullName);
#pragma warning disable CS8625
        /// <summary>
        /// Both values are null, so HasValue is false. default(ExternalBaseClassInfo) behaves the
        /// same.
        /// </summary>
        public static readonly ExternalBaseClassInfo None = new ExternalBaseClassInfo(null, null);
    }
}
