/*
 * Callback contract receiving an image version id, passed to GetImageDetail_IFP.
 */
namespace Client.Loader {

  public interface IOnImageDetailLoaded {
    void OnImageLoaded(int idImageVer);
  }
}
