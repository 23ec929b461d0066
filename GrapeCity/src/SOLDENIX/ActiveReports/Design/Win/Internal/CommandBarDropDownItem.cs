/*
 * A command bar item holding child items. The list is created in the constructor and cannot be
 * replaced, though its contents can change.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class CommandBarDropDownItem : CommandBarItem
    {
        public event EventHandler DropDown;
        public CommandBarDropDownItem(string text)
            : base(text)
        {
            Items = new List<CommandBarItem>();
        }

        public List<CommandBarItem> Items { get; private set; }
    }
}
