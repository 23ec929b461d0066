/*
 * View model for one button on the wizard page where the user picks a kind of data region. Its
 * settings come from a DataRegionWizardOption at construction, and Caption, Description and Image
 * pick the matching resources for the region type. The Select command lets the owner clear the
 * other buttons through the resetSelection callback, marks this one selected and asks the optional
 * Next command to re-check whether it can run, so choosing a region can unlock the next step.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{

	internal class SelectDataRegionButtonViewModel: ActiveModel
	{
		private bool _selected;

		/// <summary>
		/// Supplied by the owner, which knows all sibling buttons; it is called with this button so
		/// it can deselect the rest.
		/// </summary>
		private readonly Action<SelectDataRegionButtonViewModel> _resetSelection;

		public SelectDataRegionButtonViewModel(DataRegionWizardOption option, Action<SelectDataRegionButtonViewModel> resetSelection, IDelegateCommand nextCommnd = null)
		{
			_resetSelection = resetSelection;
			DataRegionType = option.RegionType;
			Enabled = option.Enabled;
			Hint = option.Hint;
			Next = nextCommnd;
			InitCommand();
		}

		private void InitCommand()
		{
			Select = new DelegateCommand(() =>
			{
				// Clearing the siblings first means this button's change to true is the last
				// selection change raised.
				_resetSelection(this);
				Selected = true;
				Next?.RaiseCanExecuteChanged();
			}, () => Enabled);
		}

		public string Caption
		{
			get
			{
				switch (DataRegionType)
				{
					case DataRegionType.Table: return DataBindingWizardResources.TableDataRegionSelectCaption;
					case DataRegionType.Tablix: return DataBindingWizardResources.TablixDataRegionSelectCaption;
					case DataRegionType.Chart: return DataBindingWizardResources.ChartDataRegionSelectCaption;
					case DataRegionType.AIBased: return DataBindingWizardResources.AIDataRegionsSelectCaption;
					case DataRegionType.CacheAIBased: return DataBindingWizardResources.CacheAIDataRegionsSelectCaption;
					// Any region type outside these five makes Caption, Description and Image all
					// throw.
					default: throw new AggregateException("DataRegionType");
				}
			}
		}

		public string Description
		{
			get
			{
				switch (DataRegionType)
				{
					case DataRegionType.Table: return DataBindingWizardResources.TableDataRegionDescription;
					case DataRegionType.Tablix: return DataBindingWizardResources.TablixDataRegionDescription;
					case DataRegionType.Chart: return DataBindingWizardResources.ChartDataRegionDescription;
					case DataRegionType.AIBased: return DataBindingWizardResources.AIDataRegionsSelectDescription;
					case DataRegionType.CacheAIBased: return DataBindingWizardResources.CacheAIDataRegionsSelectDescription;
					default: throw new AggregateException("DataRegionType");
				}
			}
		}

		public Image Image
		{
			get
			{
				switch (DataRegionType)
				{
					case DataRegionType.Table: return DataBindingWizardResources.Table;
					case DataRegionType.Tablix: return DataBindingWizardResources.Tablix;
					case DataRegionType.Chart: return DataBindingWizardResources.Chart;
					case DataRegionType.AIBased: return DataBindingWizardResources.AIBased;
					case DataRegionType.CacheAIBased: return DataBindingWizardResources.FromSavedAI32;
					default: throw new AggregateException("DataRegionType");
				}
			}
		}

		public DataRegionType DataRegionType { get; }
		public bool Selected
		{
			get { return _selected; }
			set { SetProperty(() => Selected, ref _selected, value); }
		}
		public bool Enabled { get; }
		public WizardButtonHint? Hint { get; }
		public IDelegateCommand Select { get; private set; }
		public IDelegateCommand Next { get; set; }
	}
}
