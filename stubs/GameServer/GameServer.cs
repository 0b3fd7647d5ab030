// Stand-in for the game's own HTTP server (its backend), which can't be had: a small server on
// 127.0.0.1 that serves the game's data files (game.json, descriptions.json) and keeps players in
// memory, answering the endpoints the game's BackendWrapper calls in the shapes its Http* classes
// read. Written from the game's calls. Payments can't be had here: purchases always answer unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class GameServer
{
	public const string EmptyWeapon = "57a7129b4c3bbe3c24f539e7";
	public const string EmptySubsystem = "57a712bf4c3bbe3c24f539e8";
	public const string EmptyShip = "57bd489b595141bc305cf5a7";

	static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };

	/// Settings, each also a command-line option of the same name (--port 8080 …).
	public class Settings
	{
		public int port = 8080;
		public string data = Path.Combine(AppContext.BaseDirectory, "Data");
		/// The version header the game must send (the game's Application.version).
		public string version = "1.0";
		/// The key of the verification-token, as the game's HttpAuth uses it.
		public string verifyKey = "YOUR_VERIFY_KEY";
		/// The key of the sign-in stand-in's auth codes (its PLAYGAMES_AUTH_KEY).
		public string authKey = "local-auth-key";
		public double startCredits = 150000;
		public double startCrystallit = 100;
		public double sellTax = 0.3;
		public int shipSlotMaxCount = 5;
	}

	public class Character
	{
		public string _id, currentShipSetId, name, userId, premiumDate = "";
		public double sellTax, crystallit, credits, exp;
		public int shipSlotMaxCount;
		public bool premium;
	}

	public class Statistic
	{
		public string _id, characterId;
		public int deaths, kills, loses, wins, battles;
	}

	public class Shipset
	{
		public string _id, shipId, name, characterId;
		public string[] weapons, subsystems;
		public bool active;
	}

	public class Battle
	{
		public string _id, characterId, date;
		public bool bonus, win;
		public int credits, exp, deaths, kills;
	}

	public class Transaction
	{
		public string _id, product, productType, currencyId, characterId, date;
		public double balance, value;
	}

	public class Player
	{
		public Character character;
		public Statistic statistic;
		public List<Shipset> shipsets = new List<Shipset>();
		public List<Battle> battles = new List<Battle>();
		public List<Transaction> transactions = new List<Transaction>();
		public string accessToken;
	}

	readonly Settings m_settings;
	readonly Dictionary<string, JsonObject> m_items = new Dictionary<string, JsonObject>();
	readonly string m_descriptions;
	readonly string m_game;
	readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
	readonly object m_lock = new object();
	WebApplication m_app;

	public int port { get; private set; }
	/// What was sent to the support address: each field's text, and each file's bytes by its name.
	public readonly List<Dictionary<string, byte[]>> supports = new List<Dictionary<string, byte[]>>();
	/// Each push of battle results, as the battles it held.
	public readonly List<Battle[]> pushedBattles = new List<Battle[]>();

	public GameServer(Settings settings)
	{
		m_settings = settings;
		m_descriptions = File.ReadAllText(Path.Combine(settings.data, "descriptions.json"));
		m_game = File.ReadAllText(Path.Combine(settings.data, "game.json"));
		foreach (KeyValuePair<string, JsonNode> list in JsonNode.Parse(m_game).AsObject()) {
			if (list.Value is JsonArray) {
				foreach (JsonNode item in list.Value.AsArray()) {
					m_items[(string)item["_id"]] = item.AsObject();
				}
			}
		}
	}

	/// Starts on 127.0.0.1 at the settings' port (0: a free one, then read port).
	public static GameServer Start(Settings settings)
	{
		GameServer server = new GameServer(settings);
		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		server.m_app = builder.Build();
		server.m_app.Urls.Add("http://127.0.0.1:" + settings.port);
		server.Map(server.m_app);
		server.m_app.StartAsync().Wait();
		string address = server.m_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
		server.port = new Uri(address).Port;
		Console.WriteLine("game server stand-in on " + address);
		return server;
	}

	public void Stop() { m_app.StopAsync().Wait(); }

	public static void Main(string[] args)
	{
		Settings settings = new Settings();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			System.Reflection.FieldInfo f = typeof(Settings).GetField(args[i].TrimStart('-'));
			f.SetValue(settings, Convert.ChangeType(args[i + 1], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
		}
		Start(settings).m_app.WaitForShutdown();
	}

	void Map(WebApplication app)
	{
		app.MapGet("/data/descriptions", (HttpContext c) => Answer(c, false, p => m_descriptions));
		app.MapGet("/data/game", (HttpContext c) => Answer(c, false, p => m_game));
		app.MapPost("/guestauth", (HttpContext c) => SignIn(c, "guest:" + c.Request.Form["notificationId"], null));
		app.MapPost("/auth", (HttpContext c) => SignIn(c, "user:" + c.Request.Form["userName"], c.Request.Form["authCode"].ToString()));
		app.MapGet("/character/full", (HttpContext c) => Answer(c, true, p => Json(new { character = p.character, battlestatistic = p.statistic, shipsets = p.shipsets, battles = p.battles, transactions = p.transactions })));
		app.MapGet("/character", (HttpContext c) => Answer(c, true, p => Json(p.character)));
		app.MapGet("/battle", (HttpContext c) => Answer(c, true, p => Json(p.battles)));
		app.MapGet("/battlestatistic", (HttpContext c) => Answer(c, true, p => Json(p.statistic)));
		app.MapGet("/transaction", (HttpContext c) => Answer(c, true, p => Json(p.transactions)));
		app.MapGet("/shipset", (HttpContext c) => Answer(c, true, p => Json(p.shipsets)));
		app.MapGet("/shipset/current", (HttpContext c) => Answer(c, true, p => Json(Current(p))));
		app.MapPost("/shipset", (HttpContext c) => Answer(c, true, AddShipset));
		app.MapPost("/shipset/buy", (HttpContext c) => Answer(c, true, p => BuyShip(p, c.Request.Form["shipName"])));
		app.MapPost("/shipset/sell", (HttpContext c) => Answer(c, true, SellShip));
		app.MapPost("/shipset/select", (HttpContext c) => Answer(c, true, p => SelectShipset(p, c.Request.Form["shipsetId"])));
		app.MapPost("/shipset/module/buy", (HttpContext c) => Answer(c, true, p => BuyModule(p, c.Request.Form["moduleId"], c.Request.Form["slotId"])));
		app.MapPost("/shipset/module/sell", (HttpContext c) => Answer(c, true, p => SellModule(p, c.Request.Form["moduleId"], c.Request.Form["slotId"])));
		app.MapPost("/shipset/characteractive/{characterId}", (HttpContext c) => Answer(c, null, p => Json(Current(Find((string)c.Request.RouteValues["characterId"])))));
		app.MapPost("/battle", (HttpContext c) => Answer(c, null, p => AddBattles(c.Request.Form["battles"])));
		app.MapPost("/battlebonus/{battleId}", (HttpContext c) => Answer(c, true, p => BattleBonus(p, (string)c.Request.RouteValues["battleId"])));
		app.MapPost("/support", (HttpContext c) => Answer(c, null, p => Support(c.Request.Form)));
		app.MapPost("/purchase/cr", (HttpContext c) => Answer(c, true, Unpaid));
		app.MapPost("/purchase/cry", (HttpContext c) => Answer(c, true, Unpaid));
		app.MapPost("/purchase/license", (HttpContext c) => Answer(c, true, Unpaid));
	}

	/// An answer refused with a code that the game shows by its description.
	class Refused : Exception
	{
		public readonly int status;

		public Refused(string code, int status = 400) : base(code) { this.status = status; }
	}

	static string Json(object value) { return JsonSerializer.Serialize(value, s_json); }

	/// Checks the version header (signedIn: the client's calls) and the tokens (signedIn true), runs
	/// the endpoint, and answers with an Etag, or 304 when If-None-Match holds it.
	IResult Answer(HttpContext c, bool? signedIn, Func<Player, string> endpoint)
	{
		string body;
		try {
			lock (m_lock) {
				if (signedIn.HasValue && c.Request.Headers["version"] != m_settings.version) {
					throw new Refused("Wrong version");
				}
				Player player = null;
				if (signedIn == true) {
					string token = c.Request.Headers["access-token"];
					player = m_players.Values.FirstOrDefault(p => p.accessToken == token);
					if (player == null || c.Request.Headers["verification-token"] != VerifyToken(token)) {
						throw new Refused("unauthorized", 401);
					}
				}
				body = endpoint(player);
			}
		} catch (Refused e) {
			return Results.Text(Json(new { error = e.Message }), "application/json", null, e.status);
		}
		string etag = "\"" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(body))) + "\"";
		c.Response.Headers["Etag"] = etag;
		if (c.Request.Method == "GET" && c.Request.Headers["If-None-Match"] == etag) {
			return Results.StatusCode(304);
		}
		return Results.Text(body, "application/json");
	}

	string VerifyToken(string accessToken) { return HmacHex(m_settings.verifyKey, accessToken ?? ""); }

	static string HmacHex(string key, string data)
	{
		return Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(data)));
	}

	static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 24); }

	/// A guest by notification id, or a signed-in player whose auth code is the sign-in stand-in's
	/// for that name: hex HMAC-SHA256 of the name under the shared key.
	IResult SignIn(HttpContext c, string key, string authCode)
	{
		return Answer(c, false, p => {
			if (authCode != null && authCode != HmacHex(m_settings.authKey, key.Substring(5))) {
				throw new Refused("unauthorized", 401);
			}
			Player player;
			if (!m_players.TryGetValue(key, out player)) {
				player = NewPlayer(key.Substring(key.IndexOf(':') + 1));
				m_players[key] = player;
			}
			player.accessToken = Guid.NewGuid().ToString("N");
			return Json(new { accessToken = player.accessToken, verifyToken = VerifyToken(player.accessToken) });
		});
	}

	/// A new character with the starting balance and one shipset: the cheapest ship of the first
	/// rank with the cheapest weapon of that rank in each weapon slot.
	Player NewPlayer(string name)
	{
		Player p = new Player();
		string id = NewId();
		p.character = new Character { _id = id, userId = id, name = name, credits = m_settings.startCredits, crystallit = m_settings.startCrystallit, sellTax = m_settings.sellTax, shipSlotMaxCount = m_settings.shipSlotMaxCount };
		p.statistic = new Statistic { _id = NewId(), characterId = id };
		string firstRank = List("ranks").OrderBy(r => (int)r["exp"]).First()["_id"].ToString();
		JsonObject ship = List("ships").Where(s => (string)s["rankId"] == firstRank && (string)s["_id"] != EmptyShip).OrderBy(s => (int)s["price"]).First();
		JsonObject gun = List("modules").Where(m => (bool)m["isWeapon"] && (string)m["rankId"] == firstRank && (string)m["_id"] != EmptyWeapon).OrderBy(m => (int)m["price"]).First();
		Shipset set = NewShipset(p, (string)ship["_id"]);
		for (int i = 0; i < set.weapons.Length; i++) {
			set.weapons[i] = (string)gun["_id"];
		}
		set.active = true;
		p.character.currentShipSetId = set._id;
		return p;
	}

	IEnumerable<JsonObject> List(string name) { return JsonNode.Parse(m_game)[name].AsArray().Select(n => n.AsObject()); }

	JsonObject Item(string id)
	{
		JsonObject item;
		if (id == null || !m_items.TryGetValue(id, out item)) {
			throw new Refused("not-found");
		}
		return item;
	}

	Shipset NewShipset(Player p, string shipId)
	{
		Shipset set = new Shipset { _id = NewId(), characterId = p.character._id };
		Fit(set, shipId);
		p.shipsets.Add(set);
		return set;
	}

	/// Puts the ship in the set with every slot empty.
	void Fit(Shipset set, string shipId)
	{
		JsonObject ship = Item(shipId);
		JsonObject fighter = Item((string)ship["shipFighterId"]);
		set.shipId = shipId;
		set.name = (string)ship["name"];
		set.weapons = Enumerable.Repeat(EmptyWeapon, (int)fighter["weaponSlots"]).ToArray();
		set.subsystems = Enumerable.Repeat(EmptySubsystem, (int)fighter["subsystemSlots"]).ToArray();
	}

	Shipset Current(Player p)
	{
		if (p == null) {
			throw new Refused("not-found");
		}
		return p.shipsets.First(s => s.active);
	}

	Player Find(string characterId)
	{
		return m_players.Values.FirstOrDefault(p => p.character._id == characterId);
	}

	/// Takes (negative value) or gives an amount in the item's currency, refusing when short.
	void Pay(Player p, string currencyId, double value, string product, string productType)
	{
		bool cr = (string)Item(currencyId)["name"] == "CR";
		double balance = (cr ? p.character.credits : p.character.crystallit) + value;
		if (balance < 0) {
			throw new Refused(cr ? "not-enough-credits" : "not-enough-crystallit");
		}
		if (cr) {
			p.character.credits = balance;
		} else {
			p.character.crystallit = balance;
		}
		p.transactions.Add(new Transaction { _id = NewId(), characterId = p.character._id, currencyId = currencyId, value = value, balance = balance, product = product, productType = productType, date = DateTime.UtcNow.ToString("o") });
	}

	string CurrencyId(string name) { return (string)List("currencies").First(c => (string)c["name"] == name)["_id"]; }

	/// A new slot costs 100000 CR while the player has fewer than two sets, then 500 CRY, as the
	/// game offers it.
	string AddShipset(Player p)
	{
		if (p.shipsets.Count >= p.character.shipSlotMaxCount) {
			throw new Refused("no-free-slot");
		}
		if (p.shipsets.Count < 2) {
			Pay(p, CurrencyId("CR"), -100000, "shipset", "shipset");
		} else {
			Pay(p, CurrencyId("CRY"), -500, "shipset", "shipset");
		}
		return Json(NewShipset(p, EmptyShip));
	}

	string BuyShip(Player p, string shipIdOrName)
	{
		JsonObject ship = m_items.ContainsKey(shipIdOrName ?? "") ? Item(shipIdOrName) : List("ships").FirstOrDefault(s => (string)s["name"] == shipIdOrName) ?? Item(null);
		Shipset set = Current(p);
		Pay(p, (string)ship["currencyId"], -(int)ship["price"], (string)ship["_id"], "ship");
		Fit(set, (string)ship["_id"]);
		return Json(set);
	}

	/// Gives back the ship's and its modules' prices less the sell tax.
	string SellShip(Player p)
	{
		Shipset set = Current(p);
		foreach (string id in set.weapons.Concat(set.subsystems).Append(set.shipId)) {
			if (id != EmptyWeapon && id != EmptySubsystem && id != EmptyShip) {
				JsonObject item = Item(id);
				Pay(p, (string)item["currencyId"], (int)item["price"] * (1 - p.character.sellTax), id, "sell");
			}
		}
		Fit(set, EmptyShip);
		return Json(set);
	}

	string SelectShipset(Player p, string shipsetId)
	{
		Shipset chosen = p.shipsets.FirstOrDefault(s => s._id == shipsetId);
		if (chosen == null) {
			throw new Refused("not-found");
		}
		foreach (Shipset s in p.shipsets) {
			s.active = s == chosen;
		}
		p.character.currentShipSetId = chosen._id;
		return Json(chosen);
	}

	string[] Slots(Shipset set, JsonObject module, string slotId, out int slot)
	{
		string[] slots = (bool)module["isWeapon"] ? set.weapons : set.subsystems;
		if (!int.TryParse(slotId, out slot) || slot < 0 || slot >= slots.Length) {
			throw new Refused("wrong-slot");
		}
		return slots;
	}

	string BuyModule(Player p, string moduleId, string slotId)
	{
		JsonObject module = Item(moduleId);
		Shipset set = Current(p);
		int slot;
		string[] slots = Slots(set, module, slotId, out slot);
		Pay(p, (string)module["currencyId"], -(int)module["price"], moduleId, "module");
		slots[slot] = moduleId;
		return Json(set);
	}

	string SellModule(Player p, string moduleId, string slotId)
	{
		JsonObject module = Item(moduleId);
		Shipset set = Current(p);
		int slot;
		string[] slots = Slots(set, module, slotId, out slot);
		if (slots[slot] != moduleId) {
			throw new Refused("wrong-slot");
		}
		Pay(p, (string)module["currencyId"], (int)module["price"] * (1 - p.character.sellTax), moduleId, "sell");
		slots[slot] = (bool)module["isWeapon"] ? EmptyWeapon : EmptySubsystem;
		return Json(set);
	}

	/// The battle server's results: each adds a battle to its character, counts it and pays it.
	string AddBattles(string battles)
	{
		pushedBattles.Add(JsonSerializer.Deserialize<Battle[]>(battles, s_json));
		foreach (Battle battle in pushedBattles[pushedBattles.Count - 1]) {
			Player p = Find(battle.characterId);
			if (p == null) {
				continue;
			}
			battle._id = NewId();
			battle.bonus = false;
			battle.date = DateTime.UtcNow.ToString("o");
			p.battles.Add(battle);
			p.statistic.battles++;
			p.statistic.kills += battle.kills;
			p.statistic.deaths += battle.deaths;
			if (battle.win) {
				p.statistic.wins++;
			} else {
				p.statistic.loses++;
			}
			p.character.exp += battle.exp;
			Pay(p, CurrencyId("CR"), battle.credits, battle._id, "battle");
		}
		return "{}";
	}

	/// The bonus books, once, what the game books for it: 30 % of the battle's credits and 3 % of
	/// its exp.
	string BattleBonus(Player p, string battleId)
	{
		Battle battle = p.battles.FirstOrDefault(b => b._id == battleId);
		if (battle == null || battle.bonus) {
			throw new Refused("bonus-not-available");
		}
		battle.bonus = true;
		p.character.exp += (int)(battle.exp * 0.03f);
		Pay(p, CurrencyId("CR"), (int)(battle.credits * 0.3f), battle._id, "bonus");
		return Json(battle);
	}

	/// Payment can't be had here: every purchase is unpaid and credits nothing.
	string Unpaid(Player p)
	{
		throw new Refused("not-paid");
	}

	/// Keeps the support request and logs it.
	string Support(IFormCollection form)
	{
		Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
		foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in form) {
			kept[field.Key] = Encoding.UTF8.GetBytes(field.Value.ToString());
		}
		foreach (IFormFile file in form.Files) {
			MemoryStream stream = new MemoryStream();
			file.CopyTo(stream);
			kept[file.Name] = stream.ToArray();
		}
		supports.Add(kept);
		Console.WriteLine("support request: " + form["subject"] + " from " + form["email"]);
		return "{}";
	}
}
