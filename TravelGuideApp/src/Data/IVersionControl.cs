/*
 * Declares a getter and a setter for an integer database version.
 */
namespace TravelGuideApp.Data
{
    public interface IVersionControl
    {
        int GetDatabaseVersion();

        void SetDatabaseVersion(int version);
    }
}
