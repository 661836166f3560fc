/*
 * Holds one enumerated record as string key/value pairs in memory. addData fills it,
 * getProfileAttributeValue reads it back by key, and clearDictionary empties it for reuse.
 */
using System.EnterpriseServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Scripting;

namespace OOBHelper
{
    [ClassInterface(ClassInterfaceType.None)]
	public class Data : ServicedComponent, IData
	{
        private Dictionary<string, string> dataDictionary;

        public Data()
        {
            dataDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// A repeated key is kept by adding a counter suffix, so adding Name three times stores
        /// Name, Name_0 and Name_1; a null key makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public void addData(string key, string value)
        {
            int suffix=0;
            string newKey = key;
            while (dataDictionary.ContainsKey(newKey))
            {
                newKey = key + "_" + suffix++;
            }

            dataDictionary.Add(newKey, value);
        }

        public string getProfileAttributeValue(string key)
        {
            // A missing key yields the string NA, never null, so callers can print the result
            // directly.
            string retValue = "NA";

            if (dataDictionary.ContainsKey(key))
            {
                retValue = dataDictionary[key];
            }

            return retValue;
        }

        public void clearDictionary()
        {
            if (dataDictionary.Count > 0)
            {
                dataDictionary.Clear();
            }
        }		
	}
}
