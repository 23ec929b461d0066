using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	/// <summary>
	/// Attaches RootObjectTypeDescriptor to every root object type.
	/// </summary>
	public class RootObjectTypeDescriptionProvider : TypeDescriptionProvider
	{
		private Type _serializationManagerType;

		// The package registers it over the root type's present provider, with the serialization
		// manager type the descriptor names.
		public RootObjectTypeDescriptionProvider(Type rootType, Type serializationManagerType)
			: base(TypeDescriptor.GetProvider(rootType))
		{
			_serializationManagerType = serializationManagerType;
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			var returnValue = new RootObjectTypeDescriptor(base.GetTypeDescriptor(objectType, instance), _serializationManagerType);
			return returnValue;
		}
	}
}
