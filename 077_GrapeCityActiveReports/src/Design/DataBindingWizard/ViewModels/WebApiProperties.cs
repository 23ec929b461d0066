/*
 * Names of the Web API connection fields, RequestBody and Url, numbered 0 and 1. A file-level
 * alias makes Path mean the wizard's utility Path type.
 */
using System.Net.Http;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Constructor;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotificationMessageTypes;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotifyingMessages;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators;
using GrapeCity.BI.Data.DataProviders.WebApi;
using GrapeCity.BI.Data.DataProviders.WebApi.Common;
using GrapeCity.BI.Data.DataProviders.WebApi.Definition;
using Path = GrapeCity.ActiveReports.Design.DataBindingWizard.Utilities.Path;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum WebApiProperties
	{
		RequestBody,
		Url
	}
}
