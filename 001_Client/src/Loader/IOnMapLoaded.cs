/*
 * Callback contract receiving a map version id, passed to GetMap_IFP.
 */
namespace Client.Loader {
  public interface IOnMapLoaded {
    void OnMapLoaded(int idMapVer);
  }
}
