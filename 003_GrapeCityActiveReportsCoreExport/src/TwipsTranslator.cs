// Written for the build: a render context that writes lengths itself (declared in no version of the tree; the border
// renderer asks for it). No context of the tree is one, so lengths go through HtmlFormatter.
namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal interface TwipsTranslator
    {
        string TranslateTwips(float twips);
    }
}
