/*
 * Report item that renders HTML read from its Html property, after replacing mail-merge fields
 * written as '<%name/%>' with values looked up through the same property bag. The constructor does
 * the substitution once and stores the result in Html. ParsedHtml parses that text on first use
 * and caches the document with the report's resource locator attached. Image-map clicks are
 * answered from the Actions map, and the merged HTML is also exposed, encoded, as the data element
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;

namespace GrapeCity.ActiveReports.FormattedText
{
    [LayoutManager(typeof(FormattedTextLayoutManager))]
    [ToolboxItem(true)]
    [Guid("6506BA6D-292E-40cc-945E-FDED21347890")]
    internal sealed class FormattedTextReportItem : ReportItem, IFormattedText, IHasActionsMap, IBlockBox, IAccessibleItem
    {
        private const string EmbeddedFieldBegin = "<%";
        private const string EmbeddedFieldEnd = "/%>";

        private HtmlDocument _parsedHtml;
        private bool _wasParsed;
        /// <summary>
        /// Last value read for each field, keyed by the trimmed name between the markers.
        /// </summary>
        private readonly IDictionary<string, object> _fieldsData = new Dictionary<string, object>();

        /// <summary>
        /// Maps image-map ids to actions for OnClick.
        /// </summary>
        public Dictionary<string, IAction> Actions { get; } = new Dictionary<string, IAction>();

        public FormattedTextReportItem(IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
            var member = new ReportItemPropertyBag(ReportItemDefinition, RenderingContext, dataScope, program);

            var understandedItem = Convert.ToString(member.GetValue("Html")).Trim();

            // A missing or unparseable setting leaves encoding on; the reset is needed because
            // bool.TryParse clears the flag on failure. Only text parsing as false, in any case,
            // turns encoding off.
            var encodeMailMergeFields = true;
            var encodeMailMergeFieldsValue = member.GetValue("EncodeMailMergeFields");

            if (encodeMailMergeFieldsValue != null && !bool.TryParse(encodeMailMergeFieldsValue.ToString(), out encodeMailMergeFields))
            {
                encodeMailMergeFields = true;
            }

            // Each pass searches from the start of the current string, since every substitution
            // shifts later positions.
            var begin = understandedItem.IndexOf(EmbeddedFieldBegin);
            while (begin != -1)
            {
                var end = understandedItem.IndexOf(EmbeddedFieldEnd, begin);
                // IndexOf from begin returns -1 or a position at or after begin, so this branch
                // means no closing marker follows. Escaping the opener to "&lt;%" takes it out of
                // later searches, so the loop cannot find it again.
                if (end < begin)
                {
                    understandedItem = understandedItem.Remove(begin, EmbeddedFieldBegin.Length).Insert(begin, "&lt;%");
                }
                else
                {
                    // The field name is the trimmed text between the markers, so '<% Name /%>'
                    // looks up 'Name'.
                    var fieldName = understandedItem.Substring(begin + EmbeddedFieldBegin.Length, end - (begin + EmbeddedFieldBegin.Length));
                    fieldName = fieldName.Trim();

                    var value = member.GetValue(fieldName);

                    _fieldsData[fieldName] = value;

                    var strValue = Convert.ToString(value);

                    if (string.IsNullOrEmpty(strValue))
                    {
                        // For an empty value, the span from the opener up to the end marker is
                        // checked for a second '<%'. If one is found, as in '<%a <%b/%>', only the
                        // first opener is escaped and the inner field is handled on the next pass.
                        // Otherwise the whole field, including '/%>', is deleted.
                        if (understandedItem.Substring(begin, end - begin + EmbeddedFieldBegin.Length).Trim().IndexOf(EmbeddedFieldBegin, EmbeddedFieldBegin.Length) > -1)
                        {
                            understandedItem = understandedItem.Remove(begin, EmbeddedFieldBegin.Length).Insert(begin, "&lt;%");
                        }
                        else
                        {
                            understandedItem = understandedItem.Remove(begin, end - begin + EmbeddedFieldEnd.Length);
                        }
                    }
                    else
                    {
                        if (encodeMailMergeFields)
                            strValue = HtmlEncoder.HtmlEncode(strValue);

                        // Replace substitutes every occurrence of the identical field text at
                        // once, so repeated fields share one lookup.
                        understandedItem = understandedItem.Replace(understandedItem.Substring(begin, end + EmbeddedFieldEnd.Length - begin), strValue);
                    }
                }
                begin = understandedItem.IndexOf(EmbeddedFieldBegin);
            }

            Html = understandedItem;
        }

        internal string Html { get; private set; }

        /// <summary>
        /// Empty Html returns null without being marked parsed. Otherwise parsing runs once: an
        /// XmlException caches null, and because the flag is set in finally, a failed parse is not
        /// retried.
        /// </summary>
        public XmlDocument ParsedHtml
        {
            get
            {
                if (System.String.IsNullOrEmpty(Html))
                    return null;

                if (!_wasParsed)
                {
                    try
                    {
                        _parsedHtml = HtmlParser.FromString(Html);
                        // The locator is null when the service is unavailable.
                        var locator = GetService(typeof(ResourceLocator)) as ResourceLocator;
                        _parsedHtml.ResourceLocator = locator;
                    }
                    catch (XmlException)
                    {
                        _parsedHtml = null;
                    }
                    finally
                    {
                        _wasParsed = true;
                    }
                }
                return _parsedHtml;
            }
        }

        public BlockBox ContainingBlock { get; set; }

        /// <summary>
        /// A click whose image-map id has an action returns that action as the change; any other
        /// click goes to the base handler.
        /// </summary>
        public override ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            if (Actions.TryGetValue(imageMapId, out var action))
            {
                return new ChangeResult(action, ChangeType.Action);
            }

            return base.OnClick(reportItem, xPosition, yPosition, imageMapId, button);
        }

        public string AccessibleDescription
        {
            get
            {
                // The item definition is cast to CustomReportItem, and a null evaluation result
                // gives null.
                return ExpressionEvaluator.Evaluate(((GrapeCity.ActiveReports.PageReportModel.CustomReportItem)ReportItemDefinition).AccessibleDescription)?.ToString();
            }
        }

        public CustomData CustomData => null;
        public string DataElementValue => HtmlEncoder.HtmlEncode(Html);
    }


}
