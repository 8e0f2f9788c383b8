namespace Player
{
	/// <summary>
	/// I on update.
	/// </summary>
	public interface IOnUpdate
	{
		/// <summary>
		/// Raises the updat event.
		/// </summary>
		void OnUpdate();
	}
}
