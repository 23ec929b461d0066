using VB = Microsoft.VisualBasic;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The Is* tests of Visual Basic as expressions call them, handing on to the Visual Basic
    /// runtime. Written from its callers.
    /// </summary>
    public static class Information
    {
        public static bool IsArray(object VarName) => VB.Information.IsArray(VarName);

        public static bool IsDate(object Expression) => VB.Information.IsDate(Expression);

        public static bool IsDBNull(object Expression) => VB.Information.IsDBNull(Expression);

        public static bool IsError(object Expression) => VB.Information.IsError(Expression);

        public static bool IsNothing(object Expression) => VB.Information.IsNothing(Expression);

        public static bool IsNumeric(object Expression) => VB.Information.IsNumeric(Expression);
    }
}
