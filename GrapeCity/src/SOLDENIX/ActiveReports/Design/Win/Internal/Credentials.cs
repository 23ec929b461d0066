/*
 * Holds a user name and password pair as an immutable value, with a check for whether both parts
 * are blank.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal struct Credentials
    {
        public string UserName { get; private set; }

        public string Password { get; private set; }
        
        /// <summary>
        /// Chains to the parameterless constructor so the auto-properties are initialized before
        /// being assigned in a struct.
        /// </summary>
        public Credentials(string userName, string password)
            : this()
        {
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// True only when both user name and password are null or empty.
        /// </summary>
        public bool AreEmpty
        {
            get
            {
                return string.IsNullOrEmpty(this.UserName) && string.IsNullOrEmpty(this.Password);
            }
        }
    }
}
