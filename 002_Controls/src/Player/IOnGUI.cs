namespace Player
{
    /// <summary>
    /// I on GU.
    /// </summary>
    public interface IOnGUI
    {
        /// <summary>
        /// Raises the GU event.
        /// </summary>
        void OnGUI();
    }
}
