namespace Canvas
{
	/// <summary>
	/// Shader type.
	/// </summary>
	public enum EShaderType
	{
		/// <summary>
		/// Background, unit and effects layers.
		/// </summary>
		Background,
		Unit,
		FX,
	}
}
