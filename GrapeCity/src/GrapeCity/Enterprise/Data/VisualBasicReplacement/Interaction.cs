using VB = Microsoft.VisualBasic;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// Choose, IIf, Partition and Switch of Visual Basic as expressions call them, handing on to
    /// the Visual Basic runtime. Written from its callers.
    /// </summary>
    public static class Interaction
    {
        public static object Choose(double Index, params object[] Choice) => VB.Interaction.Choose(Index, Choice);

        public static object IIf(bool Expression, object TruePart, object FalsePart) => VB.Interaction.IIf(Expression, TruePart, FalsePart);

        public static string Partition(long Number, long Start, long Stop, long Interval) => VB.Interaction.Partition(Number, Start, Stop, Interval);

        public static object Switch(params object[] VarExpr) => VB.Interaction.Switch(VarExpr);
    }
}
