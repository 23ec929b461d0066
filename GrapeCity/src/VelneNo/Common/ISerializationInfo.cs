using System;

namespace VelneNo.Common
{
	/// <summary>
	///             Allows an object to control its own binary serialization and deserialization.
	/// </summary>
	internal interface ISerializationInfo
	{
		/// <summary>
		///                 Called in order to initializes the class object after deserialization.
		///             </summary>
		void Load();

		/// <summary>
		///                 Called on deserialization in order to complete object references.
		///             </summary>
		/// <param name="Obj">Object to fixup references of.</param>
		void FixupReferences(Object Obj);
	}
}
