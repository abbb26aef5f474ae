/*
 * A stack layout that slides vertically between two offsets whenever its bindable IsDisplayed flag
 * changes, using the property-changed override to start the animation.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TravelGuideApp.View
{
    public class HideableContainer : StackLayout
    {
        /// <summary>
        /// Async void, so the 160 ms slide runs without callers waiting for it to finish.
        /// </summary>
        protected async void Show()
        {
            await this.TranslateTo(0, VisibleOffset, 160, Easing.SinOut); 
        }

        protected async void Hide()
        {
            await this.TranslateTo(0, HiddenOffset, 160, Easing.SinOut);
        }

        public static readonly BindableProperty IsDisplayedProperty = BindableProperty.Create("IsDisplayed", typeof(bool), typeof(HideableContainer), false, BindingMode.TwoWay);
        public bool IsDisplayed
        {
            get { return (bool) GetValue(IsDisplayedProperty); }
            set { SetValue(IsDisplayedProperty, value);}
        }

        public double HiddenOffset { get; set; }
        public double VisibleOffset { get; set; }
        

        /// <summary>
        /// Runs base handling first, then reacts only to IsDisplayed; the offsets are plain
        /// properties, so changing them moves nothing until the flag changes again.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "IsDisplayed")
            {
                if (IsDisplayed)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }
    }
}
