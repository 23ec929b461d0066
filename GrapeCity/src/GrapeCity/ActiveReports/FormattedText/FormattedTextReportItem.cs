/*
 * Represents a report item whose content is an HTML string. The constructor reads the Html
 * property and replaces every embedded field of the form <%name/%> with the value that the item's
 * property bag gives for that name, then stores the result in Html. ParsedHtml parses that string
 * the first time it is read and caches the outcome, including a failed parse. The layout manager
 * named in the class attribute measures the parsed document into ContainingBlock, which rendering
 * then draws. Actions maps element ids to actions, so a click on such an id yields an action
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.FormattedText {
	[LayoutManager(typeof(GrapeCity.ActiveReports.Core.Rendering.Internal.FormattedTextLayoutManager))]
	[ToolboxItem(true)]
	[Guid("6506BA6D-292E-40cc-945E-FDED21347890")]
	internal sealed class FormattedTextReportItem : GrapeCity.ActiveReports.Core.Rendering.Internal.ReportItemProgramBase, IFormattedText, ICustomReportItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IHasActionsMap, GrapeCity.ActiveReports.Core.Rendering.Internal.IBlockBox, IAccessibleItem {
		private const string EmbeddedFieldBegin = "<%";

		private const string EmbeddedFieldEnd = "/%>";

		private GrapeCity.ActiveReports.Core.Rendering.Internal.HtmlDocument _parsedHtml;

		private bool _wasParsed;

		private readonly IDictionary<string, object> _fieldsData = new Dictionary<string, object>();

		public Dictionary<string, IAction> Actions { get; } = new Dictionary<string, IAction>();

		public FormattedTextReportItem(IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> definition, IDataScopeInternal dataScope) : base(definition, dataScope) {
			GrapeCity.ActiveReports.Core.Rendering.Internal.ReportItemPropertyBag source = new GrapeCity.ActiveReports.Core.Rendering.Internal.ReportItemPropertyBag(ReportItemDefinition, RenderingContext, dataScope, definition);
			// The value is trimmed here, so leading and trailing whitespace never reaches the
			// field scan or the parser.
			string str = Convert.ToString(source.GetValue("Html")).Trim();
			// Encoding is on by default. It is turned off only when EncodeMailMergeFields is
			// present and parses as false; a value that does not parse keeps it on.
			bool encodeFieldValues = true;
			object encodeMailMergeFields = source.GetValue("EncodeMailMergeFields");
			if (encodeMailMergeFields != null && !bool.TryParse(encodeMailMergeFields.ToString(), out encodeFieldValues)) {
				encodeFieldValues = true;
			}

			int beginIndex = str.IndexOf(EmbeddedFieldBegin);
			while (beginIndex != -1) {
				int endIndex = str.IndexOf(EmbeddedFieldEnd, beginIndex);
				// IndexOf returned -1, so this opener has no terminator after it. The opener is
				// escaped to &lt;% so the next scan from the start no longer finds it.
				if (endIndex < beginIndex) {
					str = str.Remove(beginIndex, EmbeddedFieldBegin.Length).Insert(beginIndex, "&lt;%");
				}
				else {
					// The name is the text between the markers, trimmed. For "<%A/%>", beginIndex
					// is 0, endIndex is 3 and the name is "A".
					string embeddedEntryName = str.Substring(beginIndex + EmbeddedFieldBegin.Length,
						endIndex - (beginIndex + EmbeddedFieldBegin.Length));
					embeddedEntryName = embeddedEntryName.Trim();
					object embeddedEntryValue = source.GetValue(embeddedEntryName);
					_fieldsData[embeddedEntryName] = embeddedEntryValue;
					string valueStr = Convert.ToString(embeddedEntryValue);
					if (string.IsNullOrEmpty(valueStr)) {
						// The value is empty. If a second opener appears before the terminator,
						// this opener is not a complete field, so only the opener is escaped.
						// Otherwise the whole field, terminator included, is removed.
						if (str.Substring(beginIndex, endIndex - beginIndex + EmbeddedFieldBegin.Length).Trim().IndexOf(EmbeddedFieldBegin, EmbeddedFieldBegin.Length) > -1) {
							str = str.Remove(beginIndex, EmbeddedFieldBegin.Length).Insert(beginIndex, "&lt;%");
						}
						else {
							str = str.Remove(beginIndex, endIndex - beginIndex + EmbeddedFieldEnd.Length);
						}
					}
					else {
						if (encodeFieldValues) {
							valueStr = GrapeCity.ActiveReports.Core.Rendering.Internal.HtmlEncoding.HtmlEncode(valueStr);
						}
						// Replace swaps every occurrence of this exact field text, so repeated
						// fields are filled in one step. For example, "Hi <%Name/%>" with Name
						// "Ann" becomes "Hi Ann".
						str = str.Replace(str.Substring(beginIndex, endIndex + EmbeddedFieldEnd.Length - beginIndex), valueStr);
					}
				}
				// The scan restarts from the beginning because the edits above may have changed
				// the string's length.
				beginIndex = str.IndexOf(EmbeddedFieldBegin);
			}

			Html = str;
		}

		internal string Html { get; private set; }

		public XmlDocument ParsedHtml {
			get {
				// Empty Html yields null without marking the item as parsed.
				if (string.IsNullOrEmpty(Html)) {
					return null;
				}

				// The first call parses and caches the result. _wasParsed is set in finally, so a
				// parse that throws XmlException is not retried and later calls return null.
				if (!_wasParsed) {
					try {
						_parsedHtml = GrapeCity.ActiveReports.Core.Rendering.Internal.HtmlParser.FromString(Html);
						var locator = (GetService(typeof(ResourceLocator)) as ResourceLocator);
						_parsedHtml.ResourceLocator = locator;
					}
					catch (XmlException) {
						_parsedHtml = null;
					}
					finally {
						_wasParsed = true;
					}
				}
				return _parsedHtml;
			}
		}

		public GrapeCity.ActiveReports.Core.Rendering.Internal.HtmlBox ContainingBlock { get; set; }

		public override ChangeResult OnClick(IReportItem owner, int x, int y, string id, MouseButton button) {
			// Ids recorded in Actions produce an action result; any other click goes to the base
			// handling.
			if (Actions.TryGetValue(id, out IAction action)) {
				return new ChangeResult(action, ChangeType.Action);
			}
			return base.OnClick(owner, x, y, id, button);
		}

		public string AccessibleDescription => ExpressionEvaluator.Evaluate(((GrapeCity.ActiveReports.PageReportModel.CustomReportItem)ReportItemDefinition).AccessibleDescription)?.ToString();

		public CustomData CustomData => null;

		public string DataElementValue => GrapeCity.ActiveReports.Core.Rendering.Internal.HtmlEncoding.HtmlEncode(Html);
	}
}
