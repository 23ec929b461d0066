/*
 * Immutable pair of a validity flag and a message, both set only in the constructor.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ValidationStatus
    {
        private bool _isValid;
        private string _message;

        /// <summary>
        /// The message is stored exactly as given, null included.
        /// </summary>
        public ValidationStatus(bool isValid, string message)
        {
            _isValid = isValid;
            _message = message;
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
