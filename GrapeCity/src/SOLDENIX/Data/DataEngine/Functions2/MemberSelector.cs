/*
 * Filters or reorders a sequence of members of type T.
 */
using System.Collections.Generic;

#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal delegate IEnumerable<T> MemberSelector<T>(IEnumerable<T> members);
}
