/*
 * Event data holding two public integers, a current item and an item count, for list scrolling.
 */
using System;

namespace Leaf.Controls.NotifyFrame
{
	public class NotifyListScrolledArgs : EventArgs
	{
		public int CurrentItem;
		public int ItemsCount;

		/// <summary>
		/// Leaves both fields at zero until a caller assigns them.
		/// </summary>
		public NotifyListScrolledArgs()
		{
		}

		public NotifyListScrolledArgs(int currentItem, int itemsCount)
		{
			CurrentItem = currentItem;
			ItemsCount = itemsCount;
		}
	}
}
