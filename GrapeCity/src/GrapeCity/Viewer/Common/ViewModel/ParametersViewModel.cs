/*
 * Exposes the current report's parameters as a list of per-parameter view models, plus a command
 * that runs the report, and keeps both in step with the viewer model. Outside a design tool, the
 * constructor listens for a new report: it rebuilds the list, rebinds the command to that report's
 * Run and subscribes to the report's "Parameters" changes. It also listens for validity changes,
 * which re-raise IsValid and the command's can-execute state. Apply-parameters actions reach
 * UpdateParameters through the nested handler.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.Viewer.Common.ViewModel {
    public class ParametersViewModel : ActiveModel {

        private readonly ViewerModel _viewerModel;
        private readonly DoubleDelegateCommand _refreshCommand;
        private object _contextMenu;
        private string _text;

        public ParametersViewModel(ViewerModel model) {
            _viewerModel = model;
            _refreshCommand = new DoubleDelegateCommand();
            if (DesignToolState.NotInDesignTool) {
                _viewerModel
                    .Listen(m => m.Report, () => {
                        RefreshParameters();
                        _refreshCommand.Command = _viewerModel.Report.Run;
                        _refreshCommand.RaiseCanExecuteChanged();

                        if (model.Report is IParameterizedReport) {
                            model.Report.PropertyChanged += (o, args) => {
                                if (args.PropertyName == "Parameters") {
                                    RefreshParameters();
                                }
                            };
                        }
                    })
                    .Listen(m => m.Report, r => r.AllParametersValid, () => {
                        RaisePropertyChanged(() => IsValid);
                        _refreshCommand.RaiseCanExecuteChanged();
                    });

                _viewerModel.AddActionHandler(new ParameterActionHandler(UpdateParameters));
            }
            // Created before the listeners are registered, since the Listen callbacks read
            // _refreshCommand; a report already set gets its Run action here.
            if (_viewerModel.Report != null) {
                _refreshCommand.Command = _viewerModel.Report.Run;
            }
            // Runs even inside a design tool, so Params holds a list rather than null once
            // construction ends.
            RefreshParameters();
        }

        private void UpdateParameters(IEnumerable<IParameter> parameters) {
            // The values go into the viewer model first, and then each existing view model
            // refreshes from them; the list is not rebuilt here.
            _viewerModel.SetParameters(parameters);
            foreach(var parameter in Params) {
                parameter.UpdateInternal();
            }
        }

        public bool IsValid => _viewerModel.Report.AllParametersValid;

        private void RefreshParameters() {
            // A null report fails this type test, so it gets the empty list just as a report
            // without parameters does.
            if (_viewerModel.Report is IParameterizedReport parameterized) {
                Params = parameterized.Parameters.Select(parameter =>
                    new ParameterViewModel(parameter, _viewerModel)).ToList().AsReadOnly();
            } else {
                Params = new ParameterViewModel[0];
            }
            RaisePropertyChanged(() => Params);
            // The command's can-execute state depends on the report and its parameters, so it is
            // re-queried after every rebuild.
            _refreshCommand.RaiseCanExecuteChanged();
        }

        public IDelegateCommand RefreshReport => _refreshCommand;

        public IList<ParameterViewModel> Params { get; private set; }

        /// <summary>
        /// The report reloads its parameters before the view models are rebuilt from them; a report
        /// that is not parameterized still gets an empty list.
        /// </summary>
        public void Refresh() {
            if (_viewerModel.Report is IParameterizedReport report) {
                report.Refresh();
            }
            RefreshParameters();
        }

        public object ContextMenu {
            get { return _contextMenu; }
            set {
                _contextMenu = value;
                RaisePropertyChanged(() => ContextMenu);
            }
        }

        public string Text {
            get { return _text; }
            set {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        private class ParameterActionHandler: IActionHandler {
            public delegate void ParameterUpdateHandler(IEnumerable<IParameter> parameters);
            private readonly ParameterUpdateHandler _handler;

            /// <summary>
            /// Drillthrough actions are never handled here.
            /// </summary>
            public bool Drillthrough(DrillthroughAction action) => false;

            public ParameterActionHandler(ParameterUpdateHandler handler) {
                _handler = handler;
            }

            /// <summary>
            /// Returns false for every action, including an ApplyParametersAction it passed to the
            /// handler.
            /// </summary>
            public bool ProcessAction(IAction action) {
                if (action is ApplyParametersAction paramsAction) {
                    _handler?.Invoke(paramsAction.Parameters);
                }
                return false;
            }
        }
    }
}
