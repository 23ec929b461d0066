/*
 * Presents the viewer report's parameters as a list of ParameterViewModel items and exposes a
 * command that runs the report. The constructor ties everything to the ViewerModel. When its
 * Report changes, the list is rebuilt and the command is pointed at the new report's Run. Validity
 * changes are re-raised as IsValid, and ApplyParametersAction requests are routed to
 * UpdateParameters. Params is replaced as a whole, never edited in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.Viewer.Common.ViewModel
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ParametersViewModel : ActiveModel
	{
		private readonly ViewerModel _viewerModel;

		private readonly DoubleDelegateCommand _refreshCommand;

		private object _contextMenu;

		private string _text;
		public ParametersViewModel(ViewerModel model)
		{
			_viewerModel = model;
			_refreshCommand = new DoubleDelegateCommand();
			if (DesignModeDetector.NotInDesignTool)
			{
				// Runs on each Report change and attaches a PropertyChanged handler to every
				// parameterized report assigned, so a later "Parameters" notification rebuilds the
				// list.
				_viewerModel.Listen(m => m.Report, () =>
				{
					RefreshParameters();
					_refreshCommand.Command = _viewerModel.Report.Run;
					_refreshCommand.RaiseCanExecuteChanged();
					if (model.Report is IParameterizedReport)
					{
						model.Report.PropertyChanged += delegate(object _, PropertyChangedEventArgs args)
						{
							if (args.PropertyName == "Parameters")
							{
								RefreshParameters();
							}
						};
					}
				});
				_viewerModel.Listen(m => m.Report, r => r.AllParametersValid, delegate
				{
					RaisePropertyChanged(() => IsValid);
					_refreshCommand.RaiseCanExecuteChanged();
				});
				_viewerModel.AddActionHandler(new ApplyParametersActionHandler(UpdateParameters));
			}
			// This sits outside the design-tool check, so a report already present gets its Run
			// command even when no listeners are set up.
			if (_viewerModel.Report != null)
			{
				_refreshCommand.Command = _viewerModel.Report.Run;
			}
			RefreshParameters();
		}

		/// <summary>
		/// Pushes the applied values into the model, then has each existing item re-read its state
		/// rather than rebuilding the list.
		/// </summary>
		private void UpdateParameters(IEnumerable<IParameter> parameters)
		{
			_viewerModel.SetParameters(parameters);
			foreach (ParameterViewModel param in Params)
			{
				param.UpdateInternal();
			}
		}

		public bool IsValid => _viewerModel.Report.AllParametersValid;

		/// <summary>
		/// A null or non-parameterized report yields an empty list, so Params is never null once
		/// the constructor has run.
		/// </summary>
		private void RefreshParameters()
		{
			if (_viewerModel.Report is IParameterizedReport parameterizedReport)
			{
				Params = parameterizedReport.Parameters.Select((IReportParameter parameter) => new ParameterViewModel(parameter, _viewerModel)).ToList().AsReadOnly();
			}
			else
			{
				Params = new ParameterViewModel[0];
			}
			RaisePropertyChanged(() => Params);
			_refreshCommand.RaiseCanExecuteChanged();
		}

		public IDelegateCommand RefreshReport => _refreshCommand;

		public IList<ParameterViewModel> Params { get; private set; }


		public void Refresh()
		{
			if (_viewerModel.Report is IParameterizedReport parameterizedReport)
			{
				parameterizedReport.Refresh();
			}
			RefreshParameters();
		}

		public object ContextMenu
		{
			get
			{
				return _contextMenu;
			}
			set
			{
				_contextMenu = value;
				RaisePropertyChanged(() => ContextMenu);
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
				RaisePropertyChanged(() => Text);
			}
		}

		private class ApplyParametersActionHandler : IActionHandler
		{
			public delegate void ActionHandlerDelegate(IEnumerable<IParameter> parameters);

			private readonly ActionHandlerDelegate _handler;

			public bool Drillthrough(DrillthroughAction action)
			{
				return false;
			}

			public ApplyParametersActionHandler(ActionHandlerDelegate handler)
			{
				_handler = handler;
			}

			/// <summary>
			/// Returns false in every case, including after the parameters have been applied.
			/// </summary>
			public bool ProcessAction(IAction action)
			{
				if (action is ApplyParametersAction applyParametersAction)
				{
					_handler?.Invoke(applyParametersAction.Parameters);
				}
				return false;
			}
		}
	}

}
