using System.ComponentModel.Design;
namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    /// <summary>
    /// Looks up localized text for commands and menus by string type.
    /// </summary>
    internal interface IStringResolver
    {
        /// <summary>
        /// Gets string for provided command id and string type
        /// </summary>
        /// <param name="commandId">Command ID</param>
        /// <param name="stringType">String type</param>
        /// <returns>String for provided command id and string type</returns>
        string GetString(CommandID commandId, StringType stringType);

        /// <summary>
        /// Gets string for provided plain menu id and string type
        /// </summary>
        /// <param name="menuId">Plain menu id</param>
        /// <param name="stringType">String type</param>
        /// <returns>String for provided plain menu id and string type</returns>
        string GetString(string menuId, StringType stringType);
    }
}
