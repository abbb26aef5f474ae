/*
 * Five page identifiers; MAIN is the default value 0.
 */
namespace TravelGuideApp
{
    public enum ActivePage { MAIN, DETAIL, PURCHASE, REVIEW, GALLERY }
}
