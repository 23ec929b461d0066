namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Option bits of a BIFF8 OBJ common-object header (selected, size with cells, move with
    /// cells, locked, grouped, hidden, visible, printed).
    /// </summary>
    internal sealed class ObjectOptionFlags
    {
        public bool fSel;
        public bool fAutoSize;
        public bool fMove;
        public bool fLocked = true;
        public bool fGrouped;
        public bool fHidden;
        public bool fVisible = true;
        public bool fPrint = true;
    }
}
