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

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			// _serializationManagerType is never assigned here, so the descriptor receives null
			// and keeps the base attributes.
			var returnValue = new RootObjectTypeDescriptor(base.GetTypeDescriptor(objectType, instance), _serializationManagerType);
			return returnValue;
		}
	}
}
