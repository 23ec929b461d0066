/*
 * Places a CollectionListPage on the left and an editor host on the right, with optional title and
 * subtitle headers above, and keeps the editor pointed at the model's selected item. BindToModel
 * subscribes to SelectedItem changes, enabling the editor and handing it the new item, and it
 * focuses the editor whenever an item is added. Pages built with isGeneralPage skip layout and
 * binding in the constructor. CreateLayout, the header factories and BindToModel are internal, so
 * they can be invoked separately.
 */
using global::GrapeCity.ActiveReports.Design.DataBindingWizard;
using global::GrapeCity.ActiveReports.Design.DataBindingWizard.Editors;
using global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using global::GrapeCity.ActiveReports.Design.Resources;
using global::System;
using global::System.ComponentModel;
using global::System.Drawing;
using global::System.Linq.Expressions;
using global::System.Windows.Forms;
using global::GrapeCity.ActiveReports.Design.Win.Internal;
using global::GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class EditorPage<T0> : BindingPanel where T0 : ActiveModel
  {
    public EditorPage(
      string title,
      ItemListModel<T0> viewModel,
      ControlFactory ui,
      CollectionListPage<T0> items,
      ViewModelHostBase<T0> editor,
      int defaultWidth = 0,
      bool isGeneralPage = false,
      string subTitle = null)
      : base(ui)
    {
      // The list column width defaults to 174. A positive defaultWidth overrides it, while 0 or a
      // negative value keeps 174.
      this.defaultWidth = 174;
      this._title = title;
      this._subTitle = subTitle;
      this._viewModel = viewModel;
      this._items = items;
      this._editor = editor;
      this._isGeneralPage = isGeneralPage;
      if (defaultWidth > 0)
        this.defaultWidth = defaultWidth;
      if (isGeneralPage)
        return;
      // Layout must come before binding. CreateLayout disables the editor, and BindToModel then
      // sets Enabled from the current selection.
      this.InitializeComponent();
      this.BindToModel();
    }

    public EditorPage(
      ItemListModel<T0> viewModel,
      ControlFactory ui,
      CollectionListPage<T0> items,
      ViewModelHostBase<T0> editor)
      : this((string) null, viewModel, ui, items, editor)
    {
    }

    private void FocusControl()
    {
      if ((object) this._editor == null)
        return;
      this._editor.Focus();
    }

    internal void BindToModel()
    {
      // The Listen subscription is kept in Bindings so that it is disposed with the panel. The
      // ListChanged handler below is a plain event subscription and is not tracked there.
      this.AddBindings(new IDisposable[1]
      {
        this._viewModel.Listen<ItemListModel<T0>, T0>(x => x.SelectedItem, (Action) (() =>
        {
          this._editor.Enabled = this._viewModel.SelectedItem != null;
          this._editor.ViewModel = (T0) this._viewModel.SelectedItem;
        }))
      });
      this._viewModel.Items.ListChanged += (ListChangedEventHandler) ((s, a) =>
      {
        if (a.ListChangedType != ListChangedType.ItemAdded)
          return;
        this._editor.Focus();
      });
      // Applies the current selection now, so the editor matches the model without waiting for a
      // change.
      this._editor.Enabled = this._viewModel.SelectedItem != null;
      this._editor.ViewModel = (T0) this._viewModel.SelectedItem;
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Margin = Padding.Empty;
      this.Padding = Padding.Empty;
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new SizeF(96f, 96f);
      this.Controls.Add((Control) this.CreateLayout());
      this.FocusControl();
      this.ResumeLayout(true);
    }

    internal Label CreateHeader()
    {
      Label label = ControlFactory.Header(this._title);
      label.Dock = DockStyle.Top;
      return label;
    }

    internal Label CreateSubHeader()
    {
      Label label = ControlFactory.Header(this._subTitle);
      label.Padding = new Padding(label.Padding.Left, 0, label.Padding.Right, label.Padding.Bottom);
      label.Dock = DockStyle.Top;
      return label;
    }

    internal TableLayoutPanel CreateLayout()
    {
      bool flag = !string.IsNullOrWhiteSpace(this._subTitle);
      TableLayoutPanel layout = new TableLayoutPanel()
      {
        ColumnCount = 3
      };
      // Three columns: the list at defaultWidth, a 24-pixel gap, and the editor taking the
      // remaining width.
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, (float)this.defaultWidth));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24f));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      layout.Dock = DockStyle.Fill;
      // With a subtitle the rows are title, subtitle and content (3). Without one they are title
      // and content (2). Inserting an auto-size style at index 1 puts the subtitle row between the
      // title row and the 100% content row.
      layout.RowCount = flag ? 3 : 2;
      layout.RowStyles.Add(new RowStyle());
      layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      layout.Margin = Padding.Empty;
      layout.Padding = Padding.Empty;
      if (flag)
        layout.RowStyles.Insert(1, new RowStyle());
      // The content goes in row 2 when there is a subtitle and in row 1 otherwise.
      layout.Controls.Add((Control) this._items, 0, flag ? 2 : 1);
      layout.Controls.Add((Control) this._editor, 2, flag ? 2 : 1);
      this._items.Dock = DockStyle.Fill;
      this._editor.Enabled = false;
      this._editor.Dock = DockStyle.Fill;
      // Headers are added only on non-general pages, and each spans all three columns.
      if (!string.IsNullOrWhiteSpace(this._title) && !this._isGeneralPage)
      {
        Label control = this.CreateHeader();
        layout.Controls.Add((Control) control, 0, 0);
        layout.SetColumnSpan((Control) control, 3);
      }
      if (flag && !this._isGeneralPage)
      {
        Label control = this.CreateSubHeader();
        layout.Controls.Add((Control) control, 0, 1);
        layout.SetColumnSpan((Control) control, 3);
      }
      layout.Dock = DockStyle.Fill;
      return layout;
    }
  }
}
