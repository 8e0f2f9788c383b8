/*
 * Callback contract receiving an FX version id, passed to GetFX_IFP.
 */
namespace Client.Loader {

  public interface IOnFXLoaded {
    void OnFXLoaded(int idFXVer);
  }
}
