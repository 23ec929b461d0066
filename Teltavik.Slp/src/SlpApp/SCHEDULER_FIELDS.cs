/*
 * Defines the scheduler record's field numbering along with the enums a schedule entry uses:
 * operation kind, item status, repeat type, and a parameterless callback type. The record holds
 * start and finish dates and times, a repeat setting, seven weekday fields, and ten action slots.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SCHEDULER_FIELDS : int
    {
        SCHEDULER_NO,
        DESCRIPTION,
        STARTDATE,
        STARTTIME,
        FINISHDATE,
        FINISHTIME,
        REPEATFLAG,
        REPEATTYPE,
        /// <summary>
        /// The weekday fields run from SUNDAY at 8 to SATURDAY at 14, in Sunday-first order.
        /// </summary>
        SUNDAY,
        MONDAY,
        TUESDAY,
        WEDNESDAY,
        THURSDAY,
        FRIDAY,
        SATURDAY,

        /// <summary>
        /// Ten action slots of three fields each follow. Slot n's ACTIONTYPE is 15 + 3(n-1), so
        /// slot 10's is at 42, its DATATOACTIVE is at 44, and END lands at 45.
        /// </summary>
        ACTIONTYPE1,
        MASTERDATATYPE1,
        DATATOACTIVE1,
        ACTIONTYPE2,
        MASTERDATATYPE2,
        DATATOACTIVE2,
        ACTIONTYPE3,
        MASTERDATATYPE3,
        DATATOACTIVE3,
        ACTIONTYPE4,
        MASTERDATATYPE4,
        DATATOACTIVE4,
        ACTIONTYPE5,
        MASTERDATATYPE5,
        DATATOACTIVE5,
        ACTIONTYPE6,
        MASTERDATATYPE6,
        DATATOACTIVE6,
        ACTIONTYPE7,
        MASTERDATATYPE7,
        DATATOACTIVE7,
        ACTIONTYPE8,
        MASTERDATATYPE8,
        DATATOACTIVE8,
        ACTIONTYPE9,
        MASTERDATATYPE9,
        DATATOACTIVE9,
        ACTIONTYPE10,
        MASTERDATATYPE10,
        DATATOACTIVE10,
        SCHEDULER_FIELDS_END
    }
    /// <summary>
    /// Operation kinds run from TextExport at 1 to ExportPluTotal at 20, with none at 0 and
    /// ScheduleOpType_End at 21.
    /// </summary>
    public enum ScheduleOpType : int
    {
        none = 0,
        TextExport,
        TextImport,
        ReadTotalsFromScales,
        CompactDb,
        BackupDb,
        EmailScaleStatus,
        LogScaleStatus,
        HostImport,
        BackupAndClearLog,
        DeleteAllPlu,
        PromoMsg,
        CurrencyConvert,
        TransactionData,
        DateTime,
        HostImportIngredients,
        ScaleOperationError,
        DeleteAllItem,
        CompareAndSyncPlu,
        ReceiveScaleData,
        ExportPluTotal,
        ScheduleOpType_End,
    }
    /// <summary>
    /// Statuses run from Disabled at 0 to EndedWithError at 5, with ScheduleItemSts_End at 6. Retry
    /// comes after the end marker at 7, so any loop or range check bounded by ScheduleItemSts_End
    /// leaves Retry out.
    /// </summary>
    public enum ScheduleItemSts : int
    {
        Disabled = 0,
        Waiting,
        Started,
        StartedWithError,
        Ended,
        EndedWithError,
        ScheduleItemSts_End,
        // Named by Teltavik.Slp.AppLogic (001)
        Retry,
    }

    /// <summary>
    /// Repeat types run from None at 0 to Monthly at 4, so ScheduleRepeatType_End is 5.
    /// </summary>
    public enum ScheduleRepeatType : int
    {
        None = 0,
        OnceOnly,
        Daily,
        Weekly,
        Monthly,
        ScheduleRepeatType_End,
    };

    /// <summary>
    /// Handlers receive no arguments, so they get nothing from the call itself about what changed.
    /// </summary>
    public delegate void ScheduleSetupEventDelegte();
}
