/*
 * Callback contract with a single method that takes a sound version id.
 */
namespace Client.Loader {

  public interface IOnSoundLoaded {
    void OnSoundLoaded(int idSoundVer);
  }

}
