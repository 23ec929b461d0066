/*
 * Colour option given as one CSS colour string.
 */
namespace GrapeCity.DataVisualization.Options
{
    public interface ICssColorOption: IColorOption
    {
        string color { get; set; }
		
	}
}
