/*
 * Writes the workbook-level opening records of a BIFF8 stream through a RecordManager: the BOF,
 * then the security block, then the external link table. Most records go through the registered
 * serializers by RecordId, while the password record is written byte by byte to the manager's
 * writer. WriteSecurity returns the generated salt through an out parameter, null when the
 * workbook has no password. WriteExternalData stores the link table on the context so the
 * serializers it triggers, ExternalBookRecord among them, can find their entries by index.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class BiffWorkbookWriter : WorkbookWriter
    {
        public override void WriteBOF(RecordManager manager, WorkbookContext context)
        {
            manager.WriteRecord(RecordId.BofBiff8, context);
        }
        public override void WriteSecurity(RecordManager manager, WorkbookContext context, out byte[] salt)
        {
            // The password record is written before WRITEACCESS and FILESHARING; reordering these
            // calls changes the record order in the file.
            WritePassword(manager, context, out salt);
            WriteWriteAccess(manager, context);
            WriteFileSharing(manager, context);
        }

        private void WritePassword(RecordManager manager, WorkbookContext context, out byte[] salt)
        {
            // salt stays null and nothing is written when Password is null or empty.
            salt = null;
            string password = context.Workbook.Password;
            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            var binaryWriter = manager.BinaryWriter;
            // Record id 0x002F (FILEPASS in BIFF8), written directly instead of through
            // WriteRecord.
            binaryWriter.Write((ushort)0x0002F);
            // Body length 54 = three 16-bit fields (6 bytes) plus the 16-byte salt, 16-byte
            // verifier and 16-byte verifier hash written below; changing any field size means
            // changing this total.
            ushort data = (ushort)((32 + 2 * 11));
            binaryWriter.Write(data);
            var data1 = (ushort)1;
            binaryWriter.Write(data1);
            var data2 = (ushort)1;
            var data3 = (ushort)1;
            binaryWriter.Write(data2);
            binaryWriter.Write(data3);
            salt = Rc4Encryption.GenerateSalt(16);
            binaryWriter.Write(salt);
            byte[] encrVerifier;
            byte[] encrVerifierHash;
            // The verifier and its hash come from an RC4 key derived from the salt, the password
            // and block number 0; the same salt is handed back to the caller.
            Rc4Encryption.GenerateVerifier(Rc4Encryption.GetRC4Key(salt, password, 0u), out encrVerifier, out encrVerifierHash);
            binaryWriter.Write(encrVerifier);
            binaryWriter.Write(encrVerifierHash);
        }
        private void WriteWriteAccess(RecordManager manager, WorkbookContext context)
        {
            manager.WriteRecord(RecordId.WriteAccess, context);
        }
        private void WriteFileSharing(RecordManager manager, WorkbookContext context)
        {
            manager.WriteRecord(RecordId.FileSharing, context);
        }
        public override void WriteExternalData(RecordManager manager, WorkbookContext context)
        {
            if (context.Workbook.Context != null)
            {
                // The table is stored on the context even when it holds no SupBooks.
                var ExternSheet = ExternalBookTable.FromExternalDataBlock(context.Workbook.Context);
                context.ExternalData = ExternSheet;
                // The link table starts with a SUPBOOK: a workbook with no external books writes no EXTERNSHEET either.
                if (ExternSheet.SupBooks.Count == 0)
                    return;

                // One IndexedWorkbookContext is reused: Index picks the SupBook and Index2 the
                // extern name within it, and the registered serializers read both back.
                var wrec = new IndexedWorkbookContext(context);
                for (var i = 0; i < ExternSheet.SupBooks.Count; i++)
                {
                    wrec.Index = i;
                    manager.WriteRecord(RecordId.SupBook, wrec);
                    var externSupBook = (ExternalBookTable.ExternalBook)(ExternSheet.SupBooks[i]);
                    for (var j = 0; j < externSupBook.ExternNames.Count; j++)
                    {
                        wrec.Index2 = j;
                        manager.WriteRecord(RecordId.ExternName, wrec);
                    }
                }
                // A single EXTERNSHEET follows all SupBook and ExternName groups, using the same
                // wrapper with Index and Index2 left at their last values.
                manager.WriteRecord(RecordId.ExternSheet, wrec);
            }
        }
    }
}
