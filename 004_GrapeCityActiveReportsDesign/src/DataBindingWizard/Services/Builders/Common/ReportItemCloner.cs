/*
 * Deep-copies report items through the designer's serialization service and gives each copy fresh,
 * unique names. Clone serializes the source and deserializes it into the designer host, handing
 * RenameNamedItems to Deserialize as a callback. The rename gets a new name for the item and fresh
 * TextBox names for every cell, header and corner text box in a Table or Tablix. Group names are
 * rewritten by swapping the old item name for the new one. All names come from the shared
 * name-creation service, so uniqueness depends on that service's per-type counters.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal class ReportItemCloner : IReportItemCloner
    {
        private readonly IReportWizardNameCreationService _nameCreationService;
        private readonly IDesignerHost _designerHost;
        private readonly Report _report;

        /// <summary>
        /// All three dependencies are required. A serialization provider is registered on the host
        /// only if none exists yet, so an existing provider is kept. The lambda reads _report
        /// whenever the provider asks for the report.
        /// </summary>
        internal ReportItemCloner(IReportWizardNameCreationService nameCreationService, IDesignerHost designerHost, Report report)
        {
            _nameCreationService = nameCreationService ?? throw new ArgumentNullException(nameof(nameCreationService));
            _designerHost = designerHost ?? throw new ArgumentNullException(nameof(designerHost));
            _report = report ?? throw new ArgumentNullException(nameof(report));
            if (_designerHost.GetService(typeof(IComponentSerializationProvider)) == null)
                _designerHost.AddService(typeof(IComponentSerializationProvider),
                    new DesignerSerializationProvider(() => _report));
        }

        public ReportItem Clone(ReportItem source)
        {
            // This relies on the provider registered in the constructor, or on one already present
            // on the host.
            var serializationProvider = _designerHost.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
            var serializedObj = new SerializedReportItem(source, serializationProvider);
            
            return serializedObj.Deserialize(_designerHost, RenameNamedItems);
        }

        private void RenameNamedItems(ReportItem item)
        {
            if (item == null)
                return;

            // The new name is created first, but item.Name is only overwritten at the end. The
            // child renaming below needs the old name still on the item to find and replace it
            // inside group names.
            var newName = _nameCreationService.CreateName(item.GetType());

            switch (item)
            {
                // Only Table and Tablix carry nested text boxes and groups. Any other item type
                // just gets its own new name.
                case Table table:
                    RenameTableTextBoxes(table, newName);
                    break;
                case Tablix tablix:
                    RenameTablixTextBoxes(tablix, newName);
                    break;
            }

            item.Name = newName;
        }

        private void RenameTableTextBoxes(Table table, string newName)
        {
            // Gathers the table header, details and footer rows, plus each group's header and
            // footer rows. A missing section counts as an empty sequence, so absent parts are
            // skipped rather than throwing.
            var textBoxRowsList = (table.Header?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.Details?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.Footer?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.TableGroups.SelectMany(g => (g.Header?.TableRows ?? Enumerable.Empty<TableRow>()).Concat(g.Footer?.TableRows ?? Enumerable.Empty<TableRow>())));

            foreach (var item in textBoxRowsList.SelectMany(x => x.TableCells).SelectMany(y => y.ReportItems.Cast<ReportItem>()))
            {
                if (item is TextBox textBox)
                {
                    // Each text box gets its own new name, and DataElementName is set to match so
                    // the data output name follows the renamed control.
                    textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                    textBox.DataElementName = textBox.Name;
                }
            }

            // Group names are renamed by text substitution: if "Table1" becomes "Table2", a group
            // named "Table1_Group1" becomes "Table2_Group1". A group name that does not contain
            // the old table name stays unchanged.
            foreach (var x in table.TableGroups.Where(x => x.Grouping != null))
            {
                x.Grouping.Name = x.Grouping.Name.Replace(table.Name, newName);
            }
        }

        private void RenameTablixTextBoxes(Tablix tablix, string newName)
        {
            // Body cells are handled first. Only cells whose content is a TextBox are renamed, and
            // empty cells are skipped.
            if (tablix.TablixBody != null)
                foreach (var item in tablix.TablixBody.TablixRows.SelectMany(x => x.TablixCells))
                {
                    if (item.CellContents?.ReportItem is TextBox textBox)
                    {
                        textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                        textBox.DataElementName = textBox.Name;
                    }
                }

            // Null-tolerant replacement shared by the row and column hierarchies, so a member with
            // a null group name keeps null.
            Func<string, string> getNewGroupName = name => name?.Replace(tablix.Name, newName);
            RenameHierarchyTextBoxes(tablix.TablixRowHierarchy?.TablixMembers, getNewGroupName);
            RenameHierarchyTextBoxes(tablix.TablixColumnHierarchy?.TablixMembers, getNewGroupName);
            RenameTablixCornerTextBoxes(tablix.TablixCorner);
        }

        /// <summary>
        /// Walks the member tree depth-first, renaming each group and header text box and then
        /// recursing into child members. A null child list ends that branch.
        /// </summary>
        private void RenameHierarchyTextBoxes(System.Collections.Generic.IEnumerable<TablixMember> members, Func<string, string> getNewGroupName)
        {
            if (members == null)
                return;

            foreach (var member in members)
            {
                if (member.Grouping != null)
                    member.Grouping.Name = getNewGroupName?.Invoke(member.Grouping.Name);
                if (member.TablixHeader?.CellContents?.ReportItem is TextBox textBox)
                {
                    textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                    textBox.DataElementName = textBox.Name;
                }
                RenameHierarchyTextBoxes(member.TablixMembers, getNewGroupName);
            }

        }

        /// <summary>
        /// A tablix without a corner is skipped. Otherwise every corner cell holding a TextBox gets
        /// a fresh name.
        /// </summary>
        private void RenameTablixCornerTextBoxes(TablixCorner corner)
        {
            if (corner == null)
                return;

            foreach (var cell in corner.TablixCornerRows.SelectMany(x => x.TablixCornerCell))
            {
                if (cell.CellContents?.ReportItem is TextBox textBox)
                {
                    textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                    textBox.DataElementName = textBox.Name;
                }
            }
        }
    }
}
