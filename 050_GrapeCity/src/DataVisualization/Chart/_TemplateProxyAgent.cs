/*
 * Combines a token proxy, an identifier proxy and a text-format proxy behind one object. Each call
 * is forwarded to the matching proxy, and null is returned when that proxy was not supplied.
 * `queryInterface` hands back this agent for the three proxy interface names. A caller therefore
 * gets the agent even when the underlying proxy is null, and its calls then return null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TemplateProxyAgent : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        /// <summary>
        /// Set only in the constructor, and any of them may be null.
        /// </summary>
        private readonly ITokenProxy _tokenProxy;
        private readonly IIdentifierProxy _identifierProxy;
        private readonly ITextFormatProxy _textFormatProxy;

        public _TemplateProxyAgent(
            ITokenProxy tokenProxy,
            IIdentifierProxy identifierProxy,
            ITextFormatProxy textFormatProxy
            )
        {
            _tokenProxy = tokenProxy;
            _identifierProxy = identifierProxy;
            _textFormatProxy = textFormatProxy;
        }

        /// <summary>
        /// Token, path and index are passed through unchanged. A null index is forwarded as is.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            if (_tokenProxy == null)
            {
                return null;
            }
            return _tokenProxy.getTokenValue(token, path, index);
        }


        public object getIdentifierValue(string identifier)
        {
            if (_identifierProxy == null)
            {
                return null;
            }
            return _identifierProxy.getIdentifierValue(identifier);
        }


        /// <summary>
        /// The three format calls all depend on the same text-format proxy, so they return null
        /// together when it is absent.
        /// </summary>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            if (_textFormatProxy == null)
            {
                return null;
            }
            return _textFormatProxy._getDefaultFormat(syntaxExpression);
        }

        public string _getDefaultFormatType()
        {
            if (_textFormatProxy == null)
            {
                return null;
            }
            return _textFormatProxy._getDefaultFormatType();
        }

        public IStringFormatting _getStringFormatting()
        {
            if (_textFormatProxy == null)
            {
                return null;
            }
            return _textFormatProxy._getStringFormatting();
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively. Any other name, including
        /// "ITemplateProxy" and "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ITokenProxy")
            {
                return this;
            }
            else if (name == "IIdentifierProxy")
            {
                return this;
            }
            else if (name == "ITextFormatProxy")
            {
                return this;
            }
            return null;
        }
    }
}
