namespace ZalsaVel.Windows.Controls
{
	/// <summary>
	/// How the values of a list view column are compared when the column is sorted.
	/// </summary>
	public enum SortColumnType
	{
		/// <summary>
		/// The values are compared as text.
		/// </summary>
		StringType
	}
}
