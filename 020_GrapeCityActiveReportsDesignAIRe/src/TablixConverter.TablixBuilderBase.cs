/*
 * Holds a tablix elements factory for derived types to share; the constructor rejects a null
 * factory with ArgumentNullException.
 */
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class ElementsFactoryHolder
    {
        protected TablixElementsFactory ElementsFactory { get; set; }
        public ElementsFactoryHolder(TablixElementsFactory elementsFactory)
        {
            ElementsFactory = elementsFactory ?? throw new ArgumentNullException(nameof(elementsFactory));
        }
    }
}
