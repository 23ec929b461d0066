namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Border weight of a picture, as the BIFF8 OBJ line weight codes.
    /// </summary>
    public enum ImageLineWeight : byte
    {
        Hairline = 0,
        Single = 1,
        Double = 2,
        Thick = 3
    }
}
