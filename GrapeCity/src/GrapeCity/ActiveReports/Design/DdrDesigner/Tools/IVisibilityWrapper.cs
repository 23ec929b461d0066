/*
 * Wraps an item's Hidden setting as an expression that can be read and written.
 */
#nullable disable
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

public interface IVisibilityWrapper
{
	ExpressionInfo Hidden { get; set; }
}
