/*
 * Recognises formula text that starts with an equals sign and evaluates it. parse checks the
 * pattern and strips the leading equals sign and surrounding whitespace into a _SyntaxExpression,
 * and returns null for text that is not a formula. evaluate wraps the caller's identifier proxy in
 * an IdentityCalculationProxy and runs the expression through the default calculation engine. The
 * result is read back from that wrapper afterwards.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart {
    
    
    public class _ExcelSyntaxEngine : ISyntaxEngine<ISyntaxExpression, IIdentifierProxy, GrapeCity.DataVisualization.Options.DataValueType>, ISyntaxParser<ISyntaxExpression> {
        private static _ExcelSyntaxEngine defaultInstance = null;
        
        /// <summary>
        /// Synchronized on a static method locks on the type, so only one shared engine is created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _ExcelSyntaxEngine _defaultSyntaxEngine() {
            if ((_ExcelSyntaxEngine.defaultInstance == null)) {
                _ExcelSyntaxEngine.defaultInstance = new _ExcelSyntaxEngine();
            }
            return _ExcelSyntaxEngine.defaultInstance;
        }
        
        public GrapeCity.DataVisualization.Options.DataValueType evaluate(ISyntaxExpression syntaxExpression, IIdentifierProxy proxy, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection) {
            if ((syntaxExpression == null)) {
                return null;
            }
            // The wrapper is where the result is read from, both after evaluation and when no
            // engine is found.
            IdentityCalculationProxy identityProxy = new IdentityCalculationProxy(proxy);
            ICalculationEngine calculationEngine = _BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine("Default", identityProxy, pluginOptions, pluginCollection);
            if ((calculationEngine == null)) {
                return identityProxy.GetValueType();
            }
            // The return value of evaluate is not used, so the result comes only from what the
            // wrapper reports afterwards.
            calculationEngine.evaluate("EXPRESSION", syntaxExpression.syntaxExpression);
            return identityProxy.GetValueType();
        }
        
        public ISyntaxExpression parse(string segmentExpression) {
            if ((segmentExpression == null)) {
                return null;
            }
            // Accepts optional leading whitespace, an equals sign, optional whitespace and at
            // least one more character, so a bare "=" or text without a leading equals sign is
            // rejected.
            GrapeCity.DataVisualization.TypeScript.RegExp pattern = new GrapeCity.DataVisualization.TypeScript.RegExp("^\\s*(?!\\\\)=\\s*.+$", "");
            if (pattern.test(segmentExpression)) {
                // Example: "  = SUM(A)" trims to "= SUM(A)", substring(1) gives " SUM(A)", and the
                // second trim leaves "SUM(A)". "= " also passes the pattern and ends up as an
                // empty expression.
                segmentExpression = segmentExpression.trim();
                segmentExpression = segmentExpression.substring(1).trim();
            }
            else {
                return null;
            }
            return new _SyntaxExpression(segmentExpression);
        }
    }
}
