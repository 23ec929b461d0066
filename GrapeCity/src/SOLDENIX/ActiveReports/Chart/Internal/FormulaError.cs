/*
 * Holds one parse failure: a message and, optionally, the token where it happened. ToString adds
 * the token's description after a resource-table separator only when a token is set.
 */
namespace GrapeCity.ActiveReports.Chart.Internal {
    internal class FormulaError
    {
        private TokenInfo token;
        public TokenInfo Token { get { return token; } set { token = value; } }
        private string message;
        public string Message { get { return message; } set { message = value; } }
        public FormulaError() { }
        public override string ToString() {
            return token == null ? message : message + ResourceStringTable.GetResourceString(2035) + token.ToString();
        }
    }
}
