/*
 * Holds a fixed-size array of tray icons by integer id and lets one id be redirected to another.
 * The indexer records the requested id in CurrentId, then maps it through the Pair struct before
 * reading the array. SetPair and ResetPair change that mapping.
 */
using System;
using System.Drawing;

namespace RallaLix.Model.utils
{
	public class SysTrayIconContainer : IDisposable
	{
		protected System.Drawing.Icon[] Icons;

		public int CurrentId = -1;

		/// <summary>
		/// A new pair holds 0 and 0, which maps 0 to itself, so it acts as no redirection until Set
		/// is called.
		/// </summary>
		protected struct Pair
		{
			private int IdToChange;
			private int IdForChange;

			public int this[int id]
			{
				get
				{
					// E.g. after Set(2, 5), id 2 reads slot 5 and every other id reads its own
					// slot.
					if (IdToChange == id)
						return IdForChange;
					else
						return id;
				}
			}

			public int GetPairedItem()
			{
				return IdForChange;
			}

			public void Set(int idToChange, int idForChange)
			{
				IdToChange = idToChange;
				IdForChange = idForChange;
			}

			public void Reset()
			{
				IdToChange = -1;
				IdForChange = -1;
			}
		} //Pair

		protected Pair pair;

		//constructors

		public SysTrayIconContainer(int capacity)
		{
			Icons = new System.Drawing.Icon[capacity];
			this.CurrentId = -1;
		}

		public void AddIcon(Icon icon, int Id)
		{
			// An occupied slot is left unchanged, and an Id outside 0 to capacity-1 throws.
			if (Icons[Id] == null) Icons[Id] = icon;
		}

		public void Remove(int Id)
		{
			Icons[Id] = null;
		}

		public Icon this[int id]
		{
			get
			{
				CurrentId = id;
				// CurrentId keeps the requested id, not the redirected one.
				return Icons[pair[CurrentId]];
			}
		}

		public void SetPair(int idToChange, int idForChange)
		{
			pair.Set(idToChange, idForChange);
		}

		public void ResetPair()
		{
			pair.Reset();
		}

		public int GetPairedItem()
		{
			return pair.GetPairedItem();
		}

		public void Dispose()
		{
			// Only clears references; after this the indexer, AddIcon and Remove throw because
			// Icons is null.
			if (Icons != null)
				for (int i = 0; i < Icons.Length; i++)
					Icons[i] = null;
			Icons = null;
		}
	}
}
