/*
 * Resolves service contexts, either for a given GUID or without one.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IContextProvider
  {
    IServiceContext GetContext(Guid contextGuid);

    IServiceContext GetContext();
  }
}
