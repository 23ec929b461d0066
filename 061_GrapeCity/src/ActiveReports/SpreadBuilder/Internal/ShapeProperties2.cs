namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Body of a drawing shape record: the shape id and its twelve flag bits.
    /// </summary>
    internal sealed class ShapeProperties2
    {
        public ShapeIdRecord spid = new ShapeIdRecord();
        public bool fGroup;
        public bool fChild;
        public bool fPatriarch;
        public bool fDeleted;
        public bool fOleShape;
        public bool fHaveMaster;
        public bool fFlipH;
        public bool fFlipV;
        public bool fConnector;
        public bool fHaveAnchor;
        public bool fBackground;
        public bool fHaveSpt;
    }
}
