/*
 * Keeps the service provider it is constructed with in a private read-only field.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    public sealed class HelpService
    {
        private readonly IServiceProvider serviceProvider;

        public HelpService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }
    }
}
