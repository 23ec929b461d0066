using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf
{
	/// <summary>
	/// Signs through the signature builder's own digest and signature (PdfSigner hands it to the builder for hash
	/// algorithms other than SHA-1 on runtimes before .NET 5).
	/// </summary>
	internal sealed class BuilderSignatureGenerator : IPkcs7SignatureGenerator
	{
		private readonly Pkcs7SignatureBuilder _builder;

		public BuilderSignatureGenerator(Pkcs7SignatureBuilder builder)
		{
			_builder = builder;
		}

		public (System.ReadOnlyMemory<byte>, System.ReadOnlyMemory<byte>) GetHash(System.Buffers.ReadOnlySequence<byte> content) => _builder.GetHash(content);
	}
}
