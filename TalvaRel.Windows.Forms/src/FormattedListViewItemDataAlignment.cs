namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Horizontal alignment of a data cell in a <see cref="FormattedListView"/> row.
	/// </summary>
	public enum FormattedListViewItemDataAlignment
	{
		Left,
		Right
	}
}
