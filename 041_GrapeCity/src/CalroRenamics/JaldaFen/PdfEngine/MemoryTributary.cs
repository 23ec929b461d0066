using System.IO;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its callers (PsPages, PdfExport): the seekable, growable in-memory
	/// stream that a PDF is first written into. Callers use only Stream members, so it is a MemoryStream.
	/// </summary>
	internal sealed class MemoryTributary : MemoryStream
	{
	}
}
