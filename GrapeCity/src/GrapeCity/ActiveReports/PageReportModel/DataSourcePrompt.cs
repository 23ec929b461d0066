/*
 * Holds a data source's name and prompt text as read-only values, and a user and password that
 * callers can change after creation. The constructor is internal, so only this assembly creates
 * prompts. DataSourcePromptCollection is an internal list of them.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class DataSourcePrompt
    {
        private string _prompt;
        private string _user;
        private string _password;
        private string _name;
        public string Name
        {
            get { return _name; }
        }
        public string Prompt
        {
            get { return _prompt; }
        }
        public string User { get { return _user; } set { _user = value; } }
        public string Password { get { return _password; } set { _password = value; } }
        /// <summary>
        /// The arguments are stored as given; null values are not replaced.
        /// </summary>
        internal DataSourcePrompt(string prompt, string user, string password, string name)
        {
            _name = name;
            _prompt = prompt;
            _user = user;
            _password = password;
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class DataSourcePromptCollection : Collection<GrapeCity.ActiveReports.PageReportModel.DataSourcePrompt>
    {
        public DataSourcePromptCollection() { }
    }
}
