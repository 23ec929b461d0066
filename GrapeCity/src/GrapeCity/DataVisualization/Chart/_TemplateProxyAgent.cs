/*
 * Combines a token proxy, an identifier proxy and a text format proxy behind one object that
 * implements all three interfaces. Each call is forwarded to the matching proxy, and null is
 * returned when that proxy was not supplied. queryInterface hands out the agent itself for the
 * three proxy names, so callers reach every role through one reference.
 */
namespace GrapeCity.DataVisualization.Chart {
    
    
    public class _TemplateProxyAgent : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy {
        private readonly ITokenProxy tokenProxy;
        private readonly IIdentifierProxy identifierProxy;
        private readonly ITextFormatProxy textFormatProxy;
        /// <summary>
        /// Any of the three proxies may be null, and the matching methods then return null instead
        /// of throwing.
        /// </summary>
        public _TemplateProxyAgent(ITokenProxy tokenProxy, IIdentifierProxy identifierProxy, ITextFormatProxy textFormatProxy) {
            this.tokenProxy = tokenProxy;
            this.identifierProxy = identifierProxy;
            this.textFormatProxy = textFormatProxy;
        }
        
        public IValue getTokenValue(string token, string path, System.Nullable<double> index) {
            if ((this.tokenProxy == null)) {
                return null;
            }
            return this.tokenProxy.getTokenValue(token, path, index);
        }
        
        public object getIdentifierValue(string identifier) {
            if ((this.identifierProxy == null)) {
                return null;
            }
            return this.identifierProxy.getIdentifierValue(identifier);
        }
        
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression) {
            if ((this.textFormatProxy == null)) {
                return null;
            }
            return this.textFormatProxy._getDefaultFormat(syntaxExpression);
        }
        
        public string _getDefaultFormatType() {
            if ((this.textFormatProxy == null)) {
                return null;
            }
            return this.textFormatProxy._getDefaultFormatType();
        }
        
        /// <summary>
        /// A null result here means no text format proxy was supplied, so callers must handle a
        /// missing formatter.
        /// </summary>
        public IStringFormatting _getStringFormatting() {
            if ((this.textFormatProxy == null)) {
                return null;
            }
            return this.textFormatProxy._getStringFormatting();
        }
        
        /// <summary>
        /// Names are compared exactly and case-sensitively. The agent is returned for a name even
        /// when the proxy behind it is null, so calls through the result can still yield null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if ((name == "ITokenProxy")) {
                return this;
            }
            if ((name == "IIdentifierProxy")) {
                return this;
            }
            if ((name == "ITextFormatProxy")) {
                return this;
            }
            // Other names, including "ITemplateProxy" and "IQueryInterface", give null even though
            // the class implements them.
            return null;
        }
    }
}
