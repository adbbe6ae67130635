// Stand-in for the betting site: its catalogue, read from data.json, and the JSON shapes of
// events, outcomes and search rows. Written from the app's callers in EvdaRen/src and API.md.
using System.Text.Json.Nodes;

record Coef(Event Ev, int Group, string GroupName, string Id, string Short, string Name, double Rate)
{
    public string Pointer => $"E{Ev.Id}-G{Group}-O{Id}";
    public string LongName => GroupName + ": " + Name;
    public object Json() => new
    {
        ID = Id, betNameLong = Name, ocGroupName = GroupName, ocGroupID = Group, rate = Rate,
        betslipInfoFull = new { big_bet_pointer = Pointer, eventId = Ev.Id }
    };
}

class Event
{
    public long Id, Start, Elapsed;
    public long? Main;
    public bool Live;
    public int Sport, Country, Tourney, Length = 1, Periods = 1;
    public string SportName = "", TourneyName = "", ExtName = "", PeriodName = "", Scores = "";
    public string[] Teams = [];
    public string[][] PScores = [];
    public string[]? Gym;
    public List<Coef> Coefs = [];
    public string Title => string.Join(" - ", Teams);

    // Live clock: the data file gives the seconds played at server start; it runs with the wall clock
    // and starts the match again after Length seconds.
    public long Time => Live ? (Elapsed + (long)(DateTime.UtcNow - Catalog.Started).TotalSeconds) % Length : 0;
    public string Period => Live ? (1 + Time * Periods / Length).ToString() : "";

    public object Json(bool full)
    {
        var pscores = new Dictionary<string, object>();
        for (int i = 0; i < PScores.Length; i++) pscores[(i + 1).ToString()] = new { SCORE_ONE = PScores[i][0], SCORE_TWO = PScores[i][1] };
        var j = new Dictionary<string, object?>
        {
            ["ID"] = Id, ["sportID"] = Sport, ["sportName"] = SportName, ["tourneyID"] = Tourney, ["tourneyName"] = TourneyName,
            ["eventDate"] = Start, ["time"] = Time, ["teams"] = Teams, ["scores"] = Scores, ["period"] = Period,
            ["period_name"] = Live ? PeriodName : "", ["pscores"] = pscores, ["actplayer"] = 0, ["opp1id"] = 0, ["opp2id"] = 0,
            ["sinfo"] = Array.Empty<object>(), ["dinfo"] = Array.Empty<string>(),
            ["coefs"] = Coefs.Where(c => c.Group == 1).Select(c => c.Json()),
        };
        if (Gym != null) j["gym"] = new { S1 = Gym[0], S2 = Gym[1] };
        if (full) j["coefGroups"] = Coefs.Select(c => c.Json());
        return j;
    }

    public object SearchRow() => new
    {
        ID = Id, START = Start, NAME = Title, LIGA_NAME = TourneyName, OPP1_ENG = Teams[0], OPP2_ENG = Teams[1],
        OPP1_RUS = "", OPP2_RUS = "", LIGA_ENG = TourneyName, LIGA_RUS = ""
    };

    public object ExtRow(int num) => new
    {
        ID = Id, MAIN_ID = Main, START = Start, NUM = num, LIGA_ID = Tourney, OPP1_NAME = Teams[0], OPP2_NAME = Teams[1],
        OPP1_RUS = "", OPP2_RUS = "", OPP1_ENG = Teams[0], OPP2_ENG = Teams[1], EXTENDET_NAME = ExtName
    };

    public bool Matches(string text) =>
        text.Length == 0 || Teams.Append(Title).Append(TourneyName).Any(s => s.Contains(text, StringComparison.OrdinalIgnoreCase));
}

static class Catalog
{
    public static readonly DateTime Started = DateTime.UtcNow;
    public static JsonNode Data = null!;
    public static string Dir = "";
    public static readonly List<Event> Events = [];
    public static readonly Dictionary<long, Event> ById = [];
    public static readonly Dictionary<string, Coef> Pointers = [];

