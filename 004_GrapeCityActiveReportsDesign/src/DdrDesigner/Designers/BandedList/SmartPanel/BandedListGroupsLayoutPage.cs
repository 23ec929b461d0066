/*
 * Shows and edits the layout settings of whichever banded-list group the owning page has selected.
 * These cover page breaks, new page and new section, header and footer presence and repeat,
 * print-at-bottom, keep-together and orphan prevention. The constructor stores the owner and then
 * builds the page; from then on the owner's size and selection events drive it. UpdateUi rebinds
 * every editor to the selected group and its header and footer bands, or to placeholder objects
 * when nothing is selected. Changes to the check boxes are written back either through report
 * commands or directly onto the cached active group.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	using System;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Design.Controls;

	/// <summary>
	/// Summary description for BandedListGroupsLayoutPage.
	/// </summary>
	internal class BandedListGroupsLayoutPage : BandedListPageBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="designer">the BandedList designer</param>
		/// <param name="panel">the owning BandedListGroupsPageBase</param>
		public BandedListGroupsLayoutPage( BandedListDesigner designer, BandedListGroupsPageBase panel ) : base( designer, "GroupLayout_Panel" )
		{
			// Multiplies the 20-pixel indent in OnOwnerSizeChanged, so with 1 this page ends up 20
			// pixels narrower and shorter than the owner's inner area.
			_controlIndentions = 1;
			// The owner must be stored before InitializeComponent, because the handlers, the
			// layout and UpdateUi all read from it.
			_owner = panel;
			InitializeComponent();
		}

		private void ConvfigureHandlers()
		{
            // Keeps this page sized to follow the owner whenever the owner is resized.
            _owner.SizeChanged += OnOwnerSizeChanged;
		}

		private void ConfigureLayout()
		{
            // Dashboard reports get only the header and footer check boxes and the print-at-bottom
            // editor; the other editors are still used by UpdateUi but are not placed on the page.
            if (!DesignerHelper.IsDashboardReport(this.BandedListDesigner.ReportItem))
            {
				Controls.Add( _pageBreakEditor );
				Controls.Add( _newPageEditor );
				Controls.Add( _checkboxIncludeGroupHeader );
				Controls.Add( _checkboxIncludeGroupFooter );
				Controls.Add( _typedValueRepeatGroupHeader );
				Controls.Add( _typedValueRepeatGroupFooter );
				Controls.Add( _typedValuePrintAtBottomFooter );
				Controls.Add( _preventOrphanedHeader );
				Controls.Add( _preventOrphanedFooter );
				Controls.Add( _typedValueNewSection );
				Controls.Add( _keepTogether );
			}
			else
			{
				Controls.Add( _checkboxIncludeGroupHeader );
				Controls.Add( _checkboxIncludeGroupFooter );
				Controls.Add( _typedValuePrintAtBottomFooter );
			}

			ComponentsToDispose.Add( new StackLayoutManager( this, ServiceProvider ) { Direction = StackLayoutDirection.Vertical } );

			// Every later change of the owner's selection rebinds the editors through UpdateUi.
			_owner.SelectedBandedListGroupChanged += OnSelectedBandedListGroupChanged;
		}

		/// <summary>
		/// ConfigureLayout adds controls that InitializeControls must already have created, and
		/// UpdateUi needs those controls bound, so this order must hold.
		/// </summary>
		private void InitializeComponent()
		{
			ConvfigureHandlers();
			InitializeControls();
			ConfigureLayout();
			UpdateUi();
		}

		private void OnSelectedBandedListGroupChanged( object sender, EventArgs e )
		{
			// Rebinds the editors first, then notifies the report item of the change.
			UpdateUi();
			BandedListComponent.UpdateCustomReportItemAndNotify();
		}

		private void OnRepeatGroupChanged( object sender, EventArgs e )
		{
			// One handler serves both repeat editors; it only raises a component change when the
			// sender is one of them.
			if( sender == _typedValueRepeatGroupHeader ||
				sender == _typedValueRepeatGroupFooter )
			{
				RaiseComponentChanged();
			}
		}

		private void PrintAtBottomChanged( object sender, EventArgs e )
		{
			if( sender == _typedValuePrintAtBottomFooter )
			{
				RaiseComponentChanged();
			}
		}

		private void OnIncludeGroupCheckedChanged( object sender, EventArgs e )
		{
			// UpdateUi sets these check boxes while _suspendEvents is true, so the toggle commands
			// only run on user edits and not on a rebind.
			if (_suspendEvents)
				return;

			if( sender == _checkboxIncludeGroupHeader )
			{
				int index = _owner.SelectedBandedListGroupIndex;
				// An index below zero means no group is selected, so there is no band to toggle.
				if( index < 0 )
					return;

				System.Collections.ICollection convertCommands;
				Properties.ExecuteCommand( ReportCommands.ToggleBandedListHeader, new int[] { index }, out convertCommands );

				// Rebinds so that the repeat, print-at-bottom and orphan editors become enabled or
				// disabled to match the band that now exists or has been removed.
				UpdateUi();
			}
			else if( sender == _checkboxIncludeGroupFooter )
			{
				int index = _owner.SelectedBandedListGroupIndex;
				if( index < 0 )
					return;

				System.Collections.ICollection convertCommands;
				Properties.ExecuteCommand( ReportCommands.ToggleBandedListFooter, new int[] { index }, out convertCommands );

				UpdateUi();
			}
		}

		private void KeepTogetherCheckedChanged( object sender, EventArgs e )
		{
			// No suspend check here, so when UpdateUi sets Checked from the group, this handler
			// only writes the same value back to the group.
			if( _activeGroup != null )
			{
				_activeGroup.KeepTogether = _keepTogether.Checked;
			}
		}

		private void PreventOrphanedHeaderChanged( object sender, EventArgs e )
		{
			if (_activeGroup != null)
			{
				_activeGroup.PreventOrphanedHeader = _preventOrphanedHeader.Checked;
			}
		}

		private void PreventOrphanedFooterChanged( object sender, EventArgs e )
		{
			if (_activeGroup != null)
			{
				_activeGroup.PreventOrphanedFooter = _preventOrphanedFooter.Checked;
			}
		}

		private void UpdateUi()
		{
			// Cached for the keep-together and orphan handlers, which write to this group
			// directly.
			_activeGroup = _owner.SelectedBandedListGroup;
		
			_suspendEvents = true;
			// The finally block clears _suspendEvents even when the early return or a binding
			// error leaves the block.
			try
			{
				bool active = _activeGroup != null;
				// Enables everything first; the header and footer branches below then disable the
				// editors whose band is missing.
				SetEnabledState(active);
			
				if( !active )
				{
					ClearControls();
					return;
				}

				// Page break location & new page.
				_pageBreakEditor.ComponentProperty = ComponentProperty.Create(_activeGroup.Group, "PageBreakLocation");
				_newPageEditor.ComponentProperty = ComponentProperty.Create(_activeGroup.Group, "NewPage");

				// Group header and footer
				_checkboxIncludeGroupHeader.Checked = _activeGroup.Header != null;
				_checkboxIncludeGroupFooter.Checked = _activeGroup.Footer != null;

				if (_activeGroup.Header != null)
				{
					_typedValueRepeatGroupHeader.Enabled = true;
					_typedValueRepeatGroupHeader.ComponentProperty = ComponentProperty.Create( _activeGroup.Header, "RepeatOnNewPage" );
					_preventOrphanedHeader.Enabled = true;						
				}
				else
				{
					// With no header, the repeat editor keeps its previous binding and is only
					// disabled.
					_typedValueRepeatGroupHeader.Enabled = false;
					_preventOrphanedHeader.Enabled = false;
				}

				if( _activeGroup.Footer != null )
				{
					_typedValueRepeatGroupFooter.Enabled = true;
					_typedValueRepeatGroupFooter.ComponentProperty = ComponentProperty.Create( _activeGroup.Footer, "RepeatOnNewPage" );

					_typedValuePrintAtBottomFooter.Enabled = true;
					_typedValuePrintAtBottomFooter.ComponentProperty = ComponentProperty.Create( _activeGroup.Footer, "PrintAtBottom" );
					_preventOrphanedFooter.Enabled = true;
				}
				else
				{
					_typedValueRepeatGroupFooter.Enabled = false;
					_typedValuePrintAtBottomFooter.Enabled = false;
					_preventOrphanedFooter.Enabled = false;
				}
		
				_typedValueNewSection.ComponentProperty = ComponentProperty.Create( _activeGroup.Group, "NewSection" );
				_keepTogether.Checked = _activeGroup.KeepTogether;
				_preventOrphanedHeader.Checked = _activeGroup.PreventOrphanedHeader;
				_preventOrphanedFooter.Checked = _activeGroup.PreventOrphanedFooter;
			}
			finally
			{
				_suspendEvents = false;
			}
		}

		private void SetEnabledState( bool active )
		{
			_pageBreakEditor.Enabled = active;
			_newPageEditor.Enabled = active;
			_typedValueRepeatGroupHeader.Enabled = active;
			_typedValueRepeatGroupFooter.Enabled = active;
			_typedValuePrintAtBottomFooter.Enabled = active;
			_checkboxIncludeGroupHeader.Enabled = active;
			_checkboxIncludeGroupFooter.Enabled = active;
			_typedValueNewSection.Enabled = active;
			_keepTogether.Enabled = active;
			_preventOrphanedHeader.Enabled = active;
			_preventOrphanedFooter.Enabled = active;
		}

		private void ClearControls()
		{
			// Binds the editors to new placeholder group and band objects built from
			// BandedListComponent, so they still have a target when no group is selected.
			_pageBreakEditor.ComponentProperty = ComponentProperty.Create( new GroupWrapper( BandedListComponent ), "PageBreakLocation" );
			_newPageEditor.ComponentProperty = ComponentProperty.Create( new GroupWrapper( BandedListComponent ), "NewPage" );
			_typedValueRepeatGroupHeader.ComponentProperty = ComponentProperty.Create( new HeaderFooterBand( BandType.HeaderBand, BandedListComponent ), "RepeatOnNewPage" );
			_typedValueRepeatGroupFooter.ComponentProperty = ComponentProperty.Create( new HeaderFooterBand( BandType.FooterBand, BandedListComponent ), "RepeatOnNewPage" );
			_typedValuePrintAtBottomFooter.ComponentProperty = ComponentProperty.Create( new HeaderFooterBand( BandType.FooterBand, BandedListComponent ), "PrintAtBottom" );
			_typedValueNewSection.ComponentProperty = ComponentProperty.Create( new GroupWrapper( BandedListComponent ), "NewSection" );

			_checkboxIncludeGroupHeader.Checked = false;
			_checkboxIncludeGroupFooter.Checked = false;
			_keepTogether.Checked = false;
			_preventOrphanedHeader.Checked = false;
			_preventOrphanedFooter.Checked = false;
		}

        private void OnOwnerSizeChanged(object sender, EventArgs e)
        {
            var panel = sender as BandedListGroupsPageBase;
            if (panel != null)
            {
                int indention = 20;
                // Subtracts the owner's margins, padding and indent, e.g. width 300 with margins
                // 3+3, padding 5+5 and indent 1×20 gives 300−6−10−20 = 264.
                this.Width = panel.Width - panel.Margin.Right - panel.Margin.Left - panel.Padding.Right - panel.Padding.Left - _controlIndentions * indention;
                Height = panel.Height - panel.Margin.Top - panel.Margin.Bottom - panel.Padding.Top - panel.Padding.Bottom - _controlIndentions * indention;
            }
        }
    }
}
