/*
 * Static lookup tables that turn numeric codes from the server into display text, colours and
 * images, plus the project name and the server currency code. Every dictionary is an
 * expression-bodied property, so each read builds a fresh dictionary and, for the text entries,
 * reads AppResources again at that moment.
 */
using EvdaRen.Helpers;
using EvdaRen.Resources;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace EvdaRen.Settings
{
    class MainSettings
    {
        /// <summary>
        /// A static auto-property, so it can be reassigned at run time. It starts with the literal
        /// shown.
        /// </summary>
        public static string ProjectName { get; set; } = "lanbeno";

        /// <summary>
        /// Used as the key of WebSettings.FlatPageUrls. Rules is the only member, so that
        /// dictionary has exactly one entry.
        /// </summary>
        public enum FlatPageType
        {
            Rules
        }

        /// <summary>
        /// Fallback currency code. UserCredentialsViewModel uses it when the balance response has a
        /// null result object.
        /// </summary>
        public static string ServerCurrency => "HTG";
        
        /// <summary>
        /// Bet type dictionary to covert int type to string
        /// </summary>
        public static Dictionary<short, string> BetTypes => new Dictionary<short, string>()
        {
            {1, AppResources.ordinary},
            {2, AppResources.express }
        };

        /// <summary>
        /// Withdrawal Type dictionary
        /// </summary>
        public static Dictionary<short, string> OperationTypes => new Dictionary<short, string>()
        {
            {0, AppResources.paymentType},
            {1, AppResources.withdrawType},
            {2, AppResources.inbetTransfer},
            {3, AppResources.refund}
        };
        /// <summary>
        /// Bet status dictionary to convert int status to string
        /// </summary>
        public static Dictionary<short, string> BetStatuses => new Dictionary<short, string>()
        {
            {0, AppResources.noResult},
            {1, AppResources.win},
            {2, AppResources.lose},
            {3, AppResources.oldBet},
            {4, AppResources.oldBet },
            {34, AppResources.oldBet }
        };

        /// <summary>
        /// Uses the same codes as BetStatuses: 1 is light green, 2 is red, and 0, 3, 4 and 34 are
        /// white. A code missing from the table makes the indexer throw KeyNotFoundException, so
        /// callers with unknown codes need TryGetValue.
        /// </summary>
        public static Dictionary<int, Color> BetStatusColors => new Dictionary<int, Color>()
        {
            {0, Color.White},
            {1, Color.LightGreen},
            {2, Color.Red},
            {3, Color.White},
            {4, Color.White},
            {34, Color.White}
        };

        /// <summary>
        /// Withdrawal Statuses dictionary
        /// </summary>
        public static Dictionary<short, string> OperationStatuses => new Dictionary<short, string>()
        {
            {0, AppResources.approved},
            {1, AppResources.pending},
            {2, AppResources.paid},
            {3, AppResources.blocked},
            {4, AppResources.cancelled}
        };

        /// <summary>
        /// Only codes 1 and 4 have a background. The images are embedded resources looked up in the
        /// assembly that defines ImageResourceExtension, and new ImageSource objects are created on
        /// every read.
        /// </summary>
        public static Dictionary<int, ImageSource> BetPlaceBackgrounds => new Dictionary<int, ImageSource>()
        {
            { 1, ImageSource.FromResource("EvdaRen.Assets.SportBackgrounds.football.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly) },
            { 4, ImageSource.FromResource("EvdaRen.Assets.SportBackgrounds.tennis.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly) }
        };
    }
}
