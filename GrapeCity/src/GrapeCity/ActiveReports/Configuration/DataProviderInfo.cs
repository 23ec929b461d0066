using System;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Information about a registered data provider.
    /// </summary>
    public struct DataProviderInfo
    {
        private readonly Type _commandTextEditorType;
        private readonly Type _connectStringEditorType;
        private readonly string _humanReadableName;
        private readonly string _invariantName;
        private string _assemblyQualifiedName;
        private string _typeName;
        private readonly bool _queryDesignerSupported;

        /// <summary>
        /// The invariant and type names must be non-empty, and a null display name is stored as "".
        /// The type name is resolved lazily in AssemblyQualifiedName.
        /// </summary>
        internal DataProviderInfo(string invariantName, string assemblyQualifiedName, string humanReadableName,
            Type commandTextEditorType, Type connectStringEditorType, bool queryDesignerSupported, string adapterAssemblyQualifiedName,
            string schemaProviderAssemblyQualifiedName = null, bool isCustom = false)
        {
            if (string.IsNullOrEmpty(invariantName))
                throw new ArgumentNullException("invariantName");

            if (string.IsNullOrEmpty(assemblyQualifiedName))
                throw new ArgumentNullException("assemblyQualifiedName");

            if (humanReadableName == null)
                humanReadableName = "";

            _invariantName = invariantName;
            // Left unset on purpose so the first read of AssemblyQualifiedName fills it in.
            _assemblyQualifiedName = null;
            _typeName = assemblyQualifiedName;
            _humanReadableName = humanReadableName;
            _commandTextEditorType = commandTextEditorType;
            _connectStringEditorType = connectStringEditorType;
            _queryDesignerSupported = queryDesignerSupported;
            AdapterAssemblyQualifiedName = adapterAssemblyQualifiedName;
            SchemaProviderAssemblyQualifiedName = schemaProviderAssemblyQualifiedName;
            IsCustom = isCustom;
        }

        internal DataProviderInfo(string invariantName, string assemblyQualifiedName, string humanReadableName,
            bool queryDesignerSupported, string adapterAssemblyQualifiedName,
            string schemaProviderAssemblyQualifiedName = null, bool isCustom = false) :
            this(invariantName, assemblyQualifiedName, humanReadableName, null, null, queryDesignerSupported, adapterAssemblyQualifiedName, schemaProviderAssemblyQualifiedName, isCustom)
        {
        }

        /// <summary>
        /// Type of Command Text Editor dialog (can be null).
        /// </summary>
        public Type CommandTextEditorType
        {
            get { return _commandTextEditorType; }
        }

        /// <summary>
        /// Type of Connect String Editor dialog (can be null).
        /// </summary>
        public Type ConnectStringEditorType
        {
            get { return _connectStringEditorType; }
        }

        /// <summary>
        /// Human readable name (can be empty, but never null).
        /// </summary>
        public string HumanReadableName
        {
            get { return _humanReadableName; }
        }

        /// <summary>
        /// Invariant name of data provider factory.
        /// </summary>
        public string InvariantName
        {
            get { return _invariantName; }
        }

        /// <summary>
        /// Assembly qualified name of data provider factory. For custom providers it is resolved from the type name
        /// on first access and is null if the type cannot be found.
        /// </summary>
        public string AssemblyQualifiedName
        {
            get
            {
                // Caches only a non-empty result, so an unresolved custom type is looked up again
                // on every read.
                if (!string.IsNullOrEmpty(_assemblyQualifiedName))
                    return _assemblyQualifiedName;

                if (IsCustom)
                {
                    // Lookup ignores case and does not throw; null means the type could not be
                    // found.
                    var sourceType = Type.GetType(_typeName, false, true);
                    // Because this is a struct, the cached value stays only in the copy that was
                    // read, not in copies held elsewhere.
                    _assemblyQualifiedName = sourceType != null
                        ? sourceType.AssemblyQualifiedName
                        : null;
                }
                else
                {
                    _assemblyQualifiedName= _typeName;
                }

                return _assemblyQualifiedName;
            }
        }

        public string AdapterAssemblyQualifiedName { get; private set; }

        public string SchemaProviderAssemblyQualifiedName { get; private set; }

        /// <summary>
        /// Supports Query Designer (can use Resource Editor)
        /// </summary>
        public bool QueryDesignerSupported
        {
            get { return _queryDesignerSupported; }
        }

        public bool IsCustom { get; }
    }
}
