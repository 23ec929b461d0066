/*
 * Generic collection editor for grouping view models. The base collection's CreateItem hook points
 * at CreateNewItem, which builds an entry through the supplied factory and names it after the
 * first selected field. Available actions are All unless the longer constructor narrows them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class GroupingsViewModel<TViewModel> : CollectionItemsViewModel<TViewModel> where TViewModel : GroupingBaseViewModel
    {
        private readonly Func<TViewModel> _createGroupFn;
        private readonly CollectionEditorAction _availableActions;

        public GroupingsViewModel(Func<TViewModel> createGroup, CollectionEditorAction availableActions, IList<TViewModel> items)
            : this(createGroup, items)
        {
            _availableActions = availableActions;
        }

        public override CollectionEditorAction AvailableActions
        {
            get
            {
                return _availableActions;
            }
        }

        public GroupingsViewModel(Func<TViewModel> createGroup, IList<TViewModel> items = null) : base(items)
        {
            CreateItem = CreateNewItem;
            _createGroupFn = createGroup;
            _availableActions = CollectionEditorAction.All;
        }

        private TViewModel CreateNewItem()
        {
            var result = _createGroupFn.Invoke();
            var groupName = result.SelectedFields.First().Name;
            // A name that is already taken gets the current item count appended. With a first
            // field of "Region", an existing "Region" entry and three items, the new entry is
            // named "Region3", while SourceFieldName stays "Region". First requires at least one
            // selected field.
            var name = Items.Any(x => x.GroupName == groupName) ? groupName + Items.Count : groupName;
            result.GroupName = name;
            result.SourceFieldName = groupName;
            return result;
        }
    }
}
