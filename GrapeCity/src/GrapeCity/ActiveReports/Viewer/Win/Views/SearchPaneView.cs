/*
 * Runs a search pane where the user types a search string, sets match-case and whole-word options,
 * runs or clears a search, and sees the results in a list. The constructor builds the designer
 * controls, replaces their texts with localized strings, binds them to a SearchPanelViewModel, and
 * then sizes the scroll area. All bindings and listeners go into one disposables collection, which
 * Dispose releases. The list contents follow change notifications from the model's SearchResults,
 * and the selected row is two-way bound to CurrentSearchResultIndex.
 */
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	/// <summary>
	/// The representation of the match results, which is any matching of the searched string in the loaded report.
	/// </summary>
	internal sealed partial class SearchPaneView : UserControl, IColorableControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SearchPaneView"/> class.
		/// </summary>
		/// <param name="model">The view model that provides the command that performs the search and the remove command for the view.</param>
		public SearchPaneView(SearchPanelViewModel model)
		{
			// InitializeComponent must come first, because every later step uses controls it
			// creates.
			InitializeComponent();
			LocalizeComponent();
			BindToModel(model);
			// The scroll area is measured after localization, so longer translated texts are
			// counted in the minimum size.
			SetAutoScrollSize();
		}

		/// <summary>
		/// Set the UI display of the viewer.
		/// </summary>
		/// <param name="mode"> Set the UI display of the viewer. The default is Modern.</param> 
		public void SetMode(UITheme mode)
		{
			// _mode starts as Modern, so calling SetMode(Modern) on a new pane returns here
			// without touching the buttons.
			if (_mode == mode)
			{
				return;
			}

			_mode = mode;

			// Layout is suspended while both buttons change their look, so the pane lays out once
			// at the end rather than after each button.
			this.SuspendLayout();

			btnClear.SetMode(mode);
			btnFind.SetMode(mode);

			this.ResumeLayout(false);

		}

		private void LocalizeComponent()
		{
			btnClear.Text = strings.SearchPanelView_btnClearText;
			btnFind.Text = strings.SearchPanelView_btnFindText;
			cbMatchCase.Text = strings.SearchPanelView_cbMatchCaseText;
			cbMatchWholeWord.Text = strings.SearchPanelView_cbMatchWholeWordText;
			gbAdditional.Text = strings.SearchPanelView_gbAdditionalText;
			lblQuestion.Text = strings.SearchPanelView_lblQuestionText;
			lblResults.Text = strings.SearchPanelView_lblResultsText;
		}

		/// <inheritdoc/>
		public IEnumerable<ColorableElement> GetElements() => new[]
		{
			new ColorableElement()
			{
				ControlType = ControlType.Panel,
				ElementType = ElementType.Background,
				ApplyColor = color => BackColor = color
			},
			new ColorableElement()
			{
				ControlType = ControlType.Panel,
				ElementType = ElementType.Text,
				ApplyColor = color => ForeColor = color
			}
		}
		.Concat(this.btnFind.GetComponentElements())
		.Concat(this.tbSearch.GetComponentElements())
		.Concat(this.cbMatchCase.GetComponentElements())
		.Concat(this.cbMatchWholeWord.GetComponentElements())
		.Concat(this.gbAdditional.GetComponentElements())
		.Concat(this.btnClear.GetComponentElements())
		.Concat(this.tableLayoutPanel1.GetComponentElements())
		.Concat(this.listResults.GetComponentElements())
		.Concat(this.panel1.GetComponentElements())
		.Concat(this.tableLayoutPanel2.GetComponentElements())
		.Concat(this.panel2.GetComponentElements());

		/// <inheritdoc/>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// No child is reported as a separate colorable control; the child controls' elements
			// are already gathered by GetElements, except those of the two labels.
			return Enumerable.Empty<IColorableControl>();
		}

		/// <inheritdoc/>
		public Action<IColorableControl> ReApplyColors { get; set; }

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			// A font change alters the preferred sizes of the child controls, so the minimum
			// scroll size is computed again.
			SetAutoScrollSize();
		}

		private void SetAutoScrollSize()
		{
			// Asking with a 1x1 proposed size gives each container's size at its tightest width.
			var preferredLayoutSize = tableLayoutPanel1.GetPreferredSize(new Size(1, 1));
			var preferredPanelSize = panel2.GetPreferredSize(new Size(1, 1));

			// The width comes from the button panel alone. For example, a layout height of 150 and
			// a button panel height of 30 give a minimum height of 150 + 30 + 100 = 280.
			this.AutoScrollMinSize = new Size(preferredPanelSize.Width, preferredLayoutSize.Height + preferredPanelSize.Height + 100);
		}

		/// <summary>
		/// Releases the resources used by the <see cref="SearchPaneView"/>.
		/// </summary>
		/// <param name="disposing"> true if managed resources should be released; otherwise, false. </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				// Disposing the listeners detaches every binding, so model changes no longer reach
				// this disposed control.
				_listeners.Dispose();
			}
			base.Dispose(disposing);
		}

		private readonly DisposablesCollection _listeners = new DisposablesCollection();
		private UITheme _mode = UITheme.Modern;

		private void BindToModel(SearchPanelViewModel model)
		{
			// This has to run before the ContextMenu binding below, which copies the model's value
			// back into ContextMenuStrip and would otherwise overwrite the pane's own menu.
			model.ContextMenu = this.ContextMenuStrip;

			_listeners.Add(
				btnFind.Bind(model.FindAll),
				btnClear.Bind(model.Clear),
				tbSearch.TwoWayBind(model, m => m.SearchString, (m, s) => m.SearchString = s, new TextBoxAdapter(tbSearch)),
				cbMatchWholeWord.TwoWayBind(model, m => m.MatchWholeWord, (m, b) => m.MatchWholeWord = b, new CheckBoxAdapter(cbMatchWholeWord)),
				cbMatchCase.TwoWayBind(model, m => m.MatchCase, (m, b) => m.MatchCase = b, new CheckBoxAdapter(cbMatchCase)),
				listResults.TwoWayBind(model, m => m.CurrentSearchResultIndex, (m, i) => m.CurrentSearchResultIndex = i, new ListBoxAdapter(listResults)),
				model.ListenCollection(m => m.SearchResults, args => PopulateSearchResultsList(args, model)),
				model.Listen(m => m.Status, () => listResults.Message = (model.Status == FindStatus.NotFound ? Properties.Resources.SearchPane_NothingFound : string.Empty)),
				model.Bind(m => m.ContextMenu, this, (c, menu) => c.ContextMenuStrip = menu as ContextMenuStrip),
				model.Bind(m => m.Text, this, (c, text) => c.Text = text)
			);

			tbSearch.KeyUp += (s, e) =>
			{
				// Pressing Enter in the search box follows the same rule as the Find button:
				// FindAll runs only when the command allows it.
				if (e.KeyData == Keys.Return)
				{
					if (model.FindAll.CanExecute(null))
						model.FindAll.Execute(null);
				}
			};
		}


		/// <summary>
		/// The list holds only the Text of each result, in the same order as SearchResults, so a
		/// list index matches a result index.
		/// </summary>
		private void PopulateSearchResultsList(NotifyCollectionChangedEventArgs args, SearchPanelViewModel model)
		{
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					listResults.Items.Clear();
					foreach (var result in model.SearchResults)
					{
						listResults.Items.Add(result.Text);
					}

					break;
				case NotifyCollectionChangedAction.Add:
					foreach (var newItem in args.NewItems.Cast<SearchResultViewModel>())
					{
						listResults.Items.Add(newItem.Text);
					}

					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					// Remove and Replace throw, so the model's results may only be reset or
					// appended to while this view is bound.
					throw new InvalidOperationException($"{args.Action}");
				case NotifyCollectionChangedAction.Move:
					break;
			}
		}
	}
}
