/*
 * Base class for tablix builders: it stores a required TablixElementsFactory, rejecting null up
 * front so derived builders can use ElementsFactory without checks.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder
{
    internal class TablixElementsBuilder
    {
        protected TablixElementsFactory ElementsFactory { get; set; }
        public TablixElementsBuilder(TablixElementsFactory elementsFactory)
        {
            ElementsFactory = elementsFactory ?? throw new ArgumentNullException(nameof(elementsFactory));
        }
    }
}
