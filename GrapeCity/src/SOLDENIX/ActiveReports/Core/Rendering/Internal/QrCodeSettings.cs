/*
 * Bundles the error correction level, version and symbol dimensions chosen for a QR code, with a
 * copy constructor and a check for whether the dimensions were set.
 */
using System;
using GrapeCity.ActiveReports.BarCodes.GC;
using GrapeCity.ActiveReports.BarCodes;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class QrCodeSettings
    {
        private QRCodeErrorLevel _errorLevel;
        private QrCodeVersion _version;
        private QrSymbolInfo _symbolInfo;
        internal QrCodeSettings() { }
        /// <summary>
        /// Copies the five counts into a new QrSymbolInfo so the copy and the source do not share
        /// one. source.SymbolInfo must be non-null, and a null source throws a plain Exception.
        /// </summary>
        internal QrCodeSettings(QrCodeSettings source)
        {
            if(source == null)
                throw new Exception("Argument do not correct!");
            ErrorLevel = source.ErrorLevel;
            Version = source.Version;
            SymbolInfo = new QrSymbolInfo
            {
                DataCapacity = source.SymbolInfo.DataCapacity,
                ColumnCount = source.SymbolInfo.ColumnCount,
                EccCount = source.SymbolInfo.EccCount,
                RowCount = source.SymbolInfo.RowCount,
                ModuleCount = source.SymbolInfo.ModuleCount
            };
        }
        internal QRCodeErrorLevel ErrorLevel { get { return _errorLevel; } set { _errorLevel = value; } }
        internal QrCodeVersion Version { get { return _version; } set { _version = value; } }
        internal QrSymbolInfo SymbolInfo { get { return _symbolInfo; } set { _symbolInfo = value; } }
        /// <summary>
        /// Reports default unless ModuleCount, ColumnCount, EccCount and RowCount are all positive,
        /// and DataCapacity is ignored. SymbolInfo is null after the parameterless constructor and
        /// must be set before this call.
        /// </summary>
        internal bool IsDefault()
        {
            if(SymbolInfo.ModuleCount > 0 && SymbolInfo.ColumnCount > 0 && SymbolInfo.EccCount > 0 && SymbolInfo.RowCount > 0)
                return false;
            return true;
        }
    }
}
