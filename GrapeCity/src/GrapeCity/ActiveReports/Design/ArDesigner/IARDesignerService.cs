/*
 * Public service contract through which other code drives the section report designer. It receives
 * notifications about layout, selection, script, status, toolbox, edit mode, the data source icon
 * and tab changes, and it forwards raw mouse, keyboard, drag and validation events through the
 * OnCall methods. It also runs the runtime API for actions, loading, creating and saving reports,
 * and exposes designer state such as units, grid, dirty flag, selection and the undo manager.
 * Several notifications carry a ref or out bool so the implementation can cancel the pending step.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
  using UndoManager = GrapeCity.ActiveReports.Design.Win.Internal.UndoManager;
  /// <summary>
  /// Interface to designer from other code
  /// </summary>
  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IARDesignerService
  {
    LayoutMode LayoutMode { get; set; }

    /// <summary>
    /// cancel is passed by ref: the caller sets its starting value and reads back whatever the
    /// implementation leaves, so the menu opening can be vetoed.
    /// </summary>
    void OnContextMenuOpen(object source, ContextMenuTypes MenuType, ref bool cancel);
    void OnLayoutChanged(LayoutChangeType type);
    /// <summary>
    /// Carries the member name, new and old values, and old and new section names; allowChange is
    /// ref so the implementation can refuse the pending change.
    /// </summary>
    void OnLayoutChanging(LayoutChangeType type, SelectionType selectionType, string name, object newValue, object oldValue, string oldSectionName, string newSectionName, ref bool allowChange);
    void OnScriptChanged(string oldValue, string newValue);
    void OnSelectionChanged();
    void OnStatusChanged(object sender);
    void OnToolboxItemChanged(object sender);

    // Data Source Icon Events
    /// <summary>
    /// Fires this event when OnDataSourceIconClick executes and ShowDataSourceIcon is set to false.
    /// </summary>
    void OnDataSourceIconClick(ref bool cancel);
    /// <summary>
    /// Receives the dialog's DialogResult, unlike OnDataSourceIconClick above, which only gets a
    /// ref cancel flag.
    /// </summary>
    void OnDataSourceIconClicked(DialogResult dialogResult);

    void OnEditModeEntering(object item, ref bool cancel);
    void OnEditModeExit(object item, ExitType type);
    /// <summary>
    /// cancel is an out parameter here, so every implementation must assign it before returning.
    /// </summary>
    void OnChartDataSourceClicked(ChartControl control, out bool cancel);
    void UpdateEUDToolBars();
    void InitToolbox();
    ToolStrip[] CreateToolStrips(params DesignerToolStrips[] strips);

    #region Runtime API

    /// <summary>
    /// The overloads differ only in the extra parameter object passed along with the action.
    /// </summary>
    void ExecuteAction(DesignerAction action);
    void ExecuteAction(DesignerAction action, object parameter);

    /// <summary>
    /// Reports load from a FileInfo or a Stream, matching the two SaveReport overloads below.
    /// </summary>
    void LoadReport(FileInfo file);
    void LoadReport(Stream stream);

    /// <summary>
    /// The parameterless overload picks no report type; the second names it through
    /// DesignerReportType.
    /// </summary>
    void NewReport();
    void NewReport(DesignerReportType type);

    /// <summary>
    /// Three query methods return the checked flag, the enabled flag and an untyped value for an
    /// action.
    /// </summary>
    bool QueryActionChecked(DesignerAction action);
    bool QueryActionEnabled(DesignerAction action);

    object QueryActionValue(DesignerAction action);

    void SaveReport(Stream stream);
    void SaveReport(FileInfo file);

    #endregion


    MeasurementUnits DesignerUnits { get; set; }

    bool DrawGrid { get; set; }

    bool EnableScripting { get; set; }

    bool EnablePreview { get; set; }

    int GridX { get; set; }

    int GridY { get; set; }

    bool IsDirty { get; set; }

    SectionReport Report { get; }

    bool ReportTabsVisible { get; set; }

    Selection Selection { get; }

    bool ShowDataSourceIcon { get; set; }

    object ToolBoxItem { get; set; }

    UndoManager UndoManager { get; }

    IDesignerHost DesignerHost { get;  }

    /// <summary>
    /// Marked Obsolete and hidden from the property browser by Browsable(false).
    /// </summary>
    [Obsolete]
    [Browsable(false)]
    bool LaunchDataSourceWizard { get; set; }

    ScrollingMode ScrollingMode { get; }

    /// <summary>
    /// The OnCall methods take the same sender and argument types as the matching WinForms control
    /// events.
    /// </summary>
    void OnCallMouseDown(object sender, MouseEventArgs e);
    void OnCallMouseMove(object sender, MouseEventArgs e);
    void OnCallMouseUp(object sender, MouseEventArgs e);
    void OnCallClick(object sender, EventArgs e);
    void OnCallDoubleClick(object sender, EventArgs e);
    void OnCallMouseLeave(object sender, EventArgs e);
    void OnCallMouseWheel(object sender, MouseEventArgs e);
    void OnCallMouseEnter(object sender, EventArgs e);
    void OnCallMouseHover(object sender, EventArgs e);
    void OnCallMouseClick(object sender, MouseEventArgs e);
    void OnCallMouseDoubleClick(object sender, MouseEventArgs e);
    void OnCallMouseCaptureChanged(object sender, EventArgs e);
    void OnCallDragEnter(object sender, DragEventArgs drgevent);
    void OnCallDragOver(object sender, DragEventArgs drgevent);
    void OnCallDragLeave(object sender, EventArgs drgevent);
    void OnCallDragDrop(object sender, DragEventArgs drgevent);
    void OnCallKeyDown(object sender, KeyEventArgs e);
    void OnCallKeyUp(object sender, KeyEventArgs e);
    void OnCallKeyPress(object sender, KeyPressEventArgs e);
    void OnCallSizeChanged(object sender, EventArgs e);
    /// <summary>
    /// CancelEventArgs lets the implementation stop validation by setting Cancel to true.
    /// </summary>
    void OnCallValidating(object sender, CancelEventArgs e);
    void OnCallGiveFeedback(object sender, GiveFeedbackEventArgs gfbevent);

    bool DestroySection { get; set; }

    void OnScriptErrorsChanged(System.Exception[] errors);

    /// <summary>
    /// Loads designer service options from settings store.
    /// </summary>
    void LoadLayout();

    /// <summary>
    /// Saves designer service options to settings store.
    /// </summary>
    void SaveLayout();

    /// <summary>
    /// Exits from edit mode without check for any guarding conditions.
    /// </summary>
    void ExitEditModeImmediately();

    void OnDesignerTabChanged(DesignerTabChangedEventArgs e);

    /// <summary>
    /// Runs wizard and loads created model into designer.
    /// </summary>
    /// <param name="projectType">The project type the wizard creates the report for.</param>
    /// <returns>The result of wizard execution.</returns>
    object CreateReportviaWizard(string projectType);
  }
}
