namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// How the gradient of the form's header line runs.
	/// </summary>
	public enum GradientStyle
	{
		/// <summary>
		/// A solid line, no gradient.
		/// </summary>
		None,
		/// <summary>
		/// From the line colour to a darker shade of it.
		/// </summary>
		LightToDark,
		/// <summary>
		/// From the line colour to a lighter shade of it.
		/// </summary>
		DarkToLight
	}
}
