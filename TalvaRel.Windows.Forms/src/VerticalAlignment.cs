namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Vertical placement of an element, such as the logo in the form's header.
	/// </summary>
	public enum VerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}
}
