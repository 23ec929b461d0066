/*
 * Parses the plain-text reply to an activation request into a result code, a warning set and a
 * message. The reply is read as three lines: result in hex, warnings in hex, then a one-line
 * message; any further lines are ignored.
 */
using System;

internal class ActivationResponse {
    public ActivationResponse(GARRITO.ActivationResult result = GARRITO.ActivationResult.OK) {
        this.Result = result;
    }

    public GARRITO.ActivationWarnings Warnings {
        get; set;
    }
    public GARRITO.ActivationResult Result {
        get; set;
    }
    public string Message {
        get; set;
    }
    public static ActivationResponse Parse(string text) {
        try {
            using (System.IO.StringReader st = new System.IO.StringReader(text)) {
                ActivationResponse data = new ActivationResponse(GARRITO.ActivationResult.OK) {
                    Result = (GARRITO.ActivationResult)System.Int32.Parse(
                        st.ReadLine() ?? System.String.Empty, System.Globalization.NumberStyles.HexNumber,
                        System.Globalization.CultureInfo.InvariantCulture),
                    Warnings = (GARRITO.ActivationWarnings)System.Int32.Parse(
                        st.ReadLine() ?? System.String.Empty, System.Globalization.NumberStyles.HexNumber,
                        System.Globalization.CultureInfo.InvariantCulture),
                    Message = st.ReadLine() ?? System.String.Empty,
                };
                return data;
            }
        } catch {
            return new ActivationResponse(GARRITO.ActivationResult.ResponseInvalidData);
        }
    }
}
