// Written for the build: the designer form's resource class under the name the Design.Advanced files read it by
// (GrapeCity.ActiveReports.Design.Resources.AdvancedResources, declared in no file of the tree): 078's
// Advanced.Win.Resources.AdvancedResources holds every member they read.
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class AdvancedResources : GrapeCity.ActiveReports.Advanced.Win.Resources.AdvancedResources {
    }
}
