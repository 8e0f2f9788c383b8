/*
 * Callback contract receiving an animation version id, passed to GetAnimationKeyList_IFP.
 */
namespace Client.Loader {

  public interface IOnAnimationLoaded {
    void OnAnimationLoaded(int idAnimationVer);
  }

}
