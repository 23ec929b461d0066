/*
 * Saves a T to a BinaryWriter and loads one back from a BinaryReader.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
	internal interface IBinaryPersist<T>
	{
		void Save(T item, BinaryWriter writer);
		T Load(BinaryReader reader);
	}
}
