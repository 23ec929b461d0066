/*
 * Persists SessionSettings; Load returns nothing, so it fills the instance passed in.
 */
namespace GrapeCity.ActiveReports.Design.Advanced
{
  /// <exclude />
  public interface ISessionSettingsStorage
  {
    void Save(SessionSettings settings);
    void Load(SessionSettings settings);
  }
}
