/*
 * Lays out a page with an item list on the left, a 24-pixel gap and an editor on the right,
 * optionally under a title and a subtitle that span all three columns. BindToModel ties the editor
 * to the list model's SelectedItem: the editor is enabled only while an item is selected and
 * receives that item as its view model. Adding an item to the list moves focus to the editor. With
 * isGeneralPage set, the constructor neither builds the layout nor binds, and CreateLayout leaves
 * out both headers.
 */
using GrapeCity.Viewer.Common.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ViewModelSectionPage<TModel> : PanelBase where TModel : ActiveModel
  {
    private readonly CollectionEditor2<TModel> _viewModel;
    private CollectionEditorPanel<TModel> _items;
    private readonly ViewBase<TModel> _editor;
    private readonly string _title;
    private readonly string _subTitle;
    private bool _isGeneralPage;
    /// <summary>
    /// Width of the list column in pixels; a containerWidth of zero or less keeps the default of
    /// 174.
    /// </summary>
    private int defaultWidth = 174;

    public ViewModelSectionPage(
      string title,
      CollectionEditor2<TModel> listModel,
      ControlFactory ui,
      CollectionEditorPanel<TModel> items,
      ViewBase<TModel> editor,
      int containerWidth = 0,
      bool isGeneralPage = false,
      string subTitle = null)
      : base(ui)
    {
      this._title = title;
      this._subTitle = subTitle;
      this._viewModel = listModel;
      this._items = items;
      this._editor = editor;
      this._isGeneralPage = isGeneralPage;
      if (containerWidth > 0)
        this.defaultWidth = containerWidth;
      if (isGeneralPage)
        return;
      this.InitializeComponent();
      this.BindToModel();
    }

    public ViewModelSectionPage(CollectionEditor2<TModel> listModel, ControlFactory ui, CollectionEditorPanel<TModel> items, ViewBase<TModel> editor)
      : this((string) null, listModel, ui, items, editor, 0, false, (string) null)
    {
    }

    private void FocusControl()
    {
      if (this._editor == null)
        return;
      this._editor.Focus();
    }

    internal void BindToModel()
    {
      // The callback handles SelectedItem changes. The last two lines apply the current selection
      // right away, so an item already selected before binding still shows in the editor.
      this.AddBindings(this._viewModel.Listen<CollectionEditor2<TModel>, TModel>((Expression<Func<CollectionEditor2<TModel>, TModel>>) (x => x.SelectedItem), (Action) (() =>
      {
        this._editor.Enabled = this._viewModel.SelectedItem != null;
        this._editor.ViewModel = this._viewModel.SelectedItem;
      })));
      this._viewModel.Items.ListChanged += (ListChangedEventHandler) ((a, args) =>
      {
        if (args.ListChangedType != ListChangedType.ItemAdded)
          return;
        this._editor.Focus();
      });
      this._editor.Enabled = this._viewModel.SelectedItem != null;
      this._editor.ViewModel = this._viewModel.SelectedItem;
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      Margin = Padding.Empty;
      Padding = Padding.Empty;
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new SizeF(96f, 96f);
      TableLayoutPanel layout = this.CreateLayout();
      Controls.Add((Control) layout);
      FocusControl();
      ResumeLayout(true);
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
      // Top padding is removed so the subtitle sits directly under the title row.
      label.Padding = new Padding(label.Padding.Left, 0, label.Padding.Right, label.Padding.Bottom);
      label.Dock = DockStyle.Top;
      return label;
    }

    internal TableLayoutPanel CreateLayout()
    {
      // Without a subtitle there are two rows: the header (auto size) and the content (fill). With
      // a subtitle, an auto-size row is inserted at index 1, making three rows, and the list and
      // editor move to row 2.
      bool flag = !string.IsNullOrWhiteSpace(this._subTitle);
      TableLayoutPanel tableLayoutPanel = new TableLayoutPanel()
      {
        ColumnCount = 3,
        ColumnStyles = {
          new ColumnStyle(SizeType.Absolute, (float) this.defaultWidth),
          new ColumnStyle(SizeType.Absolute, 24f),
          new ColumnStyle(SizeType.Percent, 100f)
        },
        Dock = DockStyle.Fill,
        RowCount = flag ? 3 : 2,
        RowStyles = {
          new RowStyle(),
          new RowStyle(SizeType.Percent, 100f)
        },
        Margin = Padding.Empty,
        Padding = Padding.Empty
      };
      if (flag)
        tableLayoutPanel.RowStyles.Insert(1, new RowStyle());
      tableLayoutPanel.Controls.Add((Control) this._items, 0, flag ? 2 : 1);
      tableLayoutPanel.Controls.Add((Control) this._editor, 2, flag ? 2 : 1);
      this._items.Dock = DockStyle.Fill;
      // The editor starts disabled until BindToModel finds a selected item.
      this._editor.Enabled = false;
      this._editor.Dock = DockStyle.Fill;
      if (!string.IsNullOrWhiteSpace(this._title) && !this._isGeneralPage)
      {
        Label header = this.CreateHeader();
        tableLayoutPanel.Controls.Add((Control) header, 0, 0);
        tableLayoutPanel.SetColumnSpan((Control) header, 3);
      }
      if (flag && !this._isGeneralPage)
      {
        Label subHeader = this.CreateSubHeader();
        tableLayoutPanel.Controls.Add((Control) subHeader, 0, 1);
        tableLayoutPanel.SetColumnSpan((Control) subHeader, 3);
      }
      tableLayoutPanel.Dock = DockStyle.Fill;
      return tableLayoutPanel;
    }
  }
}
