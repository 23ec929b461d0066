/*
 * Smart-panel editor for a collection of color expressions that puts a CollectionToolbar above a
 * CustomColorsGrid. The constructor builds the controls and loads the caller's collection into the
 * grid. Every grid list change clears that same collection and refills it with the grid's
 * non-empty colors. When the grid is validated after a change, the owning report item is reported
 * to the designer's change service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using SuspendLayoutTransaction = GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// UserControl for 'Colors' Collection editor in Smart Tag panel.
    /// Displays the Colors class collection editing control
    /// </summary>
    internal sealed class CustomPaletteColorsCollectionEditor : DesignerActionContainer
    {
        private readonly ActiveReports.PageReportModel.ReportItem _owner;
        private CustomColorsGrid _colorsGrid;
        private CollectionToolbar _collectionToolbar;
        private bool _isChanged;
        private readonly ICollection<ExpressionInfo> _colorsCollection;

        public CustomPaletteColorsCollectionEditor(IServiceProvider provider, ICollection<ExpressionInfo> col, ActiveReports.PageReportModel.ReportItem container, string propertyName)
            : base(provider)
        {
            // The caller's collection is kept and changed in place by OnColorsChanged rather than
            // copied.
            _colorsCollection = col;
            _owner = container;

            InitializeComponent(propertyName);

            // Runs after ListChanged is hooked in InitializeComponent; the grid does not raise
            // that event while loading, so this initial load does not trigger OnColorsChanged.
            _colorsGrid.SetColors(col);
        }

        public void InitializeComponent(string propertyName)
        {
            ComponentProperty.Create(_owner, propertyName);

            _colorsGrid = new CustomColorsGrid(ServiceProvider);
            _collectionToolbar = new CollectionToolbar(_colorsGrid, ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _collectionToolbar.Dock = DockStyle.Top;
                _colorsGrid.Validated += new EventHandler(OnColorsGridValidated);
                _colorsGrid.ListChanged += new EventHandler(OnColorsChanged);
                _colorsGrid.Dock = DockStyle.Fill;
                Controls.Add(_collectionToolbar);
                Controls.Add(_colorsGrid);

                _colorsGrid.BringToFront();
            }
        }

        private void OnColorsChanged(object sender, EventArgs e)
        {
            // The flag is not cleared anywhere, so each later validation reports a change again.
            _isChanged = true;

            // Rebuilds the whole collection so that its order matches the grid rows, including
            // deletes and moves.
            _colorsCollection.Clear();
            foreach (ExpressionInfo colorExpr in _colorsGrid.Colors)
            {
                _colorsCollection.Add(colorExpr);
            }
        }

        private void OnColorsGridValidated(object sender, EventArgs e)
        {
            if (_isChanged)
            {
                // Notifies only when the owner is sited, and passes no member or values, so
                // listeners learn only that the owner changed.
                RaiseComponentChanged();
            }
        }

        private void RaiseComponentChanged()
        {
            if (_owner?.Site != null)
            {
                var componentChangeService =
                    _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                componentChangeService?.OnComponentChanged(_owner, null, null, null);
            }
        }
    }
}
