/*
 * Counts an object as an array only when its runtime type name is List`1; null gives false.
 */
namespace GrapeCity.DataVisualization.TypeScript
{
    public sealed class Array
    {
        public static bool isArray(object obj)
        {
            if(null == obj)
             {
                return false;
            }
            return obj.GetType().Name == "List`1";
        }
    }
}
