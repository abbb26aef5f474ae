/*
 * Tabbed page whose selected tab and the bindable PageIndex are kept in step both ways. A tab
 * switch by the user writes the tab's position into PageIndex, and setting PageIndex selects the
 * child at that position.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace TravelGuideApp.Page
{
    public class IndexedTabbedPage : TabbedPage
    {
		public IndexedTabbedPage()
        {
        }

        public static readonly BindableProperty PageIndexProperty =
            BindableProperty.Create(propertyName: "PageIndex",
                returnType: typeof(int),
                declaringType: typeof(IndexedTabbedPage),
                defaultValue: 0);

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

			// process possible switch of tabs to request last visited
            if (propertyName == "CurrentPage")
            {
                // The PageIndex != i guard avoids setting the same value again.
                for (var i = 0; i < Children.Count; i++)
                    if (Children[i] == CurrentPage && PageIndex != i)
                    {
                        // Writing PageIndex runs the branch below, which finds the page already
                        // current and leaves it, which ends the round trip.
                        PageIndex = i;
                        break;
                    }
            }

			// set a page
            if (propertyName == PageIndexProperty.PropertyName)
			{
                int index = 0;
                foreach (var item in Children)
                {
                    // The CurrentPage != item check keeps a set from triggering another
                    // CurrentPage change and a loop back into the block above.
                    if (PageIndex == index && item != null && CurrentPage != item)
                        CurrentPage = item;
                    index++;
                }
			}
        }
    }
}
