/*
 * Writes an Open XML package stream, encrypted under a password, into a compound storage document.
 * The document holds the encrypted bytes, the encryption parameters, and a data-space description
 * whose names tie them together. The stream overload rewinds the input, gets an encryption-only
 * storage from CompoundStorageFactory, fills it through ExportCore and serializes it to the
 * output. ExportCore encrypts first, because the salt, pwv and pwvh arrays it gets back are
 * written into EncryptionInfo. BinaryWriter writes every integer little-endian, four bytes wide
 * unless cast to UInt16.
 */
using GrapeCity.ActiveReports.SpreadBuilder.Internal;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;

namespace GrapeCity.SpreadBuilder
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EncryptedOpenXmlTools
    {
        /// <summary>
        /// A relative path is resolved against the process's current directory. FileMode.Create
        /// replaces any existing file, and the file is closed when the stream overload returns or
        /// throws.
        /// </summary>
        public static void Export(Stream inputStream, string path, string password)
        {
            if (!Path.IsPathRooted(path))
            {
                path = Path.GetFullPath(path);
            }

            using (var outStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                Export(inputStream, outStream, password);
            }
        }

        public static void Export(Stream inputStream, Stream outputStream, string password)
        {
            // The input must be seekable, because it is read from its start whatever its current
            // position, and its Length is stored later.
            inputStream.Position = 0;
            using (var doc = CompoundStorageFactory.CreateStorage(CompoundDocument.StorageType.EncryptionOnly))
            {
                // When the factory returns no storage, the input is copied to the output unchanged
                // and the password is not applied.
                if (doc == null)
                {
                    inputStream.CopyTo(outputStream);
                }
                else
                {
                    ExportCore(inputStream, doc, password);
                    doc.WriteToStream(outputStream);
                }
            }
        }

        private static void ExportCore(Stream inputStream, CompoundStorage stg, string password)
        {
            byte[] salt;
            byte[] pwv;
            byte[] pwvh;

            // EncryptToBytes reads the input and returns salt, pwv and pwvh, which
            // CreateEncryptionInfo writes byte for byte.
            var encrypted = PasswordEncryptor.EncryptToBytes(inputStream, password, out salt, out pwv, out pwvh);

            // inputStream.Length is the size before encryption, and it is recorded ahead of the
            // encrypted bytes.
            CreateEncryptedPackage(stg, encrypted, inputStream.Length);
            CreateEncryptionInfo(stg, salt, pwv, pwvh);
            CreateDataSpaces(stg);
        }

        private static void CreateDataSpaces(CompoundStorage stg)
        {
            // The storage name begins with the control character U+0006, which is part of the
            // name, as it is in the Primary stream's name.
            var dataSpacesStg = stg.CreateStorage("\x6" + "DataSpaces");
            CreateDataSpaceMap(dataSpacesStg);
            CreateDataSpaceInfo(dataSpacesStg);
            CreateTransformInfo(dataSpacesStg);
            CreateVersion(dataSpacesStg);
        }

        private static void CreateVersion(CompoundStorage stg)
        {
            // leaveOpen is true, so disposing the writer flushes it but leaves the stream open for
            // the storage, as with every writer in this class.
            using (var binWriter = new BinaryWriter(stg.CreateStream("Version"), Encoding.Unicode, true))
            {
                CreateUNICODELPP4("Microsoft.Container.DataSpaces", binWriter);
                // Three pairs of 16-bit values follow the name, each pair being 1 then 0, for 12
                // bytes in all.
                binWriter.Write((UInt16)1);
                binWriter.Write((UInt16)0);
                binWriter.Write((UInt16)1);
                binWriter.Write((UInt16)0);
                binWriter.Write((UInt16)1);
                binWriter.Write((UInt16)0);
            }
        }

        private static void CreateTransformInfo(CompoundStorage stg)
        {
            var transStg = stg.CreateStorage("TransformInfo");
            CreateStrongEncryptionTransform(transStg);
        }

        private static void CreateStrongEncryptionTransform(CompoundStorage stg)
        {
            var strongTransStg = stg.CreateStorage("StrongEncryptionTransform");
            CreatePrimary(strongTransStg);
        }

        private static void CreatePrimary(CompoundStorage stg)
        {
            using (var binWriter = new BinaryWriter(stg.CreateStream("\x6" + "Primary"), Encoding.Unicode, true))
            {
                // These Write calls take int literals, so each writes four bytes; only the values
                // cast to UInt16 write two.
                binWriter.Write(0x58);
                binWriter.Write(0x00000001);
                CreateUNICODELPP4("{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}", binWriter);
                CreateUNICODELPP4("Microsoft.Container.EncryptionTransform", binWriter);
                binWriter.Write((UInt16)1);
                binWriter.Write((UInt16)0);
                binWriter.Write((UInt16)1);
                binWriter.Write((UInt16)0);
                binWriter.Write((UInt16)1);
                binWriter.Write((UInt16)0);
                binWriter.Write(0);
                binWriter.Write(0);
                binWriter.Write(0);
                binWriter.Write(4);
            }
        }

        private static void CreateDataSpaceInfo(CompoundStorage stg)
        {
            var dataSpacesInfoStg = stg.CreateStorage("DataSpaceInfo");
            CreateStrongEncryptionDataSpace(dataSpacesInfoStg);
        }

        private static void CreateStrongEncryptionDataSpace(CompoundStorage stg)
        {
            using (var binWriter = new BinaryWriter(stg.CreateStream("StrongEncryptionDataSpace"), Encoding.Unicode, true))
            {
                binWriter.Write(0x8);
                binWriter.Write(0x1);
                // This name matches the storage created in CreateStrongEncryptionTransform, so
                // renaming one without the other breaks the match.
                CreateUNICODELPP4("StrongEncryptionTransform", binWriter);
            }
        }

        private static void CreateDataSpaceMap(CompoundStorage stg)
        {
            using (var binWriter = new BinaryWriter(stg.CreateStream("DataSpaceMap"), Encoding.Unicode, true))
            {
                binWriter.Write(0x8);
                binWriter.Write(0x1);
                binWriter.Write(0x68);
                binWriter.Write(0x01);
                binWriter.Write(0x0);
                // These two names match the root stream created by CreateEncryptedPackage and the
                // stream created by CreateStrongEncryptionDataSpace.
                CreateUNICODELPP4("EncryptedPackage", binWriter);
                CreateUNICODELPP4("StrongEncryptionDataSpace", binWriter);
            }
        }

        /// <summary>
        /// Writes a four-byte byte count, then the UTF-16 bytes, then two zero bytes when needed to
        /// keep the total a multiple of four. An odd character count leaves the byte count at 2 mod
        /// 4. For example, "StrongEncryptionDataSpace" has 25 characters and takes 4 + 50 + 2 = 56
        /// bytes, while "EncryptedPackage" has 16 and needs no padding.
        /// </summary>
        private static void CreateUNICODELPP4(string p, BinaryWriter binWriter)
        {
            var strArray = Encoding.Unicode.GetBytes(p);
            binWriter.Write(strArray.Length);
            binWriter.Write(strArray);

            //4-bytes alignment
            if (p.Length % 2 == 1)
            {
                binWriter.Write((UInt16)0);
            }
        }

        /// <summary>
        /// Pads the same way as CreateUNICODELPP4, but writes no length prefix and no terminator.
        /// The 65-character name in CreateEncryptionInfo becomes 130 bytes plus 2 bytes of padding.
        /// </summary>
        private static void CreateStringData(string p, BinaryWriter binWriter)
        {
            var strArray = Encoding.Unicode.GetBytes(p);
            binWriter.Write(strArray);

            //4-bytes alignment
            if (p.Length % 2 == 1)
            {
                binWriter.Write((UInt16)0);
            }
        }

        private static void CreateEncryptionInfo(CompoundStorage compDoc, byte[] salt, byte[] pwv, byte[] pwvh)
        {
            using (var binWriter = new BinaryWriter(compDoc.CreateStream("EncryptionInfo"), Encoding.Unicode, true))
            {
                binWriter.Write((UInt16)0x0003);
                binWriter.Write((UInt16)0x0002);
                binWriter.Write(0x00000024);
                binWriter.Write(0x000000A4);
                binWriter.Write(0x00000024);
                binWriter.Write(0x000000);
                binWriter.Write(0x0000660E);
                binWriter.Write(0x00008004);
                binWriter.Write(0x80);
                binWriter.Write(0x18);
                binWriter.Write(0x00000000);
                binWriter.Write(0x00000000);

                CreateStringData("Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)", binWriter);
                // These counts are written as constants, not taken from salt.Length or
                // pwvh.Length.
                binWriter.Write(0x00000010);
                binWriter.Write(salt);
                binWriter.Write(pwv);
                binWriter.Write(0x00000014);
                binWriter.Write(pwvh);
            }
        }
        private  static void CreateEncryptedPackage(CompoundStorage stg, byte[] encrypted, long length)
        {
            using (var binWriter = new BinaryWriter(stg.CreateStream("EncryptedPackage"), Encoding.Unicode, true))
            {
                // Write(long) puts the size as eight bytes, and the encrypted bytes follow
                // directly after it.
                binWriter.Write(length);
                binWriter.Write(encrypted);
            }
        }
    }
}
