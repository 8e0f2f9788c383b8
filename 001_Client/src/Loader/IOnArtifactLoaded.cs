/*
 * Callback contract receiving an artifact id, passed to GetArtifact_IFP.
 */
namespace Client.Loader {

  public interface IOnArtifactLoaded {
    void OnArtifactLoaded(int idArtifact);
  }

}
