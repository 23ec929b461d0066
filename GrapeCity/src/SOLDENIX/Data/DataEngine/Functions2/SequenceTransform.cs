/*
 * Transforms an input sequence into an output sequence of the same element type.
 */
using System.Collections.Generic;

#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal delegate IEnumerable<T> SequenceTransform<T>(IEnumerable<T> input);
}
