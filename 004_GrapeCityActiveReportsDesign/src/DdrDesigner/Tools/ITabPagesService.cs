using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// ITabPagesService
    /// </summary>
    internal interface ITabPagesService
    {
        // methods

        /// <summary>
        /// AddNewTab
        /// </summary>
        void AddNewTab();

        /// <summary>
        /// RemoveTab
        /// </summary>
        void RemoveTab(int index);

        /// <summary>
        /// SelectTab
        /// </summary>
        void SelectTab(int index);

        // properties

        /// <summary>
        /// SelectedTabIndex
        /// </summary>
        int SelectedTabIndex { get; }

        // events

        /// <summary>
        /// SelectedTabIndexChanged
        /// </summary>
        event EventHandler? SelectedTabIndexChanged;

        /// <summary>
        /// TabClicked
        /// </summary>
        event EventHandler? TabClicked;

        // methods

        /// <summary>
        /// Updates the view
        /// </summary>
        void Update();
    }
}
