/*
 * Declares six editor event delegates in the usual sender-plus-arguments shape. The argument type,
 * not the delegate name, decides what a handler receives: TextSelectionEventHandler, for example,
 * carries a CodeCompletionRequest.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal delegate void TextChangeEventHandler(object sender, CompletionEventArgs e);
    internal delegate void TextSelectionEventHandler(object sender, CodeCompletionRequest e);
    internal delegate void TextStateEventHandler(object sender, MemberDescriptionEventArgs e);
    internal delegate void TextLayoutEventHandler(object sender, CompletionResultEventArgs e);
    internal delegate void TextEditEventHandler(object sender, TextStyleEventArgs e);
    internal delegate void TextValidationEventHandler(object sender, CompletionShowEventArgs e);
}
