/*
 * Builds a panel of three page-break checkbox editors bound to the named properties of a
 * component, under a shared label, with an optional NewPage editor. When NewPage is shown, a
 * two-column table puts the checkbox stack in a stretching column and the editor in a fixed-width
 * column; otherwise the label and checkboxes are stacked alone.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Checkboxes for breaking before, after, and keeping together, with an optional NewPage editor
	/// shown in a fixed-width column beside them.
	/// </summary>
	internal sealed class PageBreaksEditor : DesignerActionContainer
	{
		#region Fields
		/// <summary>
		/// Unscaled width of the NewPage column, before DPI scaling.
		/// </summary>
		private const int NewPageEditorDefaultWidth = 160;

		/// <summary>
		/// The fixed column width is scaled to the current DPI once, when the editor is created.
		/// </summary>
		private int _newPageEditorWidth = DpiScaler.ScaleToCurrentDpiX(NewPageEditorDefaultWidth);

		private LabelEx _editorLabel;
		private TypedValueEditor _pageBreakBeforeEditor;
		private TypedValueEditor _pageBreakAfterEditor;
		/// <summary>
		/// Stays null when showNewPage is false.
		/// </summary>
		private TypedValueEditor _newPageEditor;
        private TypedValueEditor _keepTogetherEditor;
		#endregion

		public PageBreaksEditor(IServiceProvider serviceProvider, IComponent component, string pageBreakBeforePropertyName, string pageBreakAfterPropertyName, string keepTogetherPropertyName, bool showNewPage = true) : base(serviceProvider, false)
		{
			// Checked before any child editor is bound to the component.
			if (component == null)
				throw new ArgumentNullException(nameof(component));
			InitializeComponent(component, pageBreakBeforePropertyName, pageBreakAfterPropertyName, keepTogetherPropertyName, showNewPage);
		}

    /// <summary>
    /// Layout is suspended until all child controls are added.
    /// </summary>
    private void InitializeComponent(IComponent component, string pageBreakBeforePropertyName, string pageBreakAfterPropertyName, string keepTogetherPropertyName, bool showNewPage)
    {
      using (new SuspendLayoutTransaction(this))
      {
        _editorLabel = new LabelEx(ServiceProvider, null)
        {
          TabStop = false,
          Text = Resources.CommonSmartPanel.PageBreaks,
        };

        _pageBreakBeforeEditor = CheckBox(component, "PageBreakAtStart", pageBreakBeforePropertyName);

        _pageBreakAfterEditor = CheckBox(component, "PageBreakAtEnd", pageBreakAfterPropertyName);

        _keepTogetherEditor = CheckBox(component, "KeepTogether", keepTogetherPropertyName);

        if (showNewPage)
        {
          _newPageEditor = Editor(component, "NewPage", Resources.CommonSmartPanel.NewPageLabel);
          _newPageEditor.Dock = DockStyle.Top;
          _newPageEditor.AutoSize = true;

          var flow = new TableLayoutPanel()
          {
            AutoSize = true,
            Dock = DockStyle.Top,
            Margin = Padding.Empty,
            ColumnCount = 2,
            RowCount = 1
          };
          flow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
          flow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, _newPageEditorWidth));

          flow.Controls.Add(_newPageEditor, 1, 0);
          flow.Controls.Add(Stack(1, true, new Control[] { _pageBreakBeforeEditor, _pageBreakAfterEditor, _keepTogetherEditor }), 0, 0);

          Controls.Add(Stack(new Control[] { _editorLabel, flow}));
        }
        else
        {
          Controls.Add(Stack(new Control[] { _editorLabel, Stack(1, true, new Control[] { _pageBreakBeforeEditor, _pageBreakAfterEditor, _keepTogetherEditor}) }));
        }
      }
    }
	}
}
