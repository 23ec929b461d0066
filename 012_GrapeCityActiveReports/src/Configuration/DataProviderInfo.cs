/*
 * Holds the description of one data provider: its invariant name, factory type name, display name,
 * optional editor types, adapter and schema provider type names, and whether the query designer
 * applies. The constructors set every value, and nothing changes afterwards except the cached
 * assembly-qualified name. Built-in entries return the factory type string as given. Custom
 * entries resolve it to a loaded type the first time AssemblyQualifiedName is read.
 */
using System;

namespace GrapeCity.ActiveReports.Configuration
{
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
		/// Public entry point for custom providers: it always marks the provider custom and sets an
		/// empty display name, no editors, no schema provider and no query designer support.
		/// </summary>
		public DataProviderInfo(string invariantName, string assemblyQualifiedName, string adapterAssemblyQualifiedName)
			: this(invariantName, assemblyQualifiedName, (string)null, (Type)null, (Type)null, false, adapterAssemblyQualifiedName, (string)null, true)
		{
		}

		internal DataProviderInfo(string invariantName, string assemblyQualifiedName, string humanReadableName, bool queryDesignerSupported, string adapterAssemblyQualifiedName, string schemaProviderTypeName = null, bool isCustom = false)
			: this(invariantName, assemblyQualifiedName, humanReadableName, null, null, queryDesignerSupported, adapterAssemblyQualifiedName, schemaProviderTypeName, isCustom)
		{
		}

		internal DataProviderInfo(string invariantName, string assemblyQualifiedName, string humanReadableName, Type commandTextEditorType, Type connectStringEditorType, bool queryDesignerSupported, string adapterAssemblyQualifiedName, string schemaProviderTypeName = null, bool isCustom = false)
		{
			// An empty name is rejected the same way as null, so both checks raise
			// ArgumentNullException for "".
			if (string.IsNullOrEmpty(invariantName))
			{
				throw new ArgumentNullException("invariantName");
			}
			if (string.IsNullOrEmpty(assemblyQualifiedName))
			{
				throw new ArgumentNullException("assemblyQualifiedName");
			}
			if (humanReadableName == null)
			{
				humanReadableName = "";
			}
			_invariantName = invariantName;
			_assemblyQualifiedName = null;
			// The given type name is kept in _typeName, and _assemblyQualifiedName stays null
			// until the first read of AssemblyQualifiedName fills it.
			_typeName = assemblyQualifiedName;
			_humanReadableName = humanReadableName;
			_commandTextEditorType = commandTextEditorType;
			_connectStringEditorType = connectStringEditorType;
			_queryDesignerSupported = queryDesignerSupported;
			AdapterAssemblyQualifiedName = adapterAssemblyQualifiedName;
			SchemaProviderAssemblyQualifiedName = schemaProviderTypeName;
			IsCustom = isCustom;
		}

		public Type CommandTextEditorType => _commandTextEditorType;

		public Type ConnectStringEditorType => _connectStringEditorType;

		public string HumanReadableName => _humanReadableName;

		public string InvariantName => _invariantName;

		public string AssemblyQualifiedName
		{
			get
			{
				if (!string.IsNullOrEmpty(_assemblyQualifiedName))
				{
					return _assemblyQualifiedName;
				}
				if (!IsCustom)
				{
					_assemblyQualifiedName = _typeName;
					return _assemblyQualifiedName;
				}
				// The lookup ignores case and returns null instead of throwing, so an unresolvable
				// custom type yields null. Because nothing non-empty is cached, the lookup runs
				// again on the next read.
				var type = System.Type.GetType(_typeName, false, true);
				_assemblyQualifiedName = type?.AssemblyQualifiedName;
				return _assemblyQualifiedName;
			}
		}

		public string AdapterAssemblyQualifiedName { get; private set; }

		public string SchemaProviderAssemblyQualifiedName { get; private set; }

		public bool QueryDesignerSupported => _queryDesignerSupported;

		public bool IsCustom { get; }
	}
}
