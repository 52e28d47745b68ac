using System;
using System.Collections;
using System.Windows.Forms;

namespace ZalsaVel.Windows.Controls
{
	/// <summary>
	/// Sorts the items of a ListView by the column whose header is clicked; a second click on the
	/// same column reverses the order. Columns past the sort types given sort as text.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		private readonly ListView _ListView;
		private readonly hitColumnHeaderCollection _Columns = new hitColumnHeaderCollection();
		private int _SortColumn = 0;
		private SortOrder _SortOrder = SortOrder.Ascending;

		/// <summary>
		/// Initializes a new instance of the ListViewColumnSorter class.
		/// </summary>
		/// <param name="listView">The list view to sort.</param>
		/// <param name="enabled">Whether the sorter is put on the list view at once.</param>
		/// <param name="sortTypes">The sort type of each column, from the first.</param>
		public ListViewColumnSorter(ListView listView, bool enabled, params SortColumnType[] sortTypes)
		{
			_ListView = listView;
			foreach (SortColumnType sortType in sortTypes)
				_Columns.Add(new hitColumnHeader(sortType));
			_ListView.ColumnClick += new ColumnClickEventHandler(ListView_ColumnClick);
			if (enabled)
				Enable();
		}

		/// <summary>
		/// Puts the sorter on the list view, so that ListView.Sort uses it.
		/// </summary>
		public void Enable()
		{
			_ListView.ListViewItemSorter = this;
		}

		/// <summary>
		/// Takes the sorter off the list view, e.g. while its items are refilled.
		/// </summary>
		public void Disable()
		{
			_ListView.ListViewItemSorter = null;
		}

		public int Compare(object x, object y)
		{
			SortColumnType sortType = (_SortColumn < _Columns.Count) ? _Columns[_SortColumn].SortType : SortColumnType.StringType;
			int result = 0;
			if (sortType == SortColumnType.StringType)
				result = String.Compare(ColumnText((ListViewItem)x), ColumnText((ListViewItem)y));
			return (_SortOrder == SortOrder.Descending) ? -result : result;
		}

		private string ColumnText(ListViewItem item)
		{
			return (_SortColumn < item.SubItems.Count) ? item.SubItems[_SortColumn].Text : "";
		}

		private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// A disabled sorter is off the list and leaves the order alone.
			if (_ListView.ListViewItemSorter != this)
				return;
			if (e.Column == _SortColumn)
			{
				_SortOrder = (_SortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
			}
			else
			{
				_SortColumn = e.Column;
				_SortOrder = SortOrder.Ascending;
			}
			_ListView.Sort();
		}
	}
}
