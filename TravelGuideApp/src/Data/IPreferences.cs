/*
 * Typed get and set pairs for named settings. Database reads and writes its version through GetInt
 * and SetInt.
 */
namespace TravelGuideApp.Data
{
    public interface IPreferences
    {
        string GetString(string name, string defaultValue = null);

        void SetString(string name, string value);


        bool GetBool(string name, bool defaultValue = false);

        void SetBool(string name, bool value);


        int GetInt(string name, int defaultValue = 0);

        void SetInt(string name, int value);


        long GetLong(string name, long defaultValue = 0);

        void SetLong(string name, long value);
    }
}
