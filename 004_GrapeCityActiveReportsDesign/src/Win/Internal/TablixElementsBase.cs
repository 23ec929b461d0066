/*
 * Base for tablix element builders. It holds the factory they create elements with and throws
 * ArgumentNullException at construction when that factory is null.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class TablixElementsBase
{
	protected TablixFactory ElementsFactory { get; set; }

	public TablixElementsBase(TablixFactory elementsFactory)
	{
		ElementsFactory = elementsFactory ?? throw new ArgumentNullException("elementsFactory");
	}
}
