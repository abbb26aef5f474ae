/*
 * Carousel whose shown page follows a bindable integer, so a binding can choose a page by
 * position. Setting PageIndex walks Children and makes the child at that position current; an
 * index outside the list changes nothing. Swiping does not write back to PageIndex.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace TravelGuideApp.Page
{
    public class IndexedCarouselPage : CarouselPage
    {
		public IndexedCarouselPage()
        {
        }

        public static readonly BindableProperty PageIndexProperty =
            BindableProperty.Create(propertyName: "PageIndex",
                returnType: typeof(int),
                declaringType: typeof(IndexedCarouselPage),
                defaultValue: 0);

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == PageIndexProperty.PropertyName)
            {
                int index = 0;

                foreach (var item in Children)
                {
                    // Null children are skipped, so their slot leaves the current page as it was.
                    if (PageIndex == index && item != null)
                        this.CurrentPage = item;
                    index++;
                }
            }
        }
    }
}
