
namespace Loader
{
	/// <summary>
	/// Applies a texture 2D to a sprite.
	/// </summary>
	public interface IApplyTexture2D
	{
		/// <summary>
		/// Puts this texture on the given sprite.
		/// </summary>
		void ApplyTexture2D(Canvas.TUnitySprite unitySprite);
		UnityEngine.Texture2D GetTexture2D();
	}
}
