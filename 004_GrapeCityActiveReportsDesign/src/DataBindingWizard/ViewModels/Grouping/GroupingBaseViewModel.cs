/*
 * Base view model for one grouping or column entry, tied to the schema fields chosen earlier in
 * the wizard. Most setters store their value through the inherited SetProperty helper, while
 * SourceFieldName is virtual and is assigned directly. The field type is never stored:
 * SourceFieldType looks it up by name in SelectedFields on every read. The numeric and date flags
 * pass that type to SchemaFieldTypeResolver, so they follow SourceFieldName as soon as it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class GroupingBaseViewModel : ActiveModel, IGroupingViewModel
    {
        private string _groupName;
        private string _sourceFieldName;
        private SortingItem _sortingValue;
        private IEnumerable<ISchemaField> _selectedFields;
        private bool _startGroupOnNewPage;
        private bool _expandCollapseGroup;

        /// <summary>
        /// Every instance exposes the same shared SortingItems.Values array rather than a list of
        /// its own.
        /// </summary>
        public SortingItem[] SortingValues { get; } = SortingItems.Values;

        public GroupingBaseViewModel(IEnumerable<ISchemaField> selectedFields)
        {
            _selectedFields = selectedFields;
            // Both flags start true here, and derived view models may override them after this
            // constructor runs.
            StartEachGroupOnNewPage = true;
            IsExpandCollapse = true;
        }

        public string GroupName
        {
            get
            {
                return _groupName;
            }

            set
            {
                SetProperty(() => GroupName, ref _groupName, value);
            }
        }

        public IEnumerable<ISchemaField> SelectedFields
        {
            get
            {
                return _selectedFields;
            }
        }

        public virtual string SourceFieldName
        {
            get
            {
                return _sourceFieldName;
            }

            set
            {
                // Unlike the other setters, this one does not go through SetProperty.
                _sourceFieldName = value;
            }
        }

        public bool IsExpandCollapse
        {
            get
            {
                return _expandCollapseGroup;
            }
            set
            {
                SetProperty(() => IsExpandCollapse, ref _expandCollapseGroup, value);
            }
        }

        public bool StartEachGroupOnNewPage
        {
            get
            {
                return _startGroupOnNewPage;
            }
            set
            {
                SetProperty(() => StartEachGroupOnNewPage, ref _startGroupOnNewPage, value);
            }
        }

        public SortingItem SortingValue
        {
            get
            {
                return _sortingValue;
            }

            set
            {
                SetProperty(ref _sortingValue, value);
            }
        }

        public Type SourceFieldType
        {
            get
            {
                // The first field whose name matches wins, and with no match or a null DataType
                // the type falls back to string. For example, a SourceFieldName of "Total" that
                // matches a decimal field gives decimal, while an unknown name gives string.
                return SelectedFields.FirstOrDefault(x => x.Name == SourceFieldName)?.DataType ?? typeof(string);
            }
        }

        public bool IsNumericFieldType
        {
            get
            {
                return SchemaFieldTypeResolver.IsNumericFieldType(SourceFieldType);
            }
        }

        public bool IsDateFieldType
        {
            get
            {
                return SchemaFieldTypeResolver.IsDateFieldType(SourceFieldType);
            }
        }
    }
}
