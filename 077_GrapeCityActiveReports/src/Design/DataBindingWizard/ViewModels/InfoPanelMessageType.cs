/*
 * Kind of message shown in an info panel, Success or Error. The using directives sit inside the
 * namespace, and Path is aliased to the wizard's own utility type.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotificationMessageTypes;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotifyingMessages;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Model;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.Converter;

    using Path = GrapeCity.ActiveReports.Design.DataBindingWizard.Utilities.Path;

    internal enum InfoPanelMessageType
    {
        Success,
        Error
    }
}
