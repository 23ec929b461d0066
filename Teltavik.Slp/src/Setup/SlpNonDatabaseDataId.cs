namespace Teltavik.Slp.Setup
{
    /// <summary>
    /// Table ids of the non-database commands that SlpScaleCmd tests for. A non-database command
    /// carries its SlpNonDbScaleOp in m_nTableId, so each id is the matching operation.
    /// </summary>
    public enum SlpNonDatabaseDataId
    {
        Thermal = SlpNonDbScaleOp.ThermConfig,
        Prog    = SlpNonDbScaleOp.Program,
        Backup  = SlpNonDbScaleOp.Backup,
        Update  = SlpNonDbScaleOp.UpdateOS,
    }
}
