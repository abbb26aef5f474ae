/*
 * A parameterless void delegate; it has the same signature as PostAction but is a separate type.
 */
namespace TravelGuideApp.Utils
{
    public delegate void Del();
}
