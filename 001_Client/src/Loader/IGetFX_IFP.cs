/*
 * Contract that returns an FX cache element for an FX version id, given an IOnFXLoaded callback.
 */
namespace Client.Loader {

  public interface IGetFX_IFP {
    TFXCacheElement GetFX_IFP(int idFXVer, IOnFXLoaded onFXLoaded);
  }
}
