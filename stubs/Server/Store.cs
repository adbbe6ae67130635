// Stand-in for the betting site: the state it keeps in memory for the process's lifetime
// (users, cookie sessions, balances, carts, bets, payments, withdrawals, slot sessions) and the rules
// that change it. Written from the app's callers in EvdaRen/src and API.md.
using System.Security.Cryptography;

class Payment { public int Id; public double Value; public DateTime At; }
class Withdrawal { public int Id; public double Amount; public short Status; public bool Closed; public DateTime At; public string Purse = ""; }
class Bet { public int Id; public long Date; public double Stake, Coef; public List<(Coef C, string Score)> Picks = []; }

class User
{
    public int Id;
    public string Phone = "", Name = "", Currency = "", Address = "", Card = "", Doc = "";
    public byte[] Salt = [], Hash = [];
    public double Balance;
    public List<Coef> Cart = [];
    public List<Bet> Bets = [];
    public List<Payment> Payments = [];
    public List<Withdrawal> Withdrawals = [];
}

static class Store
{
    public static readonly object Gate = new();
    static readonly List<User> Users = [];
    static readonly Dictionary<string, User> Sessions = [];
    static readonly Dictionary<string, (User U, string Game)> Slots = [];
    static int last;
    static int Next() => ++last;
    public static double R(double x) => Math.Round(x, 2);
    public static double Limit(string kind, string end) => (double)Catalog.Data["limits"]![kind]![end]!;
    static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    static byte[] HashOf(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, 20000, HashAlgorithmName.SHA256, 32);

    // U2: a new user starts with the data file's balance, recorded as a closed payment.
    public static string? Register(string phone, string password, string name, string currency)
    {
        if (phone.Length != 8) return "The phone number must have 8 characters";
        if (password.Length == 0) return "The password is empty";
        if (name.Trim().Length == 0) return "The name is empty";
        lock (Gate)
        {
            if (Users.Any(u => u.Phone == phone)) return "This phone number is already registered";
            var u = new User { Id = Next(), Phone = phone, Name = name.Trim(), Currency = currency.Length > 0 ? currency : (string)Catalog.Data["currency"]! };
            SetPassword(u, password);
            double start = (double)Catalog.Data["initial_balance"]!;
            if (start > 0) { u.Balance = start; u.Payments.Add(new Payment { Id = Next(), Value = start, At = DateTime.UtcNow }); }
            Users.Add(u);
            return null;
        }
    }

    static void SetPassword(User u, string password) { u.Salt = RandomNumberGenerator.GetBytes(16); u.Hash = HashOf(password, u.Salt); }
    static bool Check(User u, string password) => CryptographicOperations.FixedTimeEquals(u.Hash, HashOf(password, u.Salt));

    // U1: a new session token on every login.
    public static string? Login(string phone, string password)
    {
        lock (Gate)
        {
            var u = Users.FirstOrDefault(x => x.Phone == phone);
            if (u == null || !Check(u, password)) return null;
            var t = Token();
            Sessions[t] = u;
            return t;
        }
    }

    public static void Logout(string? token) { lock (Gate) if (token != null) Sessions.Remove(token); }
    public static User? ByToken(string? token) { lock (Gate) return token != null && Sessions.TryGetValue(token, out var u) ? u : null; }

    public static bool ChangePassword(User u, string old, string now)
    {
        lock (Gate) { if (!Check(u, old)) return false; SetPassword(u, now); return true; }
    }

    // P2: the amount is taken at once and held by an open withdrawal (status 0).
    public static string? Withdraw(User u, double amount, string purse)
    {
        lock (Gate)
        {
            if (amount < Limit("withdrawal", "min") || amount > Limit("withdrawal", "max"))
                return $"The amount must be between {Limit("withdrawal", "min")} and {Limit("withdrawal", "max")}";
            if (amount > u.Balance) return "Insufficient funds";
            u.Balance = R(u.Balance - amount);
            u.Withdrawals.Add(new Withdrawal { Id = Next(), Amount = amount, At = DateTime.UtcNow, Purse = purse });
            return null;
        }
    }

    // P4: an open withdrawal of this user gets status 4, is closed, and its amount comes back.
    public static bool Cancel(User u, int id)
    {
        lock (Gate)
        {
            var w = u.Withdrawals.FirstOrDefault(x => x.Id == id && !x.Closed && x.Status == 0);
            if (w == null) return false;
            w.Status = 4; w.Closed = true;
            u.Balance = R(u.Balance + w.Amount);
            return true;
        }
    }

    // C2: one selection per event, a new one replaces the old.
    public static void AddToCart(User u, Coef c)
    {
        lock (Gate) { u.Cart.RemoveAll(x => x.Ev == c.Ev); u.Cart.Add(c); }
    }

    public static void RemoveFromCart(User u, string pointer) { lock (Gate) u.Cart.RemoveAll(x => x.Pointer == pointer); }
    public static void ClearCart(User u) { lock (Gate) u.Cart.Clear(); }

    // C5: returns the client's status code (0 placed, 501 funds, 602 refused, 603 started, 604 twice, 999 unknown).
    public static (int Status, Bet? Bet) Place(User u, string[] pointers, double stake)
    {
        lock (Gate)
        {
            if (pointers.Length == 0) return (602, null);
            var picks = new List<Coef>();
            foreach (var p in pointers)
                if (Catalog.Pointers.TryGetValue(p, out var c)) picks.Add(c); else return (999, null);
            if (picks.Select(c => c.Ev).Distinct().Count() < picks.Count) return (604, null);
            if (picks.Any(c => !c.Ev.Live && c.Ev.Start <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())) return (603, null);
            if (stake < Limit("bets", "min") || stake > Limit("bets", "max")) return (602, null);
            if (stake > u.Balance) return (501, null);
            var bet = new Bet
            {
                Id = Next(), Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Stake = stake,
                Coef = R(Math.Min(1000, picks.Aggregate(1.0, (a, c) => a * c.Rate))),
                Picks = picks.Select(c => (c, c.Ev.Live ? c.Ev.Scores : "")).ToList(),
            };
            u.Balance = R(u.Balance - stake);
            u.Bets.Add(bet);
            u.Cart.RemoveAll(picks.Contains);
            return (0, bet);
        }
    }

    // G3: the token in the game's address is the only key of a slot session.
    public static string NewSlotSession(User u, string game) { lock (Gate) { var t = Token(); Slots[t] = (u, game); return t; } }
    public static (User U, string Game)? SlotSession(string token) { lock (Gate) return Slots.TryGetValue(token, out var s) ? s : null; }
}
