using System.ComponentModel;

namespace GrapeCity.SpreadBuilder
{
	/// <summary>
	/// Encapsulates document security
	/// </summary>
	public class DDSecurity
    {
        private string _writePassword;
        private string _password;
        private string _protectedBy;
        private bool _readOnlyRecommended;

        /// <summary>
        /// This constructor is internal, so clients can not call it.
        /// </summary>
        internal DDSecurity()
        {
        }

		/// <summary>
		/// The name reported as the owner of the write-protection (at most 52 characters).
		/// </summary>
		[DefaultValue("")]
        public string ProtectedBy
        {
            // A null value is stored as null but read back as an empty string.
            get { return _protectedBy ?? string.Empty; }
            set
            {
                if (value != null)
                {
                    // The 52-character limit is applied only when a value is set. Null is always
                    // accepted.
                    if (value.Length > 52)
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(ProtectedBy), string.Format(Resources.ExceptionLessThanAndEqual, nameof(ProtectedBy), 52));
                    }
                }

                _protectedBy = value;
            }
        }

		/// <summary>
		/// Password used in the write reservation (at most 15 characters).
		/// </summary>
		[PasswordPropertyText(true)]
        [DefaultValue("")]
        public string WritePassword
        {
            get { return _writePassword ?? string.Empty; }
            set
            {
                if (value != null)
                {
                    // The 15-character limit applies only to WritePassword. Password has no length
                    // check.
                    if (value.Length > 15)
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(WritePassword), string.Format(Resources.ExceptionLessThanAndEqual, nameof(WritePassword), 15));
                    }
                }

                _writePassword = value;
            }
        }

		/// <summary>
		/// Password used in the write protection.
		/// </summary>
		[PasswordPropertyText(true)]
        [DefaultValue("")]
        public string Password { get { return _password ?? string.Empty; } set { _password = value; } }

        /// <summary>
        /// ReadOnlyRecommended is the read-reservation option.
        /// It is a suggestion, not a requirement.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnlyRecommended { get { return _readOnlyRecommended; } set { _readOnlyRecommended = value; } }
    }
}
