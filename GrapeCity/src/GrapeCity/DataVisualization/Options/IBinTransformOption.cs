/*
 * Transform that bins one field by the given steps into a named output field.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IBinTransformOption : ITransformOption , IOption
	{
		IBinOption bin { get; set; }
		string field { get; set; }
		string outputAs { get; set; }

    }
}
