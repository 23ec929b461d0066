/*
 * Declares six void event handler delegates, each taking an object sender and its own event
 * argument type, such as PopupCloseArgs for SelectionChangedHandler and CodeCompletionRequest for
 * ValueChangedHandler.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal delegate void SelectionChangedHandler(object sender, PopupCloseArgs e);

    internal delegate void ValueChangedHandler(object sender, CodeCompletionRequest e);

    internal delegate void PositionChangedHandler(object sender, MemberInfoEventArgs e);

    internal delegate void ErrorOccurredHandler(object sender, CompletionResultEventArgs e);

    internal delegate void ItemAddedHandler(object sender, TextStyleEventArgs e);

    internal delegate void ItemRemovedHandler(object sender, ProviderShowEventArgs e);
}
