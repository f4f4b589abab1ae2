/*
 * Event data carrying a new item count, whether items were added, and optionally a current item
 * range.
 */
using System;

namespace RallaLix.Model.Collection
{
    public class LeafQueueChangedEventArgs:EventArgs
    {
        public int ItemsCount;
        public int CurrentItemFrom;
        public int CurrentItemTo;
        public Boolean IsAdded;
        public LeafQueueChangedEventArgs(int NewItemsCount, Boolean IsNewItemAdded)
        {
            ItemsCount = NewItemsCount;
            IsAdded = IsNewItemAdded;
        }
        /// <summary>
        /// Chains to the two-argument constructor for the count and flag; with that constructor
        /// alone, CurrentItemFrom and CurrentItemTo stay 0.
        /// </summary>
        public LeafQueueChangedEventArgs(int CurrentItemFrom, int CurrentItemTo, int NewItemsCount, Boolean IsNewItemAdded)
            : this(NewItemsCount, IsNewItemAdded)
        {
            this.CurrentItemFrom = CurrentItemFrom;
            this.CurrentItemTo = CurrentItemTo;

        }
        

    }
}
