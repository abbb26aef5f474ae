/*
 * Notify takes a message, a PostAction callback, a duration defaulting to -1 and action text
 * defaulting to "OK".
 */
namespace TravelGuideApp.Utils
{
    public interface INotify
    {
        void Notify(string message, PostAction action, int duration = -1, string actionText = "OK");
    }
}
