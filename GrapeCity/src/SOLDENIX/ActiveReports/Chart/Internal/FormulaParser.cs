/*
 * Turns a formula string into a tree of MarkupNode objects by recursive descent over the tokens of
 * an ExpressionLexer. Parse creates the lexer, reads the first token and calls ParseExpression.
 * Each Parse method then checks the current token name against resource-table names, consumes
 * tokens through Expect, and appends a node named after its grammar rule to the parent it was
 * given. Optional parts (tails, suffixes, arguments) add their node only if it got children, so
 * absent constructs leave no empty nodes. Every syntax error goes through ThrowError as an
 * XmlSerializationException carrying a FormulaError.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal {
    internal class FormulaParser {
        /// <summary>
        /// Replaced on each Parse call and shared by every parse method. Expect advances it, so one
        /// instance parses one formula at a time.
        /// </summary>
        private ExpressionLexer lexer;

        public FormulaParser() {
        }

        /// <summary>
        /// Chooses member access, indexer or argument list by the current token. If none matches,
        /// the node stays empty and is dropped, so an identifier without a suffix adds nothing to
        /// the tree.
        /// </summary>
        private void ParseSuffix(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6788), null);
            var name = CurrentTokenName();
            if (name == ResourceStringTable.GetResourceString(6804))
            {
                ParseMemberAccess(node);
            }
            else if (name == ResourceStringTable.GetResourceString(6824))
            {
                ParseIndexer(node);
            }
            else if (name == ResourceStringTable.GetResourceString(6822))
            {
                ParseArgumentList(node);
            }
            if (node.Children.Count > 0)
            {
                parent.Children.Add(node);
            }
        }
        /// <summary>
        /// Requires the access marker token, else throws with the offending token. It consumes the
        /// marker and one member token, then calls ParseSuffix again, so a chain of accesses nests
        /// each step inside the previous one.
        /// </summary>
        private void ParseMemberAccess(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6841), null);
            if (CurrentTokenName() != ResourceStringTable.GetResourceString(6731))
            {
                var error = new FormulaError() {Token = lexer.Token, Message = ResourceStringTable.GetResourceString(6720)};
                ThrowError(error);
            }
            else
            {
                Expect(ResourceStringTable.GetResourceString(6731));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6731), ResourceStringTable.GetResourceString(6735)));
                // The text is read before Expect because Expect moves the lexer on to the next
                // token.
                var text = CurrentTokenText();
                Expect(ResourceStringTable.GetResourceString(6733));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6733), text));
                ParseSuffix(node);
            }
            parent.Children.Add(node);
        }
        /// <summary>
        /// Never returns normally. Callers of Parse get the message and token through the
        /// exception.
        /// </summary>
        private void ThrowError(FormulaError error)
        {
            throw new XmlSerializationException(error);
        }
        /// <summary>
        /// An operation is a primary followed by an optional operator chain. The start token is
        /// checked here first, so an unusable token fails with this rule's message instead of
        /// deeper in ParsePrimary.
        /// </summary>
        private void ParseOperation(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6760), null);
            var name = CurrentTokenName();
            if (name != null && (name == ResourceStringTable.GetResourceString(6664)
                || name == ResourceStringTable.GetResourceString(6684)
                || name == ResourceStringTable.GetResourceString(6662)
                || name == ResourceStringTable.GetResourceString(6759)
                || name == ResourceStringTable.GetResourceString(6781)
                || name == ResourceStringTable.GetResourceString(6778)
                || name == ResourceStringTable.GetResourceString(6774)))
            {
                ParsePrimary(node);
                ParseOperatorTail(node);
            }
            else
            {
                var error = new FormulaError() {Token = lexer.Token, Message = ResourceStringTable.GetResourceString(6672)};
                ThrowError(error);
            }
            parent.Children.Add(node);
        }
        /// <summary>
        /// Open marker, a possibly empty argument sequence, then the close marker. If the close
        /// marker is missing or input ends, Expect throws.
        /// </summary>
        private void ParseArgumentList(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6693), null);
            if (CurrentTokenName() != ResourceStringTable.GetResourceString(6711))
            {
                var error = new FormulaError() {Token = lexer.Token, Message = ResourceStringTable.GetResourceString(6597)};
                ThrowError(error);
            }
            else
            {
                Expect(ResourceStringTable.GetResourceString(6711));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6711), ResourceStringTable.GetResourceString(6606)));
                ParseArguments(node);
                Expect(ResourceStringTable.GetResourceString(6604));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6604), ResourceStringTable.GetResourceString(6599)));
            }

            parent.Children.Add(node);
        }
        /// <summary>
        /// Gives an empty string rather than null when no token is pending, so callers can compare
        /// without a null check.
        /// </summary>
        private string CurrentTokenName() {
            return lexer.Token == null ? "" : lexer.Token.Name;
        }
        /// <summary>
        /// Only a single token is allowed between the open and close markers. Its text is captured
        /// before Expect consumes it.
        /// </summary>
        private void ParseIndexer(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6637), null);
            if (CurrentTokenName() != ResourceStringTable.GetResourceString(6652))
            {
                var error = new FormulaError() {Token = lexer.Token, Message = ResourceStringTable.GetResourceString(6546)};
                ThrowError(error);
            }
            else
            {
                Expect(ResourceStringTable.GetResourceString(6652));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6652), ResourceStringTable.GetResourceString(6538)));
                var text = CurrentTokenText();

                Expect(ResourceStringTable.GetResourceString(6536));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6536), text));


                Expect(ResourceStringTable.GetResourceString(6534));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6534), ResourceStringTable.GetResourceString(6556)));
            }
            parent.Children.Add(node);
        }
        /// <summary>
        /// Has three outcomes. At end of input with no token it throws with a null token and a
        /// message naming the expected kind. On a case-insensitive name match it advances the
        /// lexer. Otherwise it throws naming the expected kind and the current token's position.
        /// </summary>
        private void Expect(string name) {
            if (lexer.IsEndOfInput && lexer.Token == null) {
                var error = new FormulaError() { Token = null };
                error.Message = ResourceStringTable.GetResourceString(6587) + name + ResourceStringTable.GetResourceString(6464);
                ThrowError(error);
                return;
            }
            else if (string.Equals(CurrentTokenName(), name, StringComparison.InvariantCultureIgnoreCase)) {
                lexer.ReadToken();
                return;
            }
            else
            {
                var error = new FormulaError() { Token = lexer.Token };
                // The position is formatted in the current culture, so its digits follow the
                // user's locale.
                error.Message = name + ResourceStringTable.GetResourceString(6495) + lexer.Token.Position.ToString(CultureInfo.CurrentCulture);
                ThrowError(error);
            }
        }
        /// <summary>
        /// Right-recursive. For x sep y sep z the tree is Expression[Operation x, Tail[sep,
        /// Operation y, Tail[sep, Operation z]]], with each further item nested one level deeper.
        /// </summary>
        private void ParseExpressionTail(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6523), null);
            if (CurrentTokenName() == ResourceStringTable.GetResourceString(6408))
            {
                Expect(ResourceStringTable.GetResourceString(6408));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6408), ResourceStringTable.GetResourceString(6402)));
                ParseOperation(node);
                ParseExpressionTail(node);
            }

            if (node.Children.Count > 0) {
                parent.Children.Add(node);
            }
        }
        /// <summary>
        /// Same shape as ParseExpressionTail, but for the separator between call arguments. A list
        /// of n arguments gives n-1 nested tails.
        /// </summary>
        private void ParseArgumentTail(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6400), null);
            if (CurrentTokenName() == ResourceStringTable.GetResourceString(6428))
            {
                Expect(ResourceStringTable.GetResourceString(6428));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6428), ResourceStringTable.GetResourceString(6422)));
                ParseOperation(node);
                ParseArgumentTail(node);
            }
            if (node.Children.Count > 0) {
                parent.Children.Add(node);
            }
        }
        /// <summary>
        /// Four token names start an operator. Each operator and its right operand are placed
        /// beside the next tail in a nested chain, and no precedence is applied here.
        /// </summary>
        private void ParseOperatorTail(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6420), null);
            var name = CurrentTokenName();
            if (name == ResourceStringTable.GetResourceString(6435)
                || name == ResourceStringTable.GetResourceString(6436)
                || name == ResourceStringTable.GetResourceString(6462)
                || name == ResourceStringTable.GetResourceString(6455))
            {
                ParseOperator(node);
                ParsePrimary(node);
                ParseOperatorTail(node);
            }

            if (node.Children.Count > 0) {
                parent.Children.Add(node);
            }
        }
        /// <summary>
        /// The two sign names go to ParseSign, so they appear as a Sign node under Operator. The
        /// other two record a single child, and any other token throws.
        /// </summary>
        private void ParseOperator(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6345), null);
            var name = CurrentTokenName();
            if (name == ResourceStringTable.GetResourceString(6348) || name == ResourceStringTable.GetResourceString(6337))
            {
                ParseSign(node);
            }
            else if (name == ResourceStringTable.GetResourceString(6363))
            {
                Expect(ResourceStringTable.GetResourceString(6363));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6363), ResourceStringTable.GetResourceString(6378)));
            }
            else if (name == ResourceStringTable.GetResourceString(6352))
            {
                Expect(ResourceStringTable.GetResourceString(6352));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6363), ResourceStringTable.GetResourceString(6376)));
            }
            else
            {
                var error = new FormulaError() { Token = lexer.Token };
                error.Message = ResourceStringTable.GetResourceString(6382);
                ThrowError(error);
            }
            parent.Children.Add(node);
        }
        /// <summary>
        /// Empty arguments are allowed: when the current token cannot start an operation, nothing
        /// is consumed and no Arguments node is added. An empty list then holds only its open and
        /// close children.
        /// </summary>
        private void ParseArguments(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6395), null);
            var name = CurrentTokenName();
            if (name != null && (name == ResourceStringTable.GetResourceString(6282)
                || name == ResourceStringTable.GetResourceString(6296)
                || name == ResourceStringTable.GetResourceString(6316)
                || name == ResourceStringTable.GetResourceString(6391)
                || name == ResourceStringTable.GetResourceString(6285)
                || name == ResourceStringTable.GetResourceString(6294)
                || name == ResourceStringTable.GetResourceString(6278)))
            {
                ParseOperation(node);
                ParseArgumentTail(node);
            }
            if (node.Children.Count > 0) {
                parent.Children.Add(node);
            }
        }
        /// <summary>
        /// The ReadToken call must come before any rule runs, because every rule inspects the
        /// current token first.
        /// </summary>
        public MarkupNode Parse(string formula) {
            lexer = new ExpressionLexer(formula);
            lexer.ReadToken();
            var root = ParseExpression();
            // Success needs both the end of the input and no pending token. Any leftover token
            // throws with that token's text in the message.
            if (!lexer.IsEndOfInput || lexer.Token != null) {
                var error = new FormulaError() { Token = lexer.Token };
                error.Message = ResourceStringTable.GetResourceString(6304) + lexer.Token.Text + ResourceStringTable.GetResourceString(6327);
                ThrowError(error);
            }

            return root;
        }
        /// <summary>
        /// Unlike the other rules, this one returns its node as the tree root instead of appending
        /// it to a parent. A formula whose first token is not in the allowed set throws.
        /// </summary>
        private MarkupNode ParseExpression() {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6325), null);
            var name = CurrentTokenName();
            if (name != null && (name == ResourceStringTable.GetResourceString(6209)
                || name == ResourceStringTable.GetResourceString(6210)
                || name == ResourceStringTable.GetResourceString(6231)
                || name == ResourceStringTable.GetResourceString(6232)
                || name == ResourceStringTable.GetResourceString(6237)
                || name == ResourceStringTable.GetResourceString(6253)
                || name == ResourceStringTable.GetResourceString(6267)))
            {
                ParseOperation(node);
                ParseExpressionTail(node);
            }
            else
            {
                var error = new FormulaError() { Token = lexer.Token };
                error.Message = ResourceStringTable.GetResourceString(6271);
                ThrowError(error);
            }
            return node;
        }
        /// <summary>
        /// Consumes exactly one of two sign tokens and records it with a fixed value from the
        /// resource table. Any other token throws.
        /// </summary>
        private void ParseSign(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6146), null);
            var name = CurrentTokenName();
            if (name == ResourceStringTable.GetResourceString(6151))
            {
                Expect(ResourceStringTable.GetResourceString(6151));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6151), ResourceStringTable.GetResourceString(6162)));
            }
            else if (name == ResourceStringTable.GetResourceString(6168))
            {
                Expect(ResourceStringTable.GetResourceString(6168));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6168), ResourceStringTable.GetResourceString(6160)));
            }
            else
            {
                var error = new FormulaError() { Token = lexer.Token };
                error.Message = ResourceStringTable.GetResourceString(6166);
                ThrowError(error);
            }
            parent.Children.Add(node);
        }
        /// <summary>
        /// Dispatches on the current token across six forms: three literal kinds, a signed primary,
        /// an identifier with optional suffix, or a grouped operation. Any other token throws.
        /// </summary>
        private void ParsePrimary(MarkupNode parent)
        {
            var node = new MarkupNode(ResourceStringTable.GetResourceString(6177), null);
            // Text and name are both taken before any Expect call, since consuming the token
            // replaces them.
            var text = CurrentTokenText();
            var name = CurrentTokenName();
            if (name != null && name == ResourceStringTable.GetResourceString(2003))
            {
                Expect(ResourceStringTable.GetResourceString(2003));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(2003), text));
            }
            else if (name != null && name == ResourceStringTable.GetResourceString(1999))
            {
                Expect(ResourceStringTable.GetResourceString(1999));
                // This literal kind keeps its text wrapped on both sides by the same resource
                // string.
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(1999), ResourceStringTable.GetResourceString(2018) + text + ResourceStringTable.GetResourceString(2018)));
            }
            else if (name != null && name == ResourceStringTable.GetResourceString(1989))
            {
                Expect(ResourceStringTable.GetResourceString(1989));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(1989), text));
            }
            else if (name != null && (name == ResourceStringTable.GetResourceString(6197) || name == ResourceStringTable.GetResourceString(6192)))
            {
                // The sign and the primary after it are siblings under this node. Repeated signs
                // nest one Primary per sign.
                ParseSign(node);
                ParsePrimary(node);
            }
            else if (name != null && name == ResourceStringTable.GetResourceString(6202))
            {
                Expect(ResourceStringTable.GetResourceString(6202));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6202), text));
                // Only identifiers can take a member access, indexer or argument suffix.
                ParseSuffix(node);
            }
            else if (name != null && name == ResourceStringTable.GetResourceString(6201))
            {
                Expect(ResourceStringTable.GetResourceString(6201));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(6201), ResourceStringTable.GetResourceString(2007)));
                // A group holds one operation only, not a separator-joined expression, and the
                // closing token is required.
                ParseOperation(node);
                Expect(ResourceStringTable.GetResourceString(2005));
                node.Children.Add(new MarkupNode(ResourceStringTable.GetResourceString(2005), ResourceStringTable.GetResourceString(2028)));
            }
            else
            {
                var error = new FormulaError() { Token = lexer.Token };
                error.Message = ResourceStringTable.GetResourceString(2016);
                ThrowError(error);
            }
            parent.Children.Add(node);
        }
        /// <summary>
        /// Returns null when no token is pending, where CurrentTokenName returns an empty string.
        /// </summary>
        private string CurrentTokenText() {
            var token = lexer.Token;
            if (token == null) {
                return null;
            }
            return token.Text;
        }
    }
}
