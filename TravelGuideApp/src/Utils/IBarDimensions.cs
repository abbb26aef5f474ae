/*
 * Two bar heights, both returned as integers in dp.
 */
namespace TravelGuideApp.Utils
{
    public interface IBarDimensions
    {
        int GetSoftButtonsBarHeightInDp();

        int GetStatusBarHeightInDp();
    }
}
