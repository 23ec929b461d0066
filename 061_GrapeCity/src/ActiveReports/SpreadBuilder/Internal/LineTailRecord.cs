namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Line and fill part of a BIFF8 OBJ record: colour index, line style and weight, automatic
    /// flag, arrowhead bits, line direction, and the fill flags of a picture.
    /// </summary>
    internal sealed class LineTailRecord
    {
        public byte icv;
        public byte lns;
        public byte lnw;
        public byte fAuto;
        public ushort es;
        public byte iqu;
        public byte fls;
        public byte fAutofill;
    }
}
