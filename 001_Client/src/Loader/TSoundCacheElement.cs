/*
 * Cache entry for a sound addressed by a Uri; Init records whether it is MP3, and the directory
 * item is filled in later by OnMessageReceived.
 */
namespace Client.Loader {

	using Common.Base;
	using Common.World;
	using Common.Protocol;
	using Message.Sound;
	using Message.Interface;
	using Message.Directory;

public class TSoundCacheElement : TSuper, IOnMessageReceived {

	public readonly System.Uri Uri;

	private bool m_IsMP3;
	public bool IsMP3 {
		get {
			return m_IsMP3;
		}
	}

	private TMsgStructDirectoryItem m_MsgStructDirectoryItem;
	public TMsgStructDirectoryItem MsgStructDirectoryItem {
		get {
			return m_MsgStructDirectoryItem;
		}
	}

	/// <summary>
	/// The base entry carries no bytes and returns null; subclasses override it to supply data.
	/// </summary>
	public virtual byte []BinarySound {
		get {
			return null;
		}
	}

	public TSoundCacheElement (System.Uri uri) {
		this.Uri = uri;
	}

	public void Init (bool isMP3) {
		this.m_IsMP3 = isMP3;
	}

	public void OnMessageReceived (TMessage message) {
		// Any other message type is ignored and leaves the stored item unchanged.
		if (message is Message.Directory.TMessageGetAssetDetail) {
			m_MsgStructDirectoryItem = (message as TMessageGetAssetDetail).MsgStructDirectoryItem;
		}
	}
}

}
