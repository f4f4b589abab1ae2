/*
 * Sorts ListView rows by the text of one subitem column. The base comparer uses culture-sensitive
 * String.Compare on that text, and the file-name variant compares only the file extensions parsed
 * from it. SortOrder.Descending negates the result, while Ascending and None both keep it.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;


namespace RallaLix.Model.utils.UI
{
	public class ListViewItemComparer: IComparer  
	{
		#region FIELDS
		protected int ColumnToSort;

		protected SortOrder OrderOfSort;

		#endregion

		#region CONSTRUCTORS

		public ListViewItemComparer() 
		{
			ColumnToSort = 0;
			OrderOfSort = SortOrder.None;
		}
		public ListViewItemComparer(int column): this() 
		{
			ColumnToSort = column;
		}
		public ListViewItemComparer(int column, SortOrder sortOrder): this(column) 
		{
			OrderOfSort = sortOrder;
		}

		#endregion

		#region PROPERTIES

		public int SortColumn 
		{
			set 
			{
				ColumnToSort = value;
			}
			get 
			{
				return ColumnToSort;
			}
		}

		public SortOrder Order 
		{
			set 
			{
				OrderOfSort = value;
			}
			get 
			{
				return OrderOfSort;
			}
		}
   
		public virtual int Compare(Object x, Object y) 
		{
			ListViewItem lx = (ListViewItem) x;
			ListViewItem ly = (ListViewItem) y;

			// A column index past either row's subitems throws ArgumentOutOfRangeException.
			int result = String.Compare(lx.SubItems[ColumnToSort].Text, ly.SubItems[ColumnToSort].Text);

			if (OrderOfSort == SortOrder.Ascending)
				return result;
			else if (OrderOfSort == SortOrder.Descending)
        return -result;
			// Reached for SortOrder.None, which sorts the same as Ascending.
			return result;
		}
		#endregion
	}//END OF ListViewItemComparer


	public class ListViewItemComparerForFileName : ListViewItemComparer
	{
		#region CONSTRUCTORS

		public ListViewItemComparerForFileName(){}
		public ListViewItemComparerForFileName(int column) :base(column){}
		public ListViewItemComparerForFileName(int column, SortOrder sortOrder) :base(column, sortOrder){}
		
		#endregion

		#region METHODS

		public override int Compare(Object x, Object y) 
		{

			ListViewItem lx = (ListViewItem) x;
			ListViewItem ly = (ListViewItem) y;

			// FileInfo reads the text as a path, so text that is not a valid path throws. The
			// extension includes the dot, e.g. "a.txt" gives ".txt", and rows with equal
			// extensions compare as 0 whatever their names.
			FileInfo fiX = new FileInfo(((ListViewItem) x).SubItems[ColumnToSort].Text);
			FileInfo fiY = new FileInfo(((ListViewItem) y).SubItems[ColumnToSort].Text);

			int result = String.Compare(fiX.Extension, fiY.Extension);

			if (OrderOfSort == SortOrder.Ascending) 
				return result;
			else if (OrderOfSort == SortOrder.Descending)
        return -result;
			return result;
		}
		#endregion
	}
}
