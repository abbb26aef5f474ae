/*
 * Acts as a button made from an Image inside a StackLayout. A tap raises Clicked and, when
 * Checkable is set, flips IsChecked, which swaps the image between Icon and IconChecked. The
 * configuration properties are write-only and feed the private fields that UpdateIcon reads.
 */
using Xamarin.Forms;

using System;
using System.Runtime.CompilerServices;

namespace TravelGuideApp.View
{
    class ImageButton : StackLayout
    {
        public event EventHandler<EventArgs> Clicked;

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(
                propertyName: "IsChecked",
                returnType: typeof(bool),
                declaringType: typeof(ImageButton),
                defaultValue: false);
        
        private readonly Image image;
        private bool checkable;
        private ImageSource icon;
        private ImageSource iconChecked;
        private double iconWidth;
        private double iconHeight;

        public ImageButton()
        {
            image = new Image { Aspect = Aspect.AspectFit };

            Children.Clear();
            Children.Add(image);

            var tap = new TapGestureRecognizer();
            // Clicked is raised before the toggle, so handlers see the previous IsChecked value.
            // Without Checkable the tap leaves IsChecked alone, and the owner must set it.
            tap.Tapped += (s,e) => 
            {
                Clicked?.Invoke(s, e);
                if (checkable)
                    IsChecked = !IsChecked;                   
            };

            // Clearing first leaves this tap as the only recognizer on the layout.
            GestureRecognizers.Clear();
            GestureRecognizers.Add(tap);
        }

        public bool Checkable
        {
            set { checkable = value; }
        }

        public ImageSource Icon
        {
            set { image.Source = icon = value; }
        }

        public ImageSource IconChecked
        {
            set { iconChecked = value; }
        }

        public double IconWidth
        {
            set { image.WidthRequest = iconWidth = value; }
        }

        public double IconHeight
        {
            set { image.HeightRequest = iconHeight = value; }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set 
            {
                // The icon is also updated by OnPropertyChanged. That path covers values set
                // through a binding or SetValue, which skip this setter.
                UpdateIcon(value);
                SetValue(IsCheckedProperty, value); 
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Reapplies the icon for the current IsChecked whenever the binding context changes.
            UpdateIcon(IsChecked);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "IsChecked":
                    UpdateIcon(IsChecked);
                    break;
            }
        }

        /// <summary>
        /// When checked without an IconChecked, or when unchecked, Icon is shown. If neither source
        /// has been set, the image keeps whatever it had.
        /// </summary>
        private void UpdateIcon(bool isChecked)
        {
            if (isChecked && iconChecked != null)
                image.Source = iconChecked;

            else if (icon != null)
                image.Source = icon;
        }
    }
}
