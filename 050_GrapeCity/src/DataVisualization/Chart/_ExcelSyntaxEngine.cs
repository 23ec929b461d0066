/*
 * Recognises Excel-style formula text and evaluates it. `parse` accepts text that starts with "="
 * after optional whitespace, and returns the trimmed body after the "=" as a syntax expression.
 * `evaluate` wraps the identifier proxy in an adapter and asks the built-in calculation engine
 * builders for the "Default" engine. It evaluates the expression under the name "EXPRESSION" and
 * reads the result back from the adapter. A single shared instance is created lazily under a type
 * lock.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelSyntaxEngine : ISyntaxEngine<ISyntaxExpression, IIdentifierProxy, DataValueType>, ISyntaxParser<ISyntaxExpression>
    {
        private static _ExcelSyntaxEngine _instance;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _ExcelSyntaxEngine _defaultSyntaxEngine()
        {
            if (_instance == null)
            {
                _instance = new _ExcelSyntaxEngine();
            }
            return _instance;
        }


        public DataValueType evaluate(
            ISyntaxExpression syntaxExpression,
            IIdentifierProxy proxy,
            List<IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollection
            )
        {
            // no content
            if (syntaxExpression == null)
            {
                return null;
            }

            // The adapter carries both the identifier lookups and the result, so it must exist
            // before the engine is built.
            var calculationEngineProxy = new _CalculationEngineProxyAdapter(proxy);

            var calculationEngine = _BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine(
                "Default",
                calculationEngineProxy,
                pluginOptions,
                pluginCollection
                );

            // no calculation engine
            if (calculationEngine == null)
            {
                // With no engine, nothing is evaluated and whatever the adapter currently holds is
                // returned.
                return calculationEngineProxy._value();
            }

            // The return value of `evaluate` is not used. The result is read back from the
            // adapter.
            calculationEngine.evaluate("EXPRESSION", syntaxExpression.syntaxExpression);
            return calculationEngineProxy._value();
        }

        public ISyntaxExpression parse(string segmentExpression)
        {
            // Text without a leading "=" is not a formula here, so another syntax can handle it.
            // For example, "Sales" returns null.
            if (segmentExpression == null || !(new RegExp(@"^\s*(?!\\)=\s*.+$", "")).test(segmentExpression))
            {
                return null;
            }

            // Example: "  = A1 + 1 " is trimmed to "= A1 + 1", the "=" is dropped, and trimming
            // again gives "A1 + 1".
            segmentExpression = segmentExpression.trim().substring(1).trim();
            return new _SyntaxExpression(segmentExpression);
        }
    }
}
