/*
 * Tests whether this object applies to another object of type T.
 */
#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal interface IApplicable<T>
  {
    bool IsApplicable(T other);
  }
}
