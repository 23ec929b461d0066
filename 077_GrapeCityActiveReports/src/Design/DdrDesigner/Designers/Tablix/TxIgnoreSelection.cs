namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Базовый класс для графического объекта ignoreSelection.
    /// </summary>
    internal class TxIgnoreSelection
    { }
}
