/*
 * Looks up user-facing strings by tag in one of two fixed tables, English or Russian. The table is
 * chosen on every call from the app-wide App.Lang setting. Get does the lookup and throws when
 * nothing is found. GetColor and GetInt call Get and read the text as a color or an integer:
 * GetColor turns any failure into black, and GetInt turns unparsable text into zero. The tables
 * are built once, when the class is first used, and are only read afterwards, so a language switch
 * just changes which table later calls use.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;

namespace GuidedToursApp.Data
{
    /// <summary>
    /// All members are static and both tables are private, so Get and its two wrappers are the only
    /// way to read the strings.
    /// </summary>
    public class VResources
    {
        /// <summary>
        /// English table. Keys are grouped by prefix (action_, dialog_, placeholder_, purchase_ and
        /// so on). Values such as download_progress or placeholder_duration hold a {0} slot, which
        /// Get returns unfilled. Month and weekday names are numbered from 1 (placeholder_month_1
        /// to _12, placeholder_weekday_1 to _7), so a key built from a zero-based index misses and
        /// makes Get throw. A repeated key in this initializer would make Dictionary.Add throw
        /// while the static field is set up, so the first use of the class would fail with a
        /// TypeInitializationException.
        /// </summary>
        private static Dictionary<string, string> dictionary = new Dictionary<string, string>
        {
            { "action_back", "Press back again to exit" }
          , { "action_book", "Make a reservation" }
          , { "action_bookmark", "Bookmarks" }
          , { "action_buy_ticket", "Buy ticket" }
          , { "action_feedback", "Leave us a review" }
          , { "action_language", "Изменить язык на русский" }
          , { "action_rate", "Rate" }
          , { "action_restore_purchases", "Restore purchases" }
          , { "action_restore_purchases_hint", "Allows you to restore previously purchased products in the application" }
          , { "action_settings", "Settings" }
          , { "action_show", "Show" }
          , { "action_show_all", "List" }
          , { "action_show_all_events", "Events" }
          , { "action_show_all_places", "Places" }
          , { "action_show_all_routes", "Routes" }
          , { "action_show_on_map", "Show on map" }
          , { "action_update_events", "Update events" }
          , { "action_download_map_offline", "Download offline map" }
          , { "dialog_events_updated", "Events have been updated" }
          , { "dialog_location_needed", "Shows your location on the map" }
          , { "dialog_map_download_ask", "Do you want to download offline map?" }
          , { "dialog_map_download_finished_title", "Offline map download has finished" }
          , { "dialog_no_bookmarks", "Bookmark list is empty" }
          , { "dialog_no_connection", "No internet connection available" }
          , { "dialog_no_places", "No places to show" }
          , { "dialog_unavailable", "Temporaly unavailable" }
          , { "settings_cancel", "Cancel" }
          , { "page_list", "List" }
          , { "page_map", "Map" }
          , { "dialog_response_title", "Leave us a review!" }
          , { "dialog_response_text", "If you like our app you can recommend it to others by leaving a review" }
          , { "dialog_response_action_1", "Give us 5 stars" }
          , { "dialog_response_action_2", "Have a problem" }
          , { "download_finished", "Download finished" }
          , { "download_map_offline", "To download offline map you need to enable internet connection and try again" }
          , { "download_progress", "Downloading {0}%. Please wait..." }
          , { "download_progress_indeterminate", "Downloading. Please wait..." }
          , { "main_title", "Tours" }
          , { "menu_group_slides", "Slides" }
          , { "menu_group_events", "Events" }
          , { "menu_group_routes", "Routes" }
          , { "permission_storage", "External storage access is required to write needed media content files" }
          , { "permission_storage_denied", "Access to external storage denied" }
          , { "permission_storage_granted", "Access to external storage granted, getting needed files" }
          , { "placeholder_back", "Back" }
          , { "placeholder_buy_ticket", "Book" }
          , { "placeholder_duration", "Duration {0}h" }
          , { "placeholder_event_count", "Events – {0}" }
          , { "placeholder_event_list", "All events – {0}" }
          , { "placeholder_from", "from " }
          , { "placeholder_guide", "Guide" }
          , { "placeholder_month_1", "Jan" }
          , { "placeholder_month_2", "Feb" }
          , { "placeholder_month_3", "Mar" }
          , { "placeholder_month_4", "Apr" }
          , { "placeholder_month_5", "May" }
          , { "placeholder_month_6", "Jun" }
          , { "placeholder_month_7", "Jul" }
          , { "placeholder_month_8", "Aug" }
          , { "placeholder_month_9", "Sep" }
          , { "placeholder_month_10", "Oct" }
          , { "placeholder_month_11", "Nov" }
          , { "placeholder_month_12", "Dec" }
          , { "placeholder_month_add_5", "mid-" }
          , { "placeholder_month_add_75", "late-" }
          , { "placeholder_ok", "OK" }
          , { "placeholder_price_free", "free" }
          , { "placeholder_read_less", "Read less" }
          , { "placeholder_read_more", "Read more" }
          , { "placeholder_schedule_closed", "closed {0}" }
          , { "placeholder_to", "to " }
          , { "placeholder_venue_list", "Venues" }
          , { "placeholder_weekday_1", "Mon" }
          , { "placeholder_weekday_2", "Tue" }
          , { "placeholder_weekday_3", "Wed" }
          , { "placeholder_weekday_4", "Thu" }
          , { "placeholder_weekday_5", "Fri" }
          , { "placeholder_weekday_6", "Sat" }
          , { "placeholder_weekday_7", "Sun" }
          , { "promo_app_title", "Istanbul Transport Map" }
          , { "promo_app_subtitle", "Metro, Tram, Bus" }
          , { "promo_app_text", "Offline mode" }
          , { "purchase_offline", "We are offline or can not connect, do not try to purchase" }
          , { "purchase_already_restored", "Item already purchased. Purchased restored" }
          , { "purchase_page_cancel", "NO, THANKS" }
          , { "purchase_page_title", "PREMIUM ACCESS" }
          , { "purchase_page_ft_no_ads", "No ads" }
          , { "purchase_page_ft_offline", "Ability to download offline map" }
          , { "purchase_page_ft_routes", "Routes from professional guide:" }
          , { "purchase_page_ft_scale", "Extended map scale" }
          , { "purchase_page_unlock", "UNLOCK" }
          , { "purchase_error", "Purchase error. Did not purchase" }
          , { "purchase_exception", "Error: NotHandledException" }
          , { "purchase_offline_verify", "We are offline or can not connect to verify purchase status" }
          , { "purchase_already", "Item already purchased. You may use fullfunctional application" }
          , { "purchase_please_purchase", "Item has not purchased yet. To use fullfunctional application please purchase" }
          , { "purchase_product_id", "net.selsalin.barcelona.en.offlinemap" }
          , { "rate_title", "Barcelona travel guide" }
        };

        /// <summary>
        /// Russian table, with the same key set as the English one, so any tag that resolves in one
        /// language also resolves in the other. The action_language entry in each table names the
        /// other language. purchase_product_id differs between the two tables, so a caller that
        /// reads it gets a product id that depends on the active language.
        /// </summary>
        private static Dictionary<string, string> dictionaryRU = new Dictionary<string, string>
        {
            { "action_back", "Нажмите еще раз для выхода из приложения" }
          , { "action_book", "Забронировать" }
          , { "action_bookmark", "Закладки" }
          , { "action_buy_ticket", "Купить билет" }
          , { "action_feedback", "Оцените наше приложение" }
          , { "action_language", "Change language to English" }
          , { "action_rate", "Оценить" }
          , { "action_restore_purchases", "Восстановить покупки" }
          , { "action_restore_purchases_hint", "Позволяет восстановить ранее приобретенные возможности в приложении" }
          , { "action_settings", "Настройки" }
          , { "action_show", "Показать" }
          , { "action_show_all", "Список" }
          , { "action_show_all_events", "События" }
          , { "action_show_all_places", "Места" }
          , { "action_show_all_routes", "Маршруты" }
          , { "action_show_on_map", "Показать на карте" }
          , { "action_update_events", "Обновить события" }
          , { "action_download_map_offline", "Загрузка оффлайн карты" }
          , { "dialog_events_updated", "События обновлены" }
          , { "dialog_location_needed", "Показывает ваше местоположение на карте" }
          , { "dialog_map_download_ask", "Выполнить загрузку офф-лайн карты?" }
          , { "dialog_map_download_finished_title", "Загрузка оффлайн карты завершена" }
          , { "dialog_no_bookmarks", "Список закладок пуст" }
          , { "dialog_no_connection", "Нет подключения к интернету" }
          , { "dialog_no_places", "Нет мест для отображения" }
          , { "dialog_unavailable", "Временно недоступно" }
          , { "settings_cancel", "Отмена" }
          , { "page_list", "Список" }
          , { "page_map", "Карта" }
          , { "dialog_response_title", "Оцените наше приложение!" }
          , { "dialog_response_text", "Если вам понравилось наше приложение, вы можете сказать спасибо, поставив приложению хорошую оценку" }
          , { "dialog_response_action_1", "Поставить 5 звёзд" }
          , { "dialog_response_action_2", "Есть проблема" }
          , { "download_finished", "Загрузка завершена" }
          , { "download_map_offline", "Чтобы загрузить офлайн-карту, вам необходимо подключиться к Интернету и попробовать снова" }
          , { "download_progress", "Загрузка необходимых файлов {0}% ..." }
          , { "download_progress_indeterminate", "Загрузка необходимых файлов..." }
          , { "main_title", "Экскурсии" }
          , { "menu_group_slides", "Слайды" }
          , { "menu_group_events", "События" }
          , { "menu_group_routes", "Маршруты" }
          , { "permission_storage", "Для записи необходимых файлов медиаконтента требуется доступ к внешнему хранилищу" }
          , { "permission_storage_denied", "Использование внешнего хранилища запрещено пользователем" }
          , { "permission_storage_granted", "Предоставлен доступ к внешнему хранилищу, осуществляется получение необходимых файлов" }
          , { "placeholder_back", "Назад" }
          , { "placeholder_buy_ticket", "Заказать" }
          , { "placeholder_duration", "Длительность {0}ч" }
          , { "placeholder_event_count", "Событий – {0}" }
          , { "placeholder_event_list", "Все события – {0}" }
          , { "placeholder_from", "от " }
          , { "placeholder_guide", "Гид" }
          , { "placeholder_month_1", "янв" }
          , { "placeholder_month_2", "фев" }
          , { "placeholder_month_3", "мар" }
          , { "placeholder_month_4", "апр" }
          , { "placeholder_month_5", "май" }
          , { "placeholder_month_6", "июн" }
          , { "placeholder_month_7", "июл" }
          , { "placeholder_month_8", "авг" }
          , { "placeholder_month_9", "сен" }
          , { "placeholder_month_10", "окт" }
          , { "placeholder_month_11", "ноя" }
          , { "placeholder_month_12", "дек" }
          , { "placeholder_month_add_5", "сер. " }
          , { "placeholder_month_add_75", "кон. " }
          , { "placeholder_ok", "OK" }
          , { "placeholder_price_free", "беспл." }
          , { "placeholder_read_less", "Свернуть" }
          , { "placeholder_read_more", "Читать далее" }
          , { "placeholder_schedule_closed", "закрыто {0}" }
          , { "placeholder_to", "до " }
          , { "placeholder_venue_list", "Места" }
          , { "placeholder_weekday_1", "ПН" }
          , { "placeholder_weekday_2", "ВТ" }
          , { "placeholder_weekday_3", "СР" }
          , { "placeholder_weekday_4", "ЧТ" }
          , { "placeholder_weekday_5", "ПТ" }
          , { "placeholder_weekday_6", "СБ" }
          , { "placeholder_weekday_7", "ВС" }
          , { "promo_app_title", "Схема транспорта в Стамбуле" }
          , { "promo_app_subtitle", "Метро, Трамвай, Автобус" }
          , { "promo_app_text", "Оффлайн" }
          , { "purchase_offline", "Ваш телефон находится оффлайн режиме или невозможно подключиться к серверу, выполнить покупку не получиться" }
          , { "purchase_already_restored", "Покупка была выполнена ранее, ограничения отключены" }
          , { "purchase_error", "Ошибка в процессе покупки. покупка не выполнена" }
          , { "purchase_exception", "Ошибка в коде приложения" }
          , { "purchase_offline_verify", "Невозможно проверить выполнена покупка ранее или нет" }
          , { "purchase_already", "Обновление успешно. Покупка была выполнена ранее, ограничения отключены" }
          , { "purchase_page_cancel", "НЕТ, СПАСИБО" }
          , { "purchase_page_title", "ПРЕМИУМ ДОСТУП" }
          , { "purchase_page_ft_no_ads", "Отключение рекламы" }
          , { "purchase_page_ft_offline", "Загрузка оффлайн карты" }
          , { "purchase_page_ft_routes", "Маршруты от профи-гида:" }
          , { "purchase_page_ft_scale", "Детальный масштаб карты" }
          , { "purchase_page_unlock", "РАЗБЛОКИРОВАТЬ" }
          , { "purchase_please_purchase", "Вы еще не выполняли покупку в этом приложении. Для отключения ограничений выполните покупку сейчас" }
          , { "purchase_product_id", "net.selsalin.barcelona.ru.offlinemap" }
          , { "rate_title", "Путеводитель по Барселоне" }
        };

        /// <summary>
        /// Returns the localized text for tag in the current language, or throws. For example, with
        /// App.Lang set to LANG_RU, Get('page_map') returns the Russian entry. Get('page_maps')
        /// finds nothing in either language and throws an Exception whose message names the tag.
        /// </summary>
        public static string Get(string tag)
        {
            // Starts as null, so a language value that matches neither LANG_RU nor LANG_EN
            // consults no table and falls through to the not-found exception below.
            var result = (string)null;
            // For a null tag, TryGetValue throws ArgumentNullException instead of reaching the
            // not-found exception below, as long as the language matches one of the two tables.
            if (TravelGuideApp.App.Lang == TravelGuideApp.App.LANG_RU)
                dictionaryRU.TryGetValue(tag, out result);
            // As in the branch above, a miss leaves result null, because TryGetValue writes the
            // default value when the key is absent.
            if (TravelGuideApp.App.Lang == TravelGuideApp.App.LANG_EN)
                dictionary.TryGetValue(tag, out result);
            // No table entry holds null, so null here means an unknown tag or an unsupported
            // language. Both cases raise the same general Exception; there is no fallback string.
            if (result == null)
                throw new Exception($"No string provided in VResources with tag '{tag}'");

            // Non-null here, since the check above rules null out.
            return result;
        }

        /// <summary>
        /// Reads a tag's value as a hex color. A stored value of 'A50044' becomes '#A50044', which
        /// parses to that opaque color. The '#' is added here, so stored values should carry only
        /// the digits.
        /// </summary>
        public static Color GetColor(string tag)
        {
            // Catches everything, including the missing-tag exception from Get, so an unknown tag
            // or unsupported language does not escape from this method.
            try
            {
                // Get runs inside the try, so its exception is absorbed along with any exception
                // from Color.FromHex.
                return Color.FromHex("#" + Get(tag));
            }
            catch
            {
                // Fallback for every caught exception: a missing tag or a parsing failure shows up
                // as black instead of stopping the caller.
                return Color.Black;
            }
        }

        /// <summary>
        /// Reads a tag's value as an integer. Unlike GetColor, it does not catch, so an unknown tag
        /// or unsupported language still throws from Get.
        /// </summary>
        public static int GetInt(string tag)
        {
            // The parse result is ignored. Text that is not an integer, such as 'Sep' from
            // placeholder_month_9, leaves result at 0, while '12' gives 12. A stored 0 and
            // unparsable text therefore look the same to callers.
            int.TryParse(Get(tag), out int result);
            return result;
        }
    }
}
