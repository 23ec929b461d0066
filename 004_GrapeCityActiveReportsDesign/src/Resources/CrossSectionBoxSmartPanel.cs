// Written for the build: the CrossSectionBox smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.CrossSectionBox holds its members; the ones that class lacks are added
// here in the generated form (strings from the names the pages read; the _16/_32 members are icons).
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class CrossSectionBoxSmartPanel : SmartPanels.CrossSectionBox {
    }
}
