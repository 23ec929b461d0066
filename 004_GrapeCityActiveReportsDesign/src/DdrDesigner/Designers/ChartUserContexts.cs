// The smart panel pages' user context identifiers under the name the chart, data set and banded list pages read
// (ChartUserContexts, declared in no file of the tree): Win.Internal's SmartPanelContexts holds every member they read.
global using ChartUserContexts = GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
