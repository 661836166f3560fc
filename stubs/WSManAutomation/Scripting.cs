// Stand-in for the Scripting Runtime dictionary (COM, Scripting.Dictionary), which has no package
// and no COM here: keys and items in the order they were added.
using System.Collections.Specialized;

namespace Scripting
{
    public class DictionaryClass
    {
        private readonly OrderedDictionary entries = new OrderedDictionary();

        public int Count
        {
            get { return entries.Count; }
        }

        /// <summary>A key already present throws, as the COM dictionary does.</summary>
        public void Add(ref object Key, ref object Item)
        {
            entries.Add(Key, Item);
        }

        public object Keys()
        {
            var keys = new object[entries.Count];
            entries.Keys.CopyTo(keys, 0);
            return keys;
        }

        public object Items()
        {
            var items = new object[entries.Count];
            entries.Values.CopyTo(items, 0);
            return items;
        }

        public void RemoveAll()
        {
            entries.Clear();
        }
    }
}
