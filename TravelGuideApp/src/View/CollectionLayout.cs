/*
 * Renders a bindable list as stacked child views. Whenever Items is assigned, the children are
 * rebuilt from ItemTemplate, with each item as its view's BindingContext. A tap on a child runs
 * Command with the matching item. The link between a tapped view and its item is positional, so it
 * depends on children being added in the same order as Items.
 */
using Xamarin.Forms;

using System.Collections;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace TravelGuideApp.View
{
    class CollectionLayout : StackLayout
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(
                propertyName: "Command",
                returnType: typeof(ICommand),
                declaringType: typeof(CollectionLayout),
                propertyChanged: null,
                defaultValue: null);

        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(
                propertyName: "Items",
                returnType: typeof(IList),
                declaringType: typeof(CollectionLayout),
                propertyChanged: null,
                defaultValue: null);
            
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(
                propertyName: "ItemTemplate",
                returnType: typeof(DataTemplate),
                declaringType: typeof(CollectionLayout),
                propertyChanged: null,
                defaultValue: null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IList Items
        {
            get { return (IList)GetValue(ItemsProperty); }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }


        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }



        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only assigning a new Items value triggers a rebuild. Adding to or removing from the
            // list it already holds raises no property change here, and changing Command or
            // ItemTemplate alone leaves the existing children as they are.
            if (propertyName == "Items")
                ItemsProperyChanged();
        }


        private void ItemsProperyChanged()
        {
            // The layout is hidden by default so a null or empty list collapses it. It becomes
            // visible only when Items holds at least one element.
            IsVisible = false; 


            Children.Clear();
            // One recognizer is shared by every child. ItemTapped tells the children apart through
            // the sender, which is the tapped view.
            var gestureReconizer = new TapGestureRecognizer();
            gestureReconizer.Tapped += ItemTapped;

            if (Items != null)
            {
                if (Items.Count > 0)
                    IsVisible = true;

                foreach (var item in Items)
                {
                    // The first item that isn't a Model.IRelated ends the rebuild, so views are
                    // added only for the items before it.
                    if (!(item is Model.IRelated))
                        return;

                    var view = ItemTemplate.CreateContent() as Xamarin.Forms.View;

                    // A template whose content isn't a View adds no child, which shifts the
                    // positions of later children relative to Items.
                    if (view != null)
                    {
                        view.BindingContext = item;
                        view.GestureRecognizers.Add(gestureReconizer);
                        Children.Add(view);
                    }
                }
            }
        }

        private void ItemTapped(object sender, System.EventArgs e)
        {
            // Any exception raised by the lookup or by the command is caught and discarded, so a
            // failed tap does nothing visible.
            try
            {
                var index = 0;
                // The tapped view's position among Children is used as the index into Items, so a
                // tap on the third child runs Command with Items[2]. The Count comparison keeps
                // that index below the list's length.
                if (Items.Count > (index = Children.IndexOf(sender as Xamarin.Forms.View)))
                {
                    var item = Items[index];
                    if (Command != null && Command.CanExecute(item))
                        Command.Execute(item);
                }
            }
            catch
            {

            }
        }
    }
}
