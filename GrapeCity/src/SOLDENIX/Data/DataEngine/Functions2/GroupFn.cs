/*
 * Maps one query context to a sequence of query contexts.
 */
using System.Collections.Generic;

#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal delegate IEnumerable<QueryContext> GroupFn(QueryContext ctx);
}
