/*
 * Produces a Sankey node's label text. It takes the text option's template, or "{name}" when the
 * option has none, and evaluates it through the default template engine against a proxy over the
 * node view. The plot definition's plugin options and plugin collection take part in that
 * evaluation. Each resulting line is then reduced to plain text and the lines are rejoined with
 * "\n". A null text option, or a template that is null or empty, yields a null label instead of an
 * empty string.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeLabelTextBuilder : ISankeyNodeLabelTextBuilder
    {
        public string _buildNodeLabelText(ISankeyNodeView nodeView, IPlotConfigTextOption textOption)
        {
            var plotView = nodeView._getSankeyPlotView();

            var template = this._buildTemplate(textOption);
            var strList = new List<string>();
            // An explicitly empty template is treated like a missing one and gives no label.
            if (template != null && template != "")
            {
                var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
                var template1 = engine.parse(
                    template
                );
                var dataModel = new _SankeyNodeLabelTextProxy(nodeView, textOption, null);
                var str = engine.evaluate(template1, dataModel,
                    plotView._getDefinition()._plotConfigOption.plugins,
                    plotView._getDefinition()._pluginCollection
                );

                strList = this._splitIntoLines(str);
                // A null evaluation result splits into an empty list, so the method returns null
                // rather than an empty label.
                if (strList == null || strList.Count <= 0) return null;
                return strList.join("\n");
            }
            return null;
        }

        private string _buildTemplate(IPlotConfigTextOption textOption)
        {
            if (textOption == null) return null;
            if (textOption.template != null) return textOption.template;

            return this._buildDefaultTemplate();
        }

        private string _buildDefaultTemplate()
        {
            return "{name}";
        }

        private List<string> _splitIntoLines(string text)
        {
            var strList = new List<string>();
            if (text != null)
            {
                strList = text.split("\n");
                for (var i = 0; i < strList.Count; i++)
                {
                    // Each line is parsed into string objects and rebuilt from their values alone,
                    // so the label holds only the concatenated text pieces.
                    var strObjects = StringObject._parse(strList.get(i));
                    var lineText = "";
                    foreach (var strObject in strObjects)
                    {
                        lineText += strObject.value;
                    }
                    strList.set(i, lineText);
                }
            }

            return strList;
        }
    }
}
