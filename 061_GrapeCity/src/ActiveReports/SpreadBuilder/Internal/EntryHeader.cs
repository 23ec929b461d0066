using System;
using System.Runtime.InteropServices;
using CDM = GrapeCity.CompoundDocument.Managed;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    [StructLayout(LayoutKind.Explicit)]
    internal class EntryHeader
    {
        /// <summary>
        /// Storage name 
        /// </summary>
        [FieldOffsetAttribute(0), MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)64, ArraySubType = UnmanagedType.U1)]
        public byte[] Name;  //char * name, Unicode 
        /// <summary>
        /// Name length in bytes 
        /// </summary>
        [FieldOffsetAttribute(64)]
        public ushort NameLength;  //WCHAR
        /// <summary>
        /// Type of object 
        /// </summary>
        [FieldOffsetAttribute(66)]
        public CDM::EntryType Type;
        /// <summary>
        /// Color
        /// </summary>
        [FieldOffsetAttribute(67)]
        public CDM::DirColor Color = CDM::DirColor.Black;  //Color -- 0 for Black, 1 for Red
        /// <summary>
        /// Left sibling stream Id 
        /// </summary>
        [FieldOffsetAttribute(68)]
        public uint LeftEntry = 0xFFFFFFFF;
        /// <summary>
        /// Right sibling stream Id 
        /// </summary>
        [FieldOffsetAttribute(72)]
        public uint RightEntry = 0xFFFFFFFF;
        /// <summary>
        /// Child stream Id, if any 
        /// </summary>
        [FieldOffsetAttribute(76)]
        public uint Child = 0xFFFFFFFF;
        /// <summary>
        /// Class id
        /// </summary>
        [FieldOffsetAttribute(80)]
        public Guid ClsId;
        /// <summary>
        /// user flags
        /// </summary>
        [FieldOffsetAttribute(96)]
        public uint flags;
        /// <summary>
        /// Windows FILETIME structure 
        /// </summary>
        [FieldOffsetAttribute(100)]
        public ulong time1;
        /// <summary>
        /// Windows FILETIME structure 
        /// </summary>
        [FieldOffsetAttribute(108)]
        public ulong time2;
        /// <summary>
        /// starting sector, if user stream 
        /// </summary>
        [FieldOffsetAttribute(116)]
        public uint StartingSector;
        /// <summary>
        /// size, in bytes, if user stream 
        /// </summary>
        [FieldOffsetAttribute(120)]
        public uint SizeLow;
        /// <summary>
        /// size, in bytes, if user stream 
        /// </summary>
        [FieldOffsetAttribute(124)]
        public uint SizeHigh;
    }
}
