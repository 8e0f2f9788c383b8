/*
 * Callback contract receiving a unit type version id, passed to GetUnitType_IFP.
 */
namespace Client.Loader {
  public interface IOnUnitTypeLoaded {
    void OnUnitTypeLoaded(int idUnitTypeVer);
  }
}
