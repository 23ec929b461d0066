using System;
using System.Buffers;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal
{
#if !NETCOREAPP
    internal sealed class HashGenerator : IPkcs7SignatureGenerator
    {
        private readonly Pkcs7SignatureBuilder builder;
        public HashGenerator(Pkcs7SignatureBuilder builder)
        {
            this.builder = builder;
        }
        public (ReadOnlyMemory<byte>, ReadOnlyMemory<byte>) GetHash(ReadOnlySequence<byte> content)
        {
            return builder.GetHash(content);
        }
    }
#endif
}
