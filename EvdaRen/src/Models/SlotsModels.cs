/*
 * Models for game lists and sessions: an application dictionary keyed by string, a list of games
 * with a computed image URL, and a session ID with its URL.
 */
using System.Collections.Generic;

namespace EvdaRen.Models
{
    class InbetGameModel
    {
        public Dictionary<string, InbetGame> applications { get; set; }

        public class InbetGame
        {
            public string type { get; set; } = "";
            public string preview { get; set; } = "";
            public string source { get; set; } = "";
        }

    }

    class NewSlotsGameModel
    {
        public Game[] Games { get; set; }

        public class Game
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string SectionId { get; set; }
            /// <summary>
            /// Built on every read. WEB_URL and SLOTS_GAME_PREFIX are joined into one format
            /// string, with SectionId as {0} and Id as {1}.
            /// </summary>
            public string ImageUrl => 
                string.Format(Settings.WebSettings.WEB_URL + Settings.WebSettings.SlotsSystemUrls.SLOTS_GAME_PREFIX, SectionId, Id);
        }
    }

    class NewSlotsSessionModel
    {
        public string SessionId { get; set; }
        public string SessionUrl { get; set; }
    }
}