    public static IEnumerable<Event> Mains(bool live) => Events.Where(e => e.Live == live && e.Main == null);
    public static Event? Find(long id, bool live) => ById.TryGetValue(id, out var e) && e.Live == live ? e : null;
    public static IEnumerable<Event> Ext(long main, bool live) => Events.Where(e => e.Main == main && e.Live == live);
    public static string Name(string list, long id) =>
        Data[list]!.AsArray().First(x => (long)x!["id"]! == id)!["name"]!.GetValue<string>();

    // The folder of data.json: the working folder, or the first parent of the build output holding it.
    public static void Load()
    {
        string? dir = Directory.GetCurrentDirectory();
        if (!File.Exists(Path.Combine(dir, "data.json")))
            for (dir = AppContext.BaseDirectory; dir != null && !File.Exists(Path.Combine(dir, "data.json"));)
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        Dir = dir ?? throw new FileNotFoundException("data.json");
        Data = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "data.json")))!;
        var markets = Data["markets"]!.AsArray().ToDictionary(m => (int)m!["group"]!);
        long now = new DateTimeOffset(Started).ToUnixTimeSeconds(), hour = now / 3600 * 3600;
        foreach (var live in new[] { false, true })
            foreach (var n in Data[live ? "live" : "line"]!.AsArray())
            {
                var e = new Event { Id = (long)n!["id"]!, Live = live, Main = (long?)n["main"], ExtName = (string?)n["name"] ?? "" };
                var main = e.Main is long m ? ById[m] : null;
                e.Tourney = main?.Tourney ?? (int)n["tourney"]!;
                var t = Data["tournaments"]!.AsArray().First(x => (int)x!["id"]! == e.Tourney)!;
                e.TourneyName = (string)t["name"]!;
                e.Country = (int)t["country"]!;
                e.Sport = (int)Data["countries"]!.AsArray().First(x => (int)x!["id"]! == e.Country)!["sport"]!;
                e.SportName = Name("sports", e.Sport);
                e.Teams = main?.Teams ?? n["teams"]!.AsArray().Select(x => (string)x!).ToArray();
                e.Start = main?.Start ?? ((long?)n["starts_in_hours"] is long h ? hour + 3600 * h : now - ((long?)n["elapsed"] ?? 0));
                if (main != null) { e.Elapsed = main.Elapsed; e.Length = main.Length; e.Periods = main.Periods; e.PeriodName = main.PeriodName; e.Scores = main.Scores; }
                e.Elapsed = (long?)n["elapsed"] ?? e.Elapsed;
                e.Length = (int?)n["length"] ?? e.Length;
                e.Periods = (int?)n["periods"] ?? e.Periods;
                e.PeriodName = (string?)n["period_name"] ?? e.PeriodName;
                e.Scores = (string?)n["scores"] ?? e.Scores;
                e.PScores = n["pscores"]?.AsArray().Select(p => p!.AsArray().Select(x => (string)x!).ToArray()).ToArray() ?? [];
                e.Gym = n["gym"]?.AsArray().Select(x => (string)x!).ToArray();
                foreach (var (group, odds) in n["odds"]!.AsObject())
                {
                    var mk = markets[int.Parse(group)]!;
                    var outs = mk["outcomes"]!.AsArray();
                    for (int i = 0; i < outs.Count; i++)
                        if (odds![i] is JsonNode r)
                        {
                            var o = outs[i]!.AsArray().Select(x => (string)x!).ToArray();
                            var c = new Coef(e, int.Parse(group), (string)mk["name"]!, o[0], o[1],
                                o[2].Replace("{1}", e.Teams[0]).Replace("{2}", e.Teams[1]), (double)r);
                            e.Coefs.Add(c);
                            Pointers.Add(c.Pointer, c);
                        }
                }
                if (!ById.TryAdd(e.Id, e)) throw new InvalidDataException($"event ID {e.Id} given twice");
                Events.Add(e);
            }
    }
}
