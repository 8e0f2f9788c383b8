namespace Controls
{
	/// <summary>
	/// E quantity style.
	/// </summary>
	public enum EQuantityStyle
	{
		/// <summary>
		/// None hides the quantity; WithPlus also adds a plus.
		/// </summary>
		None,
		Visible,
		WithPlus,
	}
}
