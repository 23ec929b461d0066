using System;
using System.IO;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A storage of a compound file being written: named streams and child storages, saved to a
    /// stream when the root is written.
    /// </summary>
    internal interface CompoundStorage : IDisposable
    {
        Stream CreateStream(string name);

        CompoundStorage CreateStorage(string name);

        void WriteToStream(Stream stream);
    }
}
