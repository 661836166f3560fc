/*
 * Contract for adding string key-value pairs, reading one back by key, and clearing them all.
 */
namespace OOBHelper
{
    public interface IData
    {
        void addData(string key, string value);

        string getProfileAttributeValue(string key);

        void clearDictionary();
    }
}
