/*
 * Immutable record pairing a selection callback with a single-selection flag.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal record SelectionSettings(Action SelectionAction, bool IsSingleSelection);
}
