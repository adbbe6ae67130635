/*
 * Central table of server addresses and relative API paths, grouped by HTTP method and by backend
 * subsystem. Base hosts come either from Application.Current.Properties or from the *_DEFAULT
 * fallbacks built from PROTOCOL. The nested classes hold the paths that the view models pass to
 * ApiHandler.Instance.SendAsync. Paths containing {0}, {1} or {2} are composite-format templates
 * and need string.Format before use.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvdaRen.Settings
{
    internal static class WebSettings
    {
        /// <summary>
        /// Reads the Properties dictionary on every access. If the key was never stored, the
        /// indexer throws KeyNotFoundException, and a stored non-string value fails the cast.
        /// </summary>
        public static string WEB_URL => (string)Application.Current.Properties["WebServer"];
        /// <summary>
        /// Fallback host for WEB_URL, built from PROTOCOL.
        /// </summary>
        static public string WEB_URL_DEFAULT => PROTOCOL + "new.site.example";
        /// <summary>
        /// Follows the same lookup rules as WEB_URL, under the AppUpdateServer key.
        /// </summary>
        static public string APP_UPDATE_SERVER => (string)Application.Current.Properties["AppUpdateServer"];
        static public string APP_UPDATE_SERVER_DEFAULT => PROTOCOL + "app.new.site.example";
        /// <summary>
        /// Relative path with no host, so a caller must join it to an update server address.
        /// </summary>
        static public string APP_UPDATE_URL => "/app_updater/get_updates";
        static public string SEARCH_BASE_URL => PROTOCOL + "admin.search.example";
        /// <summary>
        /// Read by every *_DEFAULT property and by SEARCH_BASE_URL on each access, so all of them
        /// share this scheme.
        /// </summary>
        static public string PROTOCOL => "https://";

        /// <summary>
        /// The Rules path takes one format argument at {0}.
        /// </summary>
        public static Dictionary<MainSettings.FlatPageType, string> FlatPageUrls => new Dictionary<MainSettings.FlatPageType, string>()
        {
            { MainSettings.FlatPageType.Rules, "/api/site/flatpages/rules/{0}" }
        };

        #region GET
        /// <summary>
        /// The view models send these with HttpMethod.Get. For example, UserCredentialsViewModel
        /// uses USER_PROFILE_URL and GET_USER_BALANCE_URL, and WithdrawViewModel uses
        /// CASHIERS_LIST_URL.
        /// </summary>
        public static class GetMethodUrls
        {
            static public string USER_PROFILE_URL => "/api/user/profile"; //Авторизация по токену
            static public string CASHIERS_LIST_URL => "/api/payment/cashier_list";
            static public string OPERATIONS_HISTORY_URL => "/api/payment/history/payment-with-withdrawal"; //Без параметров (запрос операций)

            /// <summary>
            /// UserCredentialsViewModel reads the result token of this response into its balance
            /// and currency.
            /// </summary>
            static public string GET_USER_BALANCE_URL => "/api/user/balance";
            static public string GET_SITE_SETTINGS_URL => "/api/site/settings";
            //Получение списка игровых событий в линии
            static public string GET_LINE_EVENTS_COUNT_URL => "/api/remote/admin/api/line/{0}/count";
            //Получение списка игровых событий в лайве
            static public string GET_LIVE_EVENTS_COUNT_URL => "/api/remote/admin/api/live/{0}/count";

            //Получение полной информации по игре
            static public string GET_LINE_EXT_GAMES_URL => "/api/remote/admin/api/line/{0}/extgames/sport{1}/tourney{2}/";
            /// <summary>
            /// Has the same three placeholders as the line variant. {0} sits where
            /// LINE_ADDITIONAL_GAMES_URL has the literal en, {1} follows sport and {2} follows
            /// tourney.
            /// </summary>
            static public string GET_LIVE_EXT_GAMES_URL => "/api/remote/admin/api/live/{0}/extgames/sport{1}/tourney{2}/";
            //Поиск событий по ключевому слову (если поиск не нужен - строку пустую оставить)
            static public string SEARCH_LINE_EVENTS_URL => "/api/line/{0}/search/";
            /// <summary>
            /// Template with one placeholder and a trailing slash, like its line counterpart.
            /// </summary>
            static public string SEARCH_LIVE_EVENTS_URL => "/api/live/{0}/search/";
        }
        #endregion

        #region POST
        /// <summary>
        /// Paths sent with a request body. WithdrawViewModel posts a serialized WithdrawalModel to
        /// CREATE_WITHDRAWAL.
        /// </summary>
        public static class PostMethodUrls
        {
            static public string LOGIN_URL => "/api/user/login/phone"; //Запрос на авторизацию
            static public string CREATE_WITHDRAWAL => "/api/payment/withdrawal"; //Создание запроса на вывод
            static public string GET_CART_URL => "/api/remote/panel/getBetslip";
            static public string GET_LIMITATIONS_URL => "/api/remote/panel/GetLimitations";
            static public string ERASE_CART_URL => "/api/remote/panel/ClearBetslip";
            static public string REMOVE_FROM_CART_URL => "/api/remote/panel/RemoveFromBetslip";
            static public string CONFIRM_BET_URL => "/api/bet/place_taldeno";
            static public string ADD_TO_BETSLIP_URL => "/api/remote/panel/AddToBetslip";
            static public string REGISTER_URL => "/api/user/signup";
            static public string GET_USER_BETS_HISTORY => "/api/remote/panel/GetUserBets"; //Запрос на получение истории ставок (старый формат - с конвертированными данными)
            static public string GET_OLD_USER_BETS_HISTORY => "/api/dordanex/remote/GetUserBets"; //Запрос на получение истории ставок (старый формат - в чистом виде)
            static public string GET_OLD_BET_CONTENT => "/api/remote/panel/GetBetContent"; //Запрос на детализацию ставок на конкретное событие
            static public string GET_LATEST_APP => "/get_updates";
            static public string CANCEL_OPERATION_URL => "/api/payment/withdrawal/cancel";
        }
        #endregion

        #region PUT
        public static class PutMethodUrls
        {
            static public string CHANGE_PASSWORD_URL => "/api/user/password/change";
            static public string UPDATE_USER_INFO => "/api/user/profile/additional/update";
        }
        #endregion

        #region DordanexBetsSystem
        /// <summary>
        /// Paths into one remote API tree. Every template except LINE_ADDITIONAL_GAMES_URL has {0}
        /// in the segment right after line or live.
        /// </summary>
        public static class DordanexBetsSystemUrls
        {
            static public string SPORTS_ITEMS_URL => "/api/remote/admin/api/line/{0}/sports";
            static public string COUNTRIES_ITEMS_URL => "/api/remote/admin/api/line/{0}/countries/sport";
            static public string TOURNAMENTS_ITEMS_URL => "/api/remote/admin/api/line/{0}/tournaments/";
            static public string MATCHES_ITEMS_URL => "/api/remote/admin/api/line/{0}/events/";
            static public string FULL_LINE_EVENT_ITEM_URL => "/api/remote/admin/api/line/{0}/event/";
            static public string FULL_LIVE_EVENT_ITEM_URL => "/api/remote/admin/api/live/{0}/event/";

            /// <summary>
            /// Unlike the other templates in this group, it ends in fixed path segments instead of
            /// a trailing slash.
            /// </summary>
            static public string LIVE_URL => "/api/remote/admin/api/live/{0}/full/0/0";
            static public string LINE_ADDITIONAL_GAMES_URL => "/api/remote/admin/api/line/en/extgames/";
        }
        #endregion

        #region InbetSlotsSystem
        /// <summary>
        /// SlotsViewModel loads INBET_GAMES_LIST_URL. The two prefixes are path fragments, not
        /// complete endpoints.
        /// </summary>
        public static class InbetSlotsSystemUrls
        {
            static public string INBET_GAMES_LIST_URL => "/api/inbet/games/list";
            static public string INBET_GAME_PREFIX => "/inbet/media/";
            static public string INBET_IFRAME_PREFIX => "/slots/";
        }
        #endregion

        #region SlotsSystem
        public static class SlotsSystemUrls
        {
            static public string SLOTS_GAMES_LIST_URL => "/api/outcome/games/list";
            /// <summary>
            /// Image path template with two placeholders, {0} as a directory and {1} as the file
            /// name before .jpg.
            /// </summary>
            static public string SLOTS_GAME_PREFIX => "/images/_/_/app/src/shared/utills/img/{0}/{1}.jpg";
            static public string SLOTS_CREATE_SESSION => "/api/outcome/session/create";
        }
        #endregion
    }
}
