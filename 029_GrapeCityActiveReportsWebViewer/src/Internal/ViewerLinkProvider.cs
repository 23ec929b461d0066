/*
 * Builds the link strings that the HTML and SVG page exporters place in the data-action attribute,
 * covering bookmarks, drillthrough, hyperlinks, visibility toggles, sorting, slicing and parameter
 * application. Each public overload checks its input and then funnels into a few builders that
 * serialize an anonymous object to JSON. Bookmark targets get sequential indices from a map kept
 * per instance, so the same name gives the same target on every call. Hyperlinks pass through an
 * optional rewrite callback or a javascript-scheme filter. Toggle and sort icons are returned as
 * base64 SVG data URIs, chosen by the state of the area's interactivity controller.
 */
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal sealed class ViewerLinkProvider
        : GrapeCity.ActiveReports.Core.Export.Html.Page.ILinkProvider,
          GrapeCity.ActiveReports.Export.Svg.Page.ILinkProvider,
          GrapeCity.ActiveReports.Export.Svg.Page.IActionLinkProvider,
          GrapeCity.ActiveReports.Export.Svg.Page.IInteractiveLinkProvider
    {
        /// <summary>
        /// Maps each bookmark target name to an index in the order names are first requested. It
        /// lives as long as the provider instance.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _anchorMap = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Ids of interactivity areas that FindInteractionArea looks for when choosing icons.
        /// </summary>
        private const string ToggleKey = ".toggle";
        private const string SortKey = ".sorting";
        /// <summary>
        /// Optional hyperlink rewriter. When it is set, it replaces the javascript-scheme check,
        /// and returning null or empty suppresses the link.
        /// </summary>
        private readonly Func<string, string> _onHyperlink;
        private const string CollapsedStateName = "Collapsed";

        public ViewerLinkProvider(Func<string, string> onHyperlink)
        {
            _onHyperlink = onHyperlink;
        }

        /// <summary>
        /// Used only by GenerateLinkForBookmarkAction. While it is unset, bookmark actions produce
        /// null.
        /// </summary>
        public BookmarkService BookmarkService { get; set; }

        public string BookmarkLink(IMetadataDictionaryEntry entry)
        {
            if (entry == null)
                return string.Empty;
            // The page number comes from the page that holds the entry's layout area.
            return BookmarkLink(entry.ID, entry.LayoutArea.Page.PageNumber);
        }

        public string BookmarkLink(string id, int pageNumber)
        {
            // The first id seen, on page 3, gives
            // {"bookmark":{"target":"bookmark_0","pageNumber":"3"}}. The page number is sent as an
            // invariant-culture string.
            return SerializeAction(new
            {
                bookmark = new
                {
                    target = BookmarkLinkTarget(id),
                    pageNumber = pageNumber.ToString(CultureInfo.InvariantCulture)
                }
            });
        }
        public string BookmarkLinkTarget(string targetName) => "bookmark_" + GetAnchorIndex(targetName);

        /// <summary>
        /// Document map links and targets are never produced; both methods return an empty string.
        /// </summary>
        public string DocumentMapLink(IMetadataDictionaryEntry dictionaryEntry)
        {
            return string.Empty;
        }

        public string DocumentMapTarget(string targetName)
        {
            return string.Empty;
        }

        public string DrillthroughLink(IAction action)
        {
            // A missing action, drillthrough or report name yields an empty string, so no link is
            // emitted.
            if (action == null || action.Drillthrough == null || string.IsNullOrEmpty(action.Drillthrough.ReportName))
                return string.Empty;
            return DrillthroughLink(action.Drillthrough.ReportName, action.Drillthrough.Parameters);
        }

        public string DrillthroughLink(string reportName, DrillthroughParameter[] parameters)
        {
            // A name with no extension gets ".rdlx", so "Sales" becomes "Sales.rdlx" while
            // "Sales.rdl" stays as it is.
            if (!Path.HasExtension(reportName))
                reportName += ".rdlx";

            return SerializeAction(new
            {
                drillthrough = WebUtility.HtmlEncode(reportName),
                parameters
            });
        }

        public string VisibilityToggleLink(ILayoutArea layoutArea)
        {
            // The key is null when the area's owner is not a toggle controller or is not a toggle,
            // which leads to an empty link.
            var toggleUrl = GetToggleAreaActionKey(layoutArea);
            return VisibilityToggleLink(toggleUrl);
        }
        public string VisibilityToggleLink(string toggleUrl)
        {
            if (string.IsNullOrEmpty(toggleUrl))
                return string.Empty;
            // The "toggle" discriminator separates this payload from the "sort" payload, which
            // uses the same toggleUrl field.
            return SerializeAction(new
            {
                toggle = "toggle",
                toggleUrl
            });
        }

        private static string GetToggleAreaActionKey(ILayoutArea layoutArea)
        {
            if (!(layoutArea.ContentRange.Owner is IToggleController contentArea)
                || !contentArea.IsToggle)
            {
                return null;
            }

            return contentArea.ActionKey;
        }

        private static string GetSortingAreaActionKey(ILayoutArea layoutArea)
        {
            if (!(layoutArea.ContentRange.Owner is ISortingController contentArea)
                || !contentArea.CanSort)
            {
                return null;
            }
            return contentArea.ActionKey;
        }

        public string Hyperlink(IAction action)
        {
            if (action == null)
                return string.Empty;
            return Hyperlink(action.HyperLink);
        }

        public string Hyperlink(string link)
        {
            if (string.IsNullOrEmpty(link))
                return string.Empty;

            if (_onHyperlink != null)
                link = _onHyperlink(link);
            else
            {
                // Without a callback, absolute URIs with the javascript scheme are dropped.
                // Relative links and links that cannot be parsed pass through.
                if (Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out var uri))
                {
                    if (uri.IsAbsoluteUri && uri.Scheme == "javascript")
                        return string.Empty;
                }
            }
            // Checked again because the callback may return null or empty to suppress the link.
            if (string.IsNullOrEmpty(link))
                return string.Empty;
            link = ViewerUtilities.TryEncodeUrl(link);
            return SerializeAction(new
            {
                hyperlink = link
            });
        }

        public string SortingToggleImageLink(ILayoutArea layoutArea)
        {
            // The icon follows the state of the ".sorting" area. "None" gives the unsorted icon,
            // "Ascending" gives the ascending one, and any other state, including null, gives
            // descending.
            var sortingArea = FindInteractionArea(layoutArea, SortKey);
            if (sortingArea == null)
                return string.Empty;
            if (string.Compare(sortingArea.ControllerState, "None", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return SortingNoneImage;
            }
            return string.Compare(sortingArea.ControllerState, "Ascending", StringComparison.OrdinalIgnoreCase) == 0 ? SortingAscImage : SortingDescImage;
        }

        public string SortingToggleLink(ILayoutArea layoutArea)
        {
            // The key is null when the owner is not a sorting controller or cannot sort, which
            // produces an empty link.
            var sortUrl = GetSortingAreaActionKey(layoutArea);
            return SortingToggleLink(sortUrl);
        }

        public string SortingToggleLink(string sortUrl)
        {
            if (string.IsNullOrEmpty(sortUrl))
                return string.Empty;
            return SerializeAction(new
            {
                toggle = "sort",
                toggleUrl = sortUrl,
            });
        }

        public string VisibilityToggleImageLink(ILayoutArea layoutArea)
        {
            var toggleArea = FindInteractionArea(layoutArea, ToggleKey);
            if (toggleArea == null)
                return string.Empty;
            // Only the state "Collapsed", in any case, gives the collapsed icon; any other state,
            // including null, gives the expanded one.
            return string.Equals(toggleArea.ControllerState, CollapsedStateName, StringComparison.OrdinalIgnoreCase)
                ? CollapsedImage
                : ExpandedImage;
        }

        /// <summary>
        /// Returns the first interactivity area whose Id matches the key exactly and
        /// case-sensitively. A null area or area list yields null.
        /// </summary>
        private InteractiveArea FindInteractionArea(ILayoutArea layoutArea, string actionKey)
        {
            if (layoutArea == null)
                return null;
            var areas = layoutArea.InteractivityAreas;
            if (areas == null)
                return null;
            return areas.FirstOrDefault(e => e.Id == actionKey);
        }

        /// <summary>
        /// The icons are built once, when the type is initialized, so each call returns a ready
        /// data URI.
        /// </summary>
        private static string CollapsedImage = GetImageAsSrc("<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" width=\"8px\" height=\"8px\" viewBox=\"0 0 140 140\"><path d=\"M 10 10 h 120 v 120 h -120 z\" stroke=\"DarkCyan\" stroke-width=\"10\" fill=\"none\"/><path d=\"M 30 70 h 80 M 70 30 v 80\" stroke=\"Black\" stroke-width=\"10\"/></svg>");
        private static string ExpandedImage = GetImageAsSrc("<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" width=\"8px\" height=\"8px\" viewBox=\"0 0 140 140\"><path d=\"M 10 10 h 120 v 120 h -120 z\" stroke=\"DarkCyan\" stroke-width=\"10\" fill=\"none\"/><path d=\"M 30 70 h 80\" stroke=\"Black\" stroke-width=\"10\"/></svg>");

        private static string SortingNoneImage = GetImageAsSrc(SvgConstants.None);
        private static string SortingAscImage = GetImageAsSrc(SvgConstants.Ascending);
        private static string SortingDescImage = GetImageAsSrc(SvgConstants.Descending);

  
        private static string GetImageAsSrc(string svgContent)
        {
            // The SVG text is UTF-8 encoded and then base64 encoded, so it can serve as an image
            // source without escaping.
            var svg = $"data:image/svg+xml;base64,{Convert.ToBase64String(Encoding.UTF8.GetBytes(svgContent))}";
            return svg;
        }
        /// <summary>
        /// The name of the attribute in which the exporters place these action payloads.
        /// </summary>
        public string DataAttributeName => "data-action";

        /// <summary>
        /// Each slicer's action key is turned into a string. An action with no slicers gives an
        /// empty string instead of an empty slice payload.
        /// </summary>
        private string GenerateLinkForSliceAction(SliceAction action)
        {
            if (action == null || action.Slicers.Length == 0)
                return string.Empty;

            var slicers = action.Slicers.Select(e => e.GenerateActionKey().ToString()).ToArray();
            return SerializeSliceAction(slicers); ;
        }

        /// <summary>
        /// Shared by the slice and applyParameters payloads, which write enums as names and
        /// DateTimes through DateTimeJsonConverter. SerializeAction uses the default settings
        /// instead.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions()
        {
            Converters = { new JsonStringEnumConverter(), new DateTimeJsonConverter() }
        };
 
        private string SerializeSliceAction(string[] slicers)
        {
            // The array is serialized first, so the slice value is a JSON string holding the array
            // text rather than a nested array.
            return JsonSerializer.Serialize(new
            {
                slice = JsonSerializer.Serialize(slicers)
            }, JsonOptions);
        }

        /// <summary>
        /// A single key whose last '/'-separated segment is "toggle" or "sort" becomes a toggle or
        /// sort link, with the full key as toggleUrl. A key with no '/' is compared whole. Several
        /// keys, or a single key with another ending, become a slice payload, and an empty array
        /// gives a slice of "[]".
        /// </summary>
        public string GetInteractiveLink(string[] actionKeys)
        {
            if (actionKeys.Length == 1)
            {
                var half = actionKeys[0].Split('/').LastOrDefault();
                switch (half)
                {
                    case "toggle":
                        return VisibilityToggleLink(actionKeys[0]);
                    case "sort":
                        return SortingToggleLink(actionKeys[0]);
                }
            }
            
            return SerializeSliceAction(actionKeys);
        }

        /// <summary>
        /// Dispatches on the action's runtime type. Unknown types return null, which differs from
        /// the empty string that branches return when data is missing.
        /// </summary>
        public string GetActionLink(ActionBase action)
        {
            switch (action)
            {
                case SliceAction sliceAction:
                    return GenerateLinkForSliceAction(sliceAction);
                case ApplyParametersAction applyParameters:
                    return GenerateLinkForApplyParametersAction(applyParameters);
                case DrillthroughAction drillthroughAction:
                    return DrillthroughLink(drillthroughAction.ReportName,
                        drillthroughAction.Parameters);
                case HyperLinkAction hyperLinkAction:
                    return Hyperlink(hyperLinkAction.Link);
                case BookmarkLinkAction bookmarkLinkAction:
                    return GenerateLinkForBookmarkAction(bookmarkLinkAction.Link);
                default:
                    return null;
            }
        }

        private string GenerateLinkForBookmarkAction(string id)
        {
            // A null service or an unresolved bookmark gives null. Otherwise the link uses the
            // bookmark's physical page number.
            var bookmarkInfo = BookmarkService?.ResolveBookmark(id);
            if (bookmarkInfo == null)
                return null;
            return BookmarkLink(id, bookmarkInfo.PhysicalPageNumber);
        }

        private string GenerateLinkForApplyParametersAction(ApplyParametersAction action)
        {
            // A null or empty parameter list gives an empty string, so no payload is emitted.
            if (action.Parameters == null || action.Parameters.Length == 0)
                return string.Empty;

            return JsonSerializer.Serialize(new
            {
                applyParameters = action.Parameters.ToArray(),
                targetBookmark = action.TargetBookmark
            }, JsonOptions);
        }

        /// <summary>
        /// The index equals the number of names stored so far, so the first name gets 0 and the
        /// second gets 1. A repeated name reuses its index.
        /// </summary>
        private int GetAnchorIndex(string name)
        {
            if (!_anchorMap.TryGetValue(name, out var index))
            {
                index = _anchorMap.Count;
                _anchorMap.TryAdd(name, index);
            }

            return index;
        }
        private static string SerializeAction(object obj)
        {
            // The cast selects the overload that takes serializer options, and null means default
            // settings.
            return JsonSerializer.Serialize(obj, (JsonSerializerOptions)null);
        }
    }
}
