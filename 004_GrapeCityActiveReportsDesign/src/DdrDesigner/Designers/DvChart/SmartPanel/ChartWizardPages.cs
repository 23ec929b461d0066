/*
 * Builds smart-panel pages for a chart designer. The two grouping pages follow a list page that
 * owns the selected grouping: they subscribe to its SelectedGroupingChanged event and rebind or
 * rebuild their editors from GetGroupingWrapper, disabling them when nothing is selected. The
 * header/footer pages pick ChartDesigner.Header or ChartDesigner.Footer from a flag passed at
 * construction and bind their editors once. The legend page binds to the selected legend series.
 * Each page's UserContext returns a context Guid chosen by the owner's type or by the header flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

using SmartPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;
using DvResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using HFResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.HeaderFooter;
using DDRResources = GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	#region ChartGroupsGeneralPage
	/// <summary>
	/// Summary description for ChartGroupsGeneralPage.
	/// </summary>
	internal class ChartGroupsGeneralPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private GeneralGroupsEditor _generalGroupsEditor;
        private TypedValueEditor _categoryLabel;
		/// <summary>
		/// Set to true while UpdateUI rebinds the editors, so name events raised by that rebinding
		/// do not write back to the grouping.
		/// </summary>
		private bool _suspendEvents;
		/// <summary>
		/// The last name accepted from the editor; a repeated event with the same text returns
		/// early.
		/// </summary>
		private string _currentName;
		/// <summary>
		/// Supplies the selected grouping, the name uniqueness check, the name setter and the
		/// message provider used for validation errors.
		/// </summary>
		private readonly ChartGroupingPageBase _listOwner;
        private Tools.GroupingWrapper _groupingWrapper;

		public ChartGroupsGeneralPage( DvChartDesigner chartDesigner, ChartGroupingPageBase listOwner ) : base( chartDesigner, "General_Panel" )
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		/// <summary>
		/// The category label editor is created only when the owner is a
		/// ChartCategoryGroupingListPage. With no grouping selected, it binds to a disabled
		/// StubDesigner so it still has a Label property to show.
		/// </summary>
		private void InitializeComponent()
		{
            _groupingWrapper = _listOwner.GetGroupingWrapper();
            _headingLabel = new ChildPanelHeadingLabel( ServiceProvider );
            if (_listOwner is ChartCategoryGroupingListPage)
            {
                if (_listOwner.SelectedGrouping != null)
                {
                    _categoryLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        SmartPanelResources.Label, _listOwner.SelectedGrouping, "Label");
                }
                else
                {
                    _categoryLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                       SmartPanelResources.Label, new StubDesigner(), "Label");
                    _categoryLabel.Enabled = false;
                }
                
            }
            _generalGroupsEditor = new GeneralGroupsEditor( ServiceProvider, _groupingWrapper, false, true, true );
            using( new SuspendLayoutTransaction( this ) )
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = SmartPanelResources.General;

                _generalGroupsEditor.GroupingNameChanged += new EventHandler( OnGroupingNameChanged );
                _generalGroupsEditor.GroupingChanged += new EventHandler( OnGroupingChanged );

                Controls.Add( _headingLabel );
                Controls.Add( _generalGroupsEditor );
                if (_categoryLabel != null)
                {
                    Controls.Add(_categoryLabel);
                }
                _listOwner.SelectedGroupingChanged += new EventHandler( OnSelectedGroupingChanged );
            }
		}

		/// <summary>
		/// Checks run in this order: blank name, suspension or unchanged name, then uniqueness.
		/// Only a name that passes all three reaches SetGroupingName.
		/// </summary>
		private void OnGroupingNameChanged(object sender, EventArgs e)
		{
			TypedValueEditor editor = (TypedValueEditor) sender;
			string newName = editor.Value.ToString();
			
			// This check runs before the _suspendEvents test, so a blank name reports an error
			// even during UpdateUI, and _currentName keeps its old value.
			if (string.IsNullOrEmpty(newName) || string.IsNullOrWhiteSpace(newName))
			{
				UserMessage userMessage = new UserMessage(MessageKind.Error, CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, editor);
				_listOwner.UserMessageProvider.SetMessage(userMessage);
				return;
			}

			if ( _suspendEvents || _currentName == newName )
			{
				return;
			}
			
			// The name is stored before the uniqueness test. If the user types a duplicate "A",
			// the error is shown once; a later event with the same "A" then returns at the
			// equality check without a second message.
			_currentName = newName;

			if (!_listOwner.IsUniqueName(_currentName))
			{
				UserMessage userMessage = new UserMessage(MessageKind.Error, DDRResources.Resources.NotUniqueGroupingName, editor);
				_listOwner.UserMessageProvider.SetMessage(userMessage);
				return;
			}

			_listOwner.SetGroupingName( _currentName );
			UpdateUI();
		}

		private void OnGroupingChanged(object sender, EventArgs e)
		{
			if ( _suspendEvents )
			{
				return;
			}
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Rebinds to whatever the owner now reports as selected. The finally block clears
		/// _suspendEvents on both paths, including the early return, and focus moves to the editor
		/// only when a grouping exists.
		/// </summary>
		private void UpdateUI()
		{
			_suspendEvents = true;
			try
			{
				var newGrouping = _listOwner.GetGroupingWrapper();
				bool groupingHasBeenChosen = newGrouping != null;
				if ( groupingHasBeenChosen )
				{
					_groupingWrapper = newGrouping;
					_generalGroupsEditor.ResetGrouping(_groupingWrapper);
                    if (_categoryLabel != null)
                    {
                        _categoryLabel.Enabled = true;
                        // Rebinds the label to the newly selected grouping's Label property
                        // instead of creating a new editor.
                        _categoryLabel.ComponentProperty = ComponentProperty.Create(_listOwner.SelectedGrouping, "Label"); 
                    }
                    
					_currentName = _groupingWrapper.Name;
				}
				else
				{
					// With no selection, an empty GroupingWrapper clears the editor's fields and
					// _currentName is reset, so the next real name always counts as a change.
					_generalGroupsEditor.ResetGrouping(new Tools.GroupingWrapper());
					_currentName = string.Empty;
                    if (_categoryLabel != null)
                    {
                        _categoryLabel.ComponentProperty = ComponentProperty.Create(new StubDesigner(), "Label");
                        _categoryLabel.Enabled = false;
                    }
                        
				}
				_generalGroupsEditor.Enabled = groupingHasBeenChosen;
                if (!groupingHasBeenChosen)
                    return;
			}
			finally
			{
				_suspendEvents = false;
			}
			_generalGroupsEditor.Focus();
		}

		public override void ValidatePage( CancelEventArgs e )
		{
			// Uses a null-conditional call because Dispose sets the editor to null.
			_generalGroupsEditor?.ValidateEditor( e, true );
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				// The null check makes a repeated Dispose skip the unsubscribe and the editor
				// dispose.
				if ( _generalGroupsEditor != null )
				{
					// A new delegate with the same target and method compares equal, so this
					// removes the handler added in InitializeComponent.
					_listOwner.SelectedGroupingChanged -= new EventHandler(OnSelectedGroupingChanged);
					_generalGroupsEditor.Dispose();
					_generalGroupsEditor = null;
				}
			}

			base.Dispose(disposing);
		}

        public override Guid UserContext
        {
            get 
            {
                if (_listOwner is ChartCategoryGroupingListPage)
                    return SmartPanelContexts.ChartDataCategoryGroupsSPGeneralContext;
                return SmartPanelContexts.ChartDataSeriesGroupsSPGeneralContext;
            }
        }

        /// <summary>
        /// A placeholder component whose only purpose is to give the label editor a Label property
        /// when no grouping is selected.
        /// </summary>
        private class StubDesigner : ItemDesignerBase 
        {
            public string Label { get; set; }
        }
    }
	#endregion
	#region ChartGroupsSortingPage
	/// <summary>
	/// Summary description for ChartGroupsSortingPage.
	/// </summary>
	internal class ChartGroupsSortingPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private ChartSortingEditor _sortingEditor;
		private readonly ChartGroupingPageBase _listOwner;
		
		/// <summary>
		/// The initial editor starts with an empty SortByCollection and is not disabled until the
		/// first selection change.
		/// </summary>
		public ChartGroupsSortingPage( DvChartDesigner chartDesigner, ChartGroupingPageBase listOwner )	: base( chartDesigner, "Sorting_Panel" )
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel( ServiceProvider );
			_sortingEditor = new ChartSortingEditor( ServiceProvider, new SortingPropertyProvider( _listOwner.SetSorting )
				{
					Owner = Chart,
					PropertyDescriptor = TypeDescriptor.GetProperties( Chart.GetType() )[ "Plots" ],
					Sorting = new SortByCollection( )
				}
			);
			using( new SuspendLayoutTransaction( this ) )
			{
				Controls.Clear();
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = SmartPanelResources.Sorting;
				Controls.Add( _sortingEditor );
				Controls.Add( _headingLabel );
				_listOwner.SelectedGroupingChanged += new EventHandler( OnSelectedGroupingChanged );
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				_listOwner.SelectedGroupingChanged -= new EventHandler( OnSelectedGroupingChanged );
			}
			base.Dispose( disposing );
		}

		private void OnSelectedGroupingChanged( object sender, EventArgs e )
		{
			UpdateUi();
		}

		/// <summary>
		/// Rather than rebinding, this builds a new ChartSortingEditor for each selection change
		/// and replaces the page's controls with it and the existing heading.
		/// </summary>
		private void UpdateUi()
		{
			bool selectedGroupingIsValid = _listOwner.GetGroupingWrapper() != null;
			_sortingEditor = new ChartSortingEditor( ServiceProvider, new SortingPropertyProvider( _listOwner.SetSorting )
				{
					Owner = Chart,
					PropertyDescriptor = TypeDescriptor.GetProperties( Chart.GetType() )[ "Plots" ],
					Sorting = selectedGroupingIsValid ? _listOwner.GetSortByCollection( ) : new SortByCollection( )
				}
			);
			// Leaves the editor read-only when there is no grouping, e.g. after the selection is
			// cleared.
			_sortingEditor.Enabled = selectedGroupingIsValid;
			Controls.Clear();
			Controls.Add( _sortingEditor );
			Controls.Add( _headingLabel );
		}

        public override Guid UserContext
        {
            get 
            {
                return _listOwner is ChartCategoryGroupingListPage ? SmartPanelContexts.ChartDataCategoryGroupsSPSortingContext : SmartPanelContexts.ChartDataSeriesGroupsSPSortingContext;
            }
        }
    }
	#endregion
	#region ChartHeaderFooterAlignmentPage
	/// <summary>
	/// Summary description for ChartHeaderFooterAlignmentPage.
	/// </summary>
	internal class ChartHeaderFooterAlignmentPage : ChartPageBase
	{
		private TypedValueEditor _typedValueTitleHAlignment;
		private TypedValueEditor _typedValueTitleVAlignment;
		
		private ChildPanelHeadingLabel _headingLabel;
		private PaddingEditControl _paddingEditor;
		private ControlGroupHeadingLabel _paddingEditorLabel;

		/// <summary>
		/// Chooses between ChartDesigner.Header and ChartDesigner.Footer for every editor on the
		/// page and for UserContext.
		/// </summary>
		private bool _IsHeader = false;

		public ChartHeaderFooterAlignmentPage(DvChartDesigner chartDesigner, bool isHeader)	: base( chartDesigner, "Alignment_Panel" )
		{
			_IsHeader = isHeader;
			this.InitializeComponent();
		}

		/// <summary>
		/// Both alignment editors bind to HAlign and VAlign on the header/footer Text designer,
		/// while padding binds to the header/footer designer's own Padding.
		/// </summary>
		private void InitializeComponent()
		{
			HeaderFooterDesigner hfDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

			ComponentProperty hAlignProp = ComponentProperty.Create(hfDesigner.Text, "HAlign");
			_typedValueTitleHAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvResources.HorizontalAlignmentLabel, hAlignProp);

			ComponentProperty vAlignProp = ComponentProperty.Create(hfDesigner.Text, "VAlign");
			_typedValueTitleVAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvResources.VerticalAlignmentLabel, vAlignProp);

			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvResources.PaddingGroupLabel
			};

			_paddingEditor = new PaddingEditControl(ServiceProvider, hfDesigner.Padding);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = DvResources.AlignmentPageHeading;
				Controls.Add(_headingLabel);
				Controls.Add(_typedValueTitleHAlignment);
				Controls.Add(_typedValueTitleVAlignment);
				Controls.Add(_paddingEditorLabel);
				Controls.Add(_paddingEditor);
			}
		}

        public override Guid UserContext
        {
			get 
			{
                return _IsHeader ? SmartPanelContexts.DvChartHeaderAlignmentContext : SmartPanelContexts.DvChartFooterAlignmentContext;
			}

		}
	}
	#endregion
	#region ChartHeaderFooterAppearancePage
	/// <summary>
	/// Summary description for ChartHeaderFooterAppearancePage.
	/// </summary>
	internal class ChartHeaderFooterAppearancePage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private LineStyleEditor _styleBorderEditor;
		private StyleBackgroundFillEditor _styleFillEditor;
						
		private bool _IsHeader = false;

		public ChartHeaderFooterAppearancePage(DvChartDesigner chartDesigner, bool isHeader)	: base( chartDesigner, "Appearance_Panel" )
		{
			_IsHeader = isHeader;
			this.InitializeComponent();
		}

		/// <summary>
		/// The border and background editors bind to the Border and BackgroundColor designers of
		/// the chosen header or footer.
		/// </summary>
		private void InitializeComponent()
		{
			HeaderFooterDesigner hfDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;
			
			_styleBorderEditor = new LineStyleEditor( ServiceProvider, hfDesigner.Border, DvResources.BorderGroupLabel );
			
			_styleFillEditor = new StyleBackgroundFillEditor( ServiceProvider, hfDesigner.BackgroundColor, Chart, true, false);
			
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = DvResources.AppearancePageHeading;
				Controls.Add( _headingLabel );
                Controls.Add(_styleBorderEditor);
                Controls.Add(_styleFillEditor);
			}
		}
        public override Guid UserContext
        {
			get 
			{
                return _IsHeader ? SmartPanelContexts.DvChartHeaderAppearanceContext : SmartPanelContexts.DvChartFooterAppearanceContext;
			}

		}
	}
	#endregion
	#region ChartHeaderFooterFontPage
	/// <summary>
	/// Summary description for ChartHeaderFooterFontPage.
	/// </summary>
	internal class ChartHeaderFooterFontPage : ChartPageBase
	{
		private StyleFontEditor _styleFontEditor;
		private ChildPanelHeadingLabel _headingLabel;
						
		private bool _IsHeader = false;

		public ChartHeaderFooterFontPage(DvChartDesigner chartDesigner, bool isHeader)	: base( chartDesigner, "Font_Panel" )
		{
			_IsHeader = isHeader;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			HeaderFooterDesigner hfDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;
			_styleFontEditor = new StyleFontEditor(ServiceProvider,  hfDesigner.Text.Style, Chart, true, true, false);
			
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = DvResources.FontPageHeading;
				Controls.Add( _headingLabel );
                Controls.Add(_styleFontEditor);
			}
		}

		public override Guid UserContext
		{
			get 
			{
                return _IsHeader ? SmartPanelContexts.DvChartHeaderFontContext : SmartPanelContexts.DvChartFooterFontContext;
			}

		}
	}
	#endregion
	#region ChartHeaderFooterGeneralPage
	/// <summary>
	/// Summary description for ChartHeaderFooterGeneralPage.
	/// </summary>
	internal class ChartHeaderFooterGeneralPage : ChartPageBase
	{
		private TypedValueEditor _typedValueChartTitle;
		private TypedValueEditor _typedValueHeight;
		
		private ChildPanelHeadingLabel _headingLabel;
						
		private bool _IsHeader = false;

		public ChartHeaderFooterGeneralPage(DvChartDesigner chartDesigner, bool isHeader)	: base( chartDesigner, "General_Panel" )
		{
			_IsHeader = isHeader;
			this.InitializeComponent();
		}

		/// <summary>
		/// Title and Height bind directly to properties of the header/footer designer.
		/// </summary>
		private void InitializeComponent()
		{
			HeaderFooterDesigner hfDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

			ComponentProperty chartTitleProp = ComponentProperty.Create(hfDesigner, "Title");
			_typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvResources.TitleTextLabel, chartTitleProp);

			ComponentProperty heightProp = ComponentProperty.Create(hfDesigner, "Height");
			_typedValueHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvResources.HeightLabel, heightProp);
			
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = DvResources.GeneralPageHeading;
				Controls.Add( _headingLabel );
				Controls.Add(_typedValueChartTitle);
                Controls.Add(_typedValueHeight);
			}
		}

        public override Guid UserContext
        {
			get 
			{
                return _IsHeader ? SmartPanelContexts.DvChartHeaderGeneralContext : SmartPanelContexts.DvChartFooterGeneralContext;
			}

		}
	}
	#endregion
	#region ChartLegendAppearancePage
	/// <summary>
	/// Summary description for ChartLegendAppearancePage.
	/// </summary>
	internal class ChartLegendAppearancePage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;

		private StyleFontEditor _styleFontEditor;
		private LineStyleEditor _styleBorderEditor;
		private StyleBackgroundFillEditor _styleFillEditor;
		
		public ChartLegendAppearancePage( DvChartDesigner chartDesigner ) : base( chartDesigner, false, "Appearance_Panel" )
		{
			InitializeComponent();
		}

		/// <summary>
		/// Casts SelectedItem to LegendSeriesDesigner, so an InvalidCastException is thrown if any
		/// other item is selected when the page is built.
		/// </summary>
		private void InitializeComponent()
		{
			IComponent legendSeries = ChartDesigner.SelectedItem;
			var legendType = ((LegendSeriesDesigner)legendSeries).Component.LegendType.ToString();
			StyleDesignerEx styleDesignerEx = ((LegendSeriesDesigner)legendSeries).TextStyle;
			LineStyleDesigner lineStyleDesigner = ((LegendSeriesDesigner)legendSeries).Border;
			StyleDesigner styleDesigner = ((LegendSeriesDesigner)legendSeries).BackgroundColor;

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider){ Text = DvResources.AppearancePageHeading };
        
			_styleBorderEditor = new LineStyleEditor( ServiceProvider, lineStyleDesigner, DvResources.BorderGroupLabel );
			_styleFontEditor = new StyleFontEditor( ServiceProvider, styleDesignerEx, Chart, true, true, true );
			_styleFillEditor = new StyleBackgroundFillEditor( ServiceProvider, styleDesigner, Chart, true, false);

            List<Control> ctrls = new List<Control>()
            {
                _headingLabel,
                _styleBorderEditor,
                _styleFontEditor,
                _styleFillEditor
            };
            if (legendType == "Shape" || legendType == "Size")
            {
                var iconColorProperty = new DesignerActionPanel.PropertyInfo()
                {
                    Component = legendSeries,
                    Label = DvResources.IconColorLabel,
                    PropertyName = "IconColor"
                };
                ctrls.Add(Row(1, iconColorProperty));
            }
		
			using( new SuspendLayoutTransaction( this ) )
			{
				Controls.Clear();
                Controls.Add(Stack(true, ctrls.ToArray()));
			}
		}
        public override Guid UserContext
        {
			get 
			{
                return SmartPanelContexts.DvChartLegendAppearanceContext;
			}

		}
	}
	#endregion	
}
