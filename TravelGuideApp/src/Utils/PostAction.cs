/*
 * The parameterless callback type that INotify.Notify takes.
 */
namespace TravelGuideApp.Utils
{
    public delegate void PostAction();
}
