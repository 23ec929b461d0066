/*
 * Exposes the GUID of the UI context the implementer belongs to.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IUiContextProvider
  {
    Guid UiContextGuid { get; }
  }
}
