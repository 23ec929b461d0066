/*
 * Contract for producing a name for a control from its type.
 */
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;

public interface INameCreationService
{
    string CreateName(Type controlType);
}
