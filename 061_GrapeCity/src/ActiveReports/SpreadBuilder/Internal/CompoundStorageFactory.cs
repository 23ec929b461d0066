/*
 * Picks the compound storage writer for a StorageType: EncryptionOnly yields a
 * CompoundFileWriter2, and every other value yields a PoiCompoundStorage.
 */
using System.ComponentModel;
using GrapeCity.CompoundDocument;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class CompoundStorageFactory
    {
        public static CompoundStorage CreateStorage(StorageType type)
        {
            switch (type)
            {
                case StorageType.EncryptionOnly:
                    return new CompoundFileWriter2();
                default:
                    return new PoiCompoundStorage();
            }
        }
    }
}
