/*
 * Keeps NetworkHelper items in a BaseCollection and can refuse repeated items on Add and Insert.
 * The repeat check is delegated to _Items.IndexOf, not to the ID-based IndexOf overloads declared
 * here. The ID, name and state lookups scan items in enumeration order, and the first match wins.
 * ToString and the ToArray overloads produce text views of the items.
 */
using System;
using System.Text;

using RallaLix.Model.Collection;
using System.Collections.Generic;

namespace RallaLix.UI.Utils.Collections {
	[ Serializable ]
	public class NetworkHelperCollection : BaseCollection<NetworkHelper> {
		/// <summary>
		/// Set to true by the parameterless constructor.
		/// </summary>
		private bool _AllowDuplicates;

		public NetworkHelperCollection() {
			_AllowDuplicates = true;
		}

		public NetworkHelperCollection(bool isAllowDuplicates) {
			_AllowDuplicates = isAllowDuplicates;
		}

		public override void Add( NetworkHelper obj ) {
			// When duplicates are disallowed, an item already present is skipped silently; no
			// exception is thrown.
			if ( !_AllowDuplicates && _Items.IndexOf( obj ) != -1 ) {
				return;
			}
			base.Add( obj );
		}

		public override void AddRange( ICollection<NetworkHelper> collection ) {
			// Each element goes through Add, so the duplicate rule also applies between elements
			// of the same range.
			foreach ( NetworkHelper obj in collection ) {
				Add( obj );
			}
		}

		public void AddRange( NetworkHelper[] obj ) {
			foreach ( NetworkHelper network in obj ) {
				Add( network );
			}
		}

		public override void Insert( int index, NetworkHelper obj ) {
			if ( !_AllowDuplicates && _Items.IndexOf( obj ) != -1 ) {
				return;
			}
			base.Insert( index, obj );
		}

        public int IndexOf(string Id)
        {
            int itemindex = 0;
            foreach (NetworkHelper item in this)
            {
                if (item.ID.Equals(Id))
                {
                    return itemindex;
                }
                itemindex++;
            }
            return -1;
        }

        public int IndexOf(NetworkHelper obj)
        {
            int itemIndex = 0;
            // Matches by ID, not by reference, so a different object with an equal ID is found.
            string Id = obj.ID;
            foreach (NetworkHelper item in this)
            {
                if (item.ID.Equals(Id))
                {
                    return itemIndex;
                }
                itemIndex++;
            }
            return -1;
        }

		public int Count( StateMember stMem ) {
			int stateCount = 0;
			foreach ( NetworkHelper item in this ) {
				if ( item.CurrentState == stMem ) {
					stateCount += 1;
				}
			}
			return stateCount;
		}

		/// <param name="index">It ID or index</param>
		public override NetworkHelper GetItem( object index ) {
			// An Int32 is treated as a position and passed to the base, while a String is compared
			// with each item's ID. So GetItem(2) and GetItem("2") can return different items, and
			// any other type, such as a long, returns null.
			if ( index is Int32 ) {
				return base.GetItem( index );
			}

			if ( index is String ) {
				foreach ( NetworkHelper obj in this ) {
                    if (obj.ID == index.ToString()) {
						return obj;
					}
				}
			}
			return null;
		}

		/// <param name="name">names of the network</param>
		public object GetItemByName( string name ) {
			// Returns the first item whose Name equals name exactly, typed as object.
			foreach ( NetworkHelper helper in this ) {
				if ( helper.Name == name ) {
					return helper;
				}
			}
			return null;
		}

		public override string ToString() {
			StringBuilder builder = new StringBuilder();
			foreach ( NetworkHelper network in this ) {
				builder.Append( "[" );
				builder.Append( network.ID );
				builder.Append( ":" );
				builder.Append( network.Name );
				builder.Append( "]" );
				builder.Append( "," );
			}
			// Drops the trailing comma; two items give "[a:x],[b:y]". With no items, the builder
			// is empty and stays empty.
			if ( builder.Length > 1 ) {
				builder.Length -= 1;
			}
			return builder.ToString();
		}

		public string[] ToArray() {
			List<string> items = new List<string>();
			foreach ( NetworkHelper obj in this ) {
				items.Add( obj.Name );
			}
			return items.ToArray();
		}

		/// <summary>
		/// Keeps names whose Visible flag equals the argument, so passing false lists the hidden
		/// networks.
		/// </summary>
		public string[] ToArray( bool visible ) {
			List<string> items = new List<string>();
			foreach ( NetworkHelper obj in this ) {
				if ( visible == obj.Visible ) {
					items.Add( obj.Name );
				}
			}
			return items.ToArray();
		}
	}
}
