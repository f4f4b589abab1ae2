/*
 * Keeps values both in insertion order, for lookup by position, and in a hashtable, for lookup by
 * key; Put and Remove update both so the two views stay in step.
 */
using System.Collections;

namespace LeafPluginManager.p2p.Plugin
{
	public class OrderedMap 
	{

		private ArrayList list;
		private System.Collections.Hashtable map;

		public OrderedMap()
		{
			list = new ArrayList();
			map = new System.Collections.Hashtable();
		}

		public void Put(object key, object val)
		{
			list.Add(val);
			map.Add(key, val);
		}

		public int Count()
		{
			return list.Count;
		}

		public object Get(int i)
		{
			return list[i];
		}

		public object Get(object key)
		{
			return map[key];
		}
		
		public void Remove(object key)
		{
			object val = Get(key);
			if (val != null)
			{
				// ArrayList.Remove drops the first element equal to val, so later positions shift
				// down by one.
				list.Remove(val);
				map.Remove(key);
			}				
		}
	}
}
