/*
 * Declares a sealed component designer, hidden from editor browsing, that adds nothing to
 * ComponentDesigner.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class FieldDesigner : System.ComponentModel.Design.ComponentDesigner
    {
       
    }
}
