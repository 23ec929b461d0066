/*
 * Exposes a ComponentUpdate object to callers.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;

internal interface IComponentUpdateProvider
{
	ComponentUpdate ComponentUpdate { get; }
}
