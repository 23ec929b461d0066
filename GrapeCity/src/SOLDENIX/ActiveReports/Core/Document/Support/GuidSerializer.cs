/*
 * Stores a Guid as its 16 raw bytes; a short read makes the Guid constructor throw.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class GuidSerializer
	{
		public static Guid Load(BinaryReader reader)
		{
			byte[] array = reader.ReadBytes(16);
			return new Guid(array);
		}

		public static void Save(BinaryWriter writer, Guid guid)
		{
			writer.Write(guid.ToByteArray());
		}
	}
}
