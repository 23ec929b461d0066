/*
 * Transform that pairs a calculate string with the name it outputs as.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface ICalculateTransformOption : ITransformOption, IOption
	{
		string calculate { get; set; }
		string outputAs { get; set; }
	}
}
