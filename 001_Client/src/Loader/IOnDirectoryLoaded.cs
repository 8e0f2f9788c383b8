/*
 * Callback contract receiving directory id, page index and asset filter, passed to
 * GetDirectory_IFP.
 */
using Message.Directory;

namespace Client.Loader {

  public interface IOnDirectoryLoaded {
    void OnDirectoryLoaded(int idDirectory, int pageIndice, TAssetFilter assetFilter);
  }

}
