/*
 * Thrown when loaded setup data cannot be read, such as an unaccepted type name or a version
 * outside the accepted range.
 */
using System;
using Teltavik.Slp.Resource ;

namespace Teltavik.Slp.Setup
{
	public class SlpSerializeException : System.Exception
	{
		public SlpSerializeException() : base(
			"\r\n**SlpSerializeException** : The file being loaded is not recognized. " +
			"The file may be from a more recent version of the software." 	)
		{
		}
		/// <summary>
		/// Used by CheckVersion to put both the file's version and the program's version into the
		/// message.
		/// </summary>
		public SlpSerializeException(int nObjVersion, int nVersion) : base(
			String.Format("**SlpSerializeException** : The file being loaded is not recognized. " +
			"The file may be from a more recent version of the software. " +
			"(nObjVersion[file] = {0}, nVersion[program] = {1})\n", nObjVersion, nVersion)
			)
		{
		}
	}
}
