/*
 * Declares the scripting contract that COM clients use to log in to a server, pick a database,
 * import, export and add records, send data to scales, and read, define, enable or delete scales.
 * Nearly every operation returns a bool. The interface also exposes LastError and FailedImportPlus
 * as read-only strings, and scale definitions travel as SlpScriptingScaleDef objects.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;


namespace Teltavik.Slp.Scripting
{
    /// <summary>
    /// The fixed Guid gives the interface a stable COM identity. COM clients bind to it by that
    /// identity and by member order, so changing the Guid or reordering members breaks them.
    /// </summary>
    [Guid("77B52A15-3A51-3C34-BEBB-0FE78A276E45")]
    public interface IScripting
    {
        bool Login(string sUserName, string sPassword);
        bool LoginToHost(string sServerHost, int nServerPort, string sUserName, string sPassword);
        bool Logout();
        string LastError { get; }
        string FailedImportPlus { get; }
        int CommsTimeout { get; set; }
        bool ShowMessages { get; set; }

        bool SelectDatabase(string sDbName);
        bool ImportTextFileCustom(string sFileName, int nImportOperation, bool bMoveFile, bool bBackupFile, bool bSendToScales);
        bool ImportTextFileCustomEx(string sFileName, int nImportOperation, bool bMoveFile, bool bBackupFile, bool bSendToScales, int nImportDefinition);
        bool ImportTextFileEx(string sFileName, int nImportFormat, int nImportOperation, int nImportDataType, int nDescTextFormat,
                          bool bSendToScales);

        bool SendToScales(int nSendDataType, int nStartRecordNo, int nEndRecordNo);
        bool ExportTextFileEx(string sFileName, int nExportFormat, int nExportDataType, bool bOutputHeaders,
                          int nDescTextFormat, int nPriceZone, string sFieldList);
        bool PurgeOldBatches(int nKeepDays, bool bDeleteLoadErrors);
        bool AddRecords(int nImportDataType, string sColumnTitles, string sData);
        bool AddRecordsEx(int nImportOperation, int nImportDataType, int nDescTextFormat, bool bSendToScales, string sColumnTitles, string sData);

        bool LoadScaleConfig(string sScale, string sFileName);
        /// <summary>
        /// The scale log and status methods hand their text back through an out string alongside
        /// the bool result.
        /// </summary>
        bool GetScaleErrorLog(string sScale, out string sStatus);
        bool GetScaleStatus(string sScale, out string sStatus);
        bool GetScaleStatusEx(string sScale, out string sStatus, string sFileName);
        bool ClearScaleErrors(string sScale, bool bClearCommsErrors, bool bClearScaleErrors);
        


        bool EnableScale(string sScale, bool bEnable);
        bool EnableScaleByModel(int nModelID, bool bEnable);
        bool ClearProdDatabase();
        bool ReadProdFromScales();
        bool LoadSetup(string sFileName);
        bool CompareScalesVsDb(string sScale, int nDataType, bool bSyncScales);

        bool GetIzSocketServerSetting(out string sSetting);
        bool ImportIzProd(byte[] bytesReceived, int nScaleId, string sIpAddress);

        /// <summary>
        /// DefineScale and GetScales exchange SlpScriptingScaleDef objects, whose -1 and null
        /// fields mean a value was not given. DeleteScale takes only a host name.
        /// </summary>
        bool DefineScale(SlpScriptingScaleDef scaleDef);
        bool DeleteScale(string sHostName);
        SlpScriptingScaleDef[] GetScales();

        bool AddImageFile(int nScaleModel, int nFileNo, string sFilePath);
        bool DeleteImageFile(int nScaleModel,int nFileNo);

        bool ReadProdTranAlrezaTaiwan(string sExportPath);
    }
}
