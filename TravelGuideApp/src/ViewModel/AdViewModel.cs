/*
 * Exposes promo texts and a platform-chosen store link for binding, plus a command that hands its
 * string to IUtils.RateApp.
 */
using System.Runtime.CompilerServices;
using TravelGuideApp.Ads;
using TravelGuideApp.Utils;
using Xamarin.Forms;

namespace TravelGuideApp.ViewModel
{
    public class AdViewModel
    {
        Command promoCommand;

        /// <summary>
        /// Each label is looked up by key on every read, not cached.
        /// </summary>
        public string LabelPromoAppTitle { get { return GuidedToursApp.Data.VResources.Get("promo_app_title"); } }

        public string LabelPromoAppSubTitle { get { return GuidedToursApp.Data.VResources.Get("promo_app_subtitle"); } }

        public string LabelPromoAppText { get { return GuidedToursApp.Data.VResources.Get("promo_app_text"); } }

        /// <summary>
        /// Any platform other than iOS gets the Android link.
        /// </summary>
        public string LabelPromoAppURL { get { return Device.RuntimePlatform == Device.iOS ? AdProperties.PROMO_APP_IOS_URL : AdProperties.PROMO_APP_DROID_URL; } }

        /// <summary>
        /// Built on first read and cached, so every read returns the same instance.
        /// </summary>
        public Command PromoCommand => promoCommand ?? (promoCommand = new Command<string>((s) => { DependencyService.Get<IUtils>().RateApp(s); }));
    }
}
