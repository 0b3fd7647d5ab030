/*
 * Caches game catalogue and localisation data sent by the server in static hashtables, and sends
 * profile, shop and battle calls through a single BackendWrapper instance. Static entry points
 * call request methods on m_instance, which Awake sets to the first live component. Most of them
 * pass the auth value that ServerSideAuthentication stores through SetAuth, so authentication has
 * to finish before them. The description and full-game fetches rebuild the lookup tables before
 * handing the response on. The getters then read those tables and, on a miss, log a warning and
 * return a new empty object. Profile fetches copy response fields into UserManager's userInfo
 * before calling the caller's callback.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Static facade over BackendWrapper's request methods. Every public static call reaches the server
/// through m_instance, so a BackendManager must have run Awake before any of them are used.
/// </summary>
public class BackendManager : BackendWrapper
{
	/// <summary>
	/// Lookup tables keyed by name, description code or server _id. The load methods replace them
	/// as a whole, and the getters read them. Values are stored untyped and cast back on read.
	/// </summary>
	private static Hashtable m_languages = new Hashtable();
	/// <summary>
	/// Holds the same HttpDescription objects as m_descriptions, but keyed by descriptionCode
	/// instead of _id, so one load supports both lookup styles.
	/// </summary>
	private static Hashtable m_descriptionsWithCode = new Hashtable();
	private static Hashtable m_descriptions = new Hashtable();
    private static Hashtable m_ranks = new Hashtable();
    private static Hashtable m_currencies = new Hashtable();
    private static Hashtable m_ships = new Hashtable();
    private static Hashtable m_shipfighters = new Hashtable();
    private static Hashtable m_shipphysicalbasedmodels = new Hashtable();
    private static Hashtable m_moduletypes = new Hashtable();
    private static Hashtable m_modules = new Hashtable();
    private static Hashtable m_projectiles = new Hashtable();
    private static Hashtable m_afterburnerInjectors = new Hashtable();
    private static Hashtable m_engineInjectors = new Hashtable();
    private static Hashtable m_hulloptimizations = new Hashtable();
    private static Hashtable m_thrustersInjectors = new Hashtable();
    private static Hashtable m_shieldextenders = new Hashtable();
    private static Hashtable m_shieldrechargers = new Hashtable();
    private static Hashtable m_radars = new Hashtable();
    private static Hashtable m_sightingsystems = new Hashtable();

	/// <summary>
	/// Holds the result of the last successful server-side authentication. It stays null until
	/// SetAuth runs, and the profile, shop and purchase requests below pass it along as is.
	/// </summary>
	public static HttpAuth auth {
		get;
		private set;
	}

    /// <summary>
    /// Keeps the first instance that wakes. A later BackendManager does not replace it while the
    /// first one is alive.
    /// </summary>
    public void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    /// <summary>
    /// Clears the shared instance only if this object owns it, so destroying a duplicate leaves the
    /// working instance in place.
    /// </summary>
    public void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

	#region AUTH

	/// <summary>
	/// Stores the new auth and then calls UpdateVerifyToken on it. Every later auth-carrying
	/// request uses this stored object.
	/// </summary>
	public static void SetAuth(HttpAuth inputAuth)
	{
		auth = inputAuth;
		auth.UpdateVerifyToken();
	}

	#region ServerSideAuthentication

	/// <summary>
	/// Takes the guest path or the Google Play path depending on ApplicationManager.isGuest. Both
	/// paths call callback even when the returned auth is null, in which case the earlier auth is
	/// kept.
	/// </summary>
	public static void ServerSideAuthentication(Action<Exception> error, Action callback) // guest && google
	{
        var notificationId = UserManager.Instance.notificationId;
		// Guest login needs only the notification id. The Google path also sends the local user's
		// name and a server auth code.
		if (ApplicationManager.Instance.isGuest)
			m_instance.GuestAuthRequest(notificationId, error, inputAuth => {
				if (inputAuth != null) SetAuth(inputAuth);
				callback();
			});
		else
		{
			var login = Social.localUser.userName;
			// GetServerAuthCode answers asynchronously. Only a Success status goes on to the
			// backend; any other status goes to error as an Exception whose message is the status
			// name, and callback is not called.
			GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(delegate(GooglePlayGames.BasicApi.CommonStatusCodes status, string authCode) {
				if (status == GooglePlayGames.BasicApi.CommonStatusCodes.Success) {
					m_instance.GoogleAuthRequest(notificationId, login, authCode, error, inputAuth => {
						if (inputAuth != null) SetAuth(inputAuth);
						callback();
					});
				} else error(new Exception(status.ToString()));
			});
		}
	}
	
	#endregion ServerSideAuthentication
	
	#endregion AUTH

	#region DESCRIPTION
	/// <summary>
	/// Loads the localisation tables from the response before calling callback, so GetDescription
	/// works inside the callback.
	/// </summary>
	public static void FetchDescriptionData(Action<Exception> error, Action<HttpDescriptionData> callback)
	{
		m_instance.DescriptionDataRequest(error, inputDescriptionData => {
						LoadLocalDescriptionData(inputDescriptionData);
						callback(inputDescriptionData);
					});
	}

	/// <summary>
	/// Can also be called directly with data kept locally, without a request. Hashtable.Add throws
	/// on a duplicate key; because the tables are replaced first, a throw part-way leaves them
	/// partly filled.
	/// </summary>
	public static void LoadLocalDescriptionData(HttpDescriptionData inputDescriptionData)
	{
		// Languages are keyed by name. GetLanguage is looked up with the Locale.currentLanguage
		// string, so names have to match those enum names.
		m_languages = new Hashtable();
		foreach (var item in inputDescriptionData.languages)
			m_languages.Add(item.name, item);
		
		m_descriptionsWithCode = new Hashtable();
		m_descriptions = new Hashtable();
		foreach (var item in inputDescriptionData.descriptions)
        {
			m_descriptionsWithCode.Add(item.descriptionCode, item);
            m_descriptions.Add(item._id, item);
        }
	}

    /// <summary>
    /// On a miss it returns a fresh HttpLanguage. Its _id then matches no description item, so
    /// description lookups fall back to their input.
    /// </summary>
    public static HttpLanguage GetLanguage(string name)
    {
        if (m_languages.Contains(name))
            return (HttpLanguage)m_languages[name];
        Debug.LogWarning("m_languages does not contain item " + name);
        return new HttpLanguage();
    }

    /// <summary>
    /// Returns the text in the current language for a description _id. If no item has that
    /// language's _id, the id itself is returned. For example, an unknown id "abc" returns "abc".
    /// </summary>
    public static string GetDescription(string descriptionId)
    {
        var result = descriptionId;
        try
        {
            // When the id is absent, the indexer yields null and the foreach throws. The catch
            // below turns any such failure into a logged warning, and the id is returned.
            var tempDescription = (HttpDescription)m_descriptions[descriptionId];
            var tempLanguage = GetLanguage(Locale.currentLanguage.ToString());
            foreach (var tempDescriptionItem in tempDescription.descriptionItems)
            {
                if (tempDescriptionItem.language == tempLanguage._id)
                {
                    result = tempDescriptionItem.descriptionItem;
                    break;
                }
            }
        }
        catch
        {
			Debug.LogWarningFormat("{0} {1}: can't find description {2}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), typeof(BackendManager).Name, descriptionId);
        }
        return result;
    }

    /// <summary>
    /// Same language match as GetDescription, but by descriptionCode, and it checks Contains up
    /// front instead of relying on a catch.
    /// </summary>
    public static string GetDescriptionByCode(string descriptionCode)
    {
        var result = descriptionCode;
        var tempLanguage = GetLanguage(Locale.currentLanguage.ToString());
        if (m_descriptionsWithCode.Contains(descriptionCode))
        {
            var tempDescription = (HttpDescription)m_descriptionsWithCode[descriptionCode];
            foreach (var tempDescriptionItem in tempDescription.descriptionItems)
            {
                if (tempDescriptionItem.language == tempLanguage._id)
                {
                    result = tempDescriptionItem.descriptionItem;
                    break;
                }
            }
        }
        else return descriptionCode;
        return result;
    }
    #endregion DESCRIPTION

	#region GAME

	/// <summary>
	/// Rebuilds every catalogue table from the response before calling callback, so the getters
	/// inside the callback already see the new data.
	/// </summary>
	public static void FetchFullGameData(Action<Exception> error, Action<HttpFullGameData> callback)
	{
		m_instance.FullGameDataRequest(error, inputGameData => {
						LoadLocalFullGameData(inputGameData);
						callback(inputGameData);
					});
	}

    /// <summary>
    /// Each table is replaced before it is filled, so entries from an earlier load never remain.
    /// Every collection is keyed by its _id, and a duplicate _id makes Add throw.
    /// </summary>
    public static void LoadLocalFullGameData(HttpFullGameData inputGameData)
    {
        m_ranks = new Hashtable();
        m_currencies = new Hashtable();
        m_ships = new Hashtable();
        m_shipfighters = new Hashtable();
        m_shipphysicalbasedmodels = new Hashtable();
        m_modules = new Hashtable();
        m_moduletypes = new Hashtable();
        m_projectiles = new Hashtable();
        m_radars = new Hashtable();
        m_afterburnerInjectors = new Hashtable();
        m_engineInjectors = new Hashtable();
        m_hulloptimizations = new Hashtable();
        m_thrustersInjectors = new Hashtable();
        m_shieldextenders = new Hashtable();
        m_shieldrechargers = new Hashtable();
        m_sightingsystems = new Hashtable();

        foreach (var item in inputGameData.ranks)
        {
            m_ranks.Add(item._id, item);
        }

        foreach (var item in inputGameData.currencies)
        {
            m_currencies.Add(item._id, item);
        }

        foreach (var item in inputGameData.ships)
        {
            m_ships.Add(item._id, item);
        }

        foreach (var item in inputGameData.shipfighters)
        {
            m_shipfighters.Add(item._id, item);
        }

        foreach (var item in inputGameData.shipphysicalbasedmodels)
        {
            m_shipphysicalbasedmodels.Add(item._id, item);
        }

        foreach (var item in inputGameData.modules)
        {
            m_modules.Add(item._id, item);
        }

        // The response field is spelled mouduletypes and feeds m_moduletypes.
        foreach (var item in inputGameData.mouduletypes)
        {
            m_moduletypes.Add(item._id, item);
        }

        foreach (var item in inputGameData.projectiles)
        {
            m_projectiles.Add(item._id, item);
        }

        foreach (var item in inputGameData.afterburnerinjectors)
        {
            m_afterburnerInjectors.Add(item._id, item);
        }

        foreach (var item in inputGameData.engineinjectors)
        {
            m_engineInjectors.Add(item._id, item);
        }

        foreach (var item in inputGameData.hulloptimizations)
        {
            m_hulloptimizations.Add(item._id, item);
        }

        foreach (var item in inputGameData.thrustersinjectors)
        {
            m_thrustersInjectors.Add(item._id, item);
        }

        foreach (var item in inputGameData.shieldextenders)
        {
            m_shieldextenders.Add(item._id, item);
        }

        foreach (var item in inputGameData.shieldrechargers)
        {
            m_shieldrechargers.Add(item._id, item);
        }

        foreach (var item in inputGameData.radars)
        {
            m_radars.Add(item._id, item);
        }

        foreach (var item in inputGameData.sightingsystems)
        {
            m_sightingsystems.Add(item._id, item);
        }
    }

    /// <summary>
    /// A null or empty id returns an empty rank without logging. Only a real id that is not loaded
    /// logs a warning. The other id getters below follow the same pattern.
    /// </summary>
    public static HttpRank GetRank(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpRank();
        if (m_ranks.Contains(id))
            return (HttpRank)m_ranks[id];
        Debug.LogWarning("m_ranks does not contain item " + id);
        return new HttpRank();
    }

	public static HttpRank GetRank(int exp)
	{
        // Sorts the thresholds ascending and keeps the last index whose threshold is not above
        // exp. With thresholds 0, 100 and 300, exp 99 gives the 0 rank, exp 100 gives the 100
        // rank, and exp 0 or less gives the lowest rank. Reaching a threshold exactly gains that
        // rank. If no ranks are loaded, sortedRanks[0] throws.
        HttpRank[] ranks = new HttpRank[m_ranks.Count];
        m_ranks.Values.CopyTo(ranks, 0);
        var sortedRanks = new List<HttpRank>(ranks);
        sortedRanks.Sort((x,y) => x.exp.CompareTo(y.exp));
        int result = 0;
        for (int i = 0; i < sortedRanks.Count; i++)
            result = exp >= sortedRanks[i].exp ? i : result;
        return sortedRanks[result];
	}

	/// <summary>
	/// Rank names are parsed as integers, and the method looks for the rank whose name is one
	/// higher. For example, current "2" returns the loaded rank named "3". If none matches, or the
	/// name is "5", currentRank comes back unchanged.
	/// </summary>
	public static HttpRank GetNextRank(HttpRank currentRank)
	{
        HttpRank[] ranks = new HttpRank[m_ranks.Count];
        m_ranks.Values.CopyTo(ranks, 0);
		if (currentRank.name == "5")
			return currentRank;

		for (int i = 0; i < ranks.Length; i++)
		{
			// int.Parse throws FormatException if currentRank or any loaded rank has a name that
			// is not numeric.
			if (int.Parse(currentRank.name) + 1 == int.Parse(ranks[i].name))
				return ranks[i];
		}
		return currentRank;
	}

    public static HttpCurrency GetCurrency(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpCurrency();
        if (m_currencies.Contains(id))
            return (HttpCurrency)m_currencies[id];
        Debug.LogWarning("m_currencies does not contain item " + id);
        return new HttpCurrency();
    }

    public static HttpShip GetShip(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShip();
        if (m_ships.Contains(id))
            return (HttpShip)m_ships[id];
        Debug.LogWarning("m_ships does not contain item " + id);
        return new HttpShip();
    }

    public static HttpShip[] GetAllShips()
    {
        // Groups ships by currencyId and then orders by price within each currency. OrderBy is
        // stable, so ties keep the table's enumeration order.
        return m_ships.Values.Cast<HttpShip>().ToList().OrderBy(x => x.currencyId).ThenBy(x => x.price).ToArray();
    }

    public static HttpShipFighter GetShipFighter(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShipFighter();
        if (m_shipfighters.Contains(id))
            return (HttpShipFighter)m_shipfighters[id];
        Debug.LogWarning("m_shipfighters does not contain item " + id);
        return new HttpShipFighter();
    }

    public static HttpShipPhysicalBasedModel GetShipPhysicalBasedModel(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShipPhysicalBasedModel();
        if (m_shipphysicalbasedmodels.Contains(id))
            return (HttpShipPhysicalBasedModel)m_shipphysicalbasedmodels[id];
        Debug.LogWarning("m_shipphysicalbasedmodels does not contain item " + id);
        return new HttpShipPhysicalBasedModel();
    }

    public static HttpModule GetModule(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpModule();
        if (m_modules.Contains(id))
            return (HttpModule)m_modules[id];
        Debug.LogWarning("m_modules does not contain item " + id);
        return new HttpModule();
    }

    /// <summary>
    /// Filters on isWeapon and sorts by currencyId, then by price, the same way as GetAllShips.
    /// GetSubsystemModules is the exact complement.
    /// </summary>
    public static HttpModule[] GetWeaponModules()
    {
        List<HttpModule> items = new List<HttpModule>();
        foreach (DictionaryEntry item in m_modules)
        {
            HttpModule module = (HttpModule)item.Value;
            if (module.isWeapon)
                items.Add(module);
        }
        return items.OrderBy(x => x.currencyId).ThenBy(x => x.price).ToArray();
    }

    public static HttpModule[] GetSubsystemModules()
    {
        List<HttpModule> items = new List<HttpModule>();
        foreach (DictionaryEntry item in m_modules)
        {
            HttpModule module = (HttpModule)item.Value;
            if (!module.isWeapon)
                items.Add(module);
        }
        return items.OrderBy(x => x.currencyId).ThenBy(x => x.price).ToArray();
    }

    /// <summary>
    /// Unlike the other getters, this one has no empty-id shortcut, so an empty id also logs the
    /// warning.
    /// </summary>
    public static HttpModuleType GetModuleType(string id)
    {
        if (m_moduletypes.Contains(id))
            return (HttpModuleType)m_moduletypes[id];
        Debug.LogWarning("m_mouduletypes does not contain item " + id);
        return new HttpModuleType();
    }

    public static HttpProjectile GetProjectile(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpProjectile();
        if (m_projectiles.Contains(id))
            return (HttpProjectile)m_projectiles[id];
        Debug.LogWarning("m_projectiles does not contain item " + id);
        return new HttpProjectile();
    }

    public static HttpAfterburnerInjector GetAfterburnerInjector(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpAfterburnerInjector();
        if (m_afterburnerInjectors.Contains(id))
            return (HttpAfterburnerInjector)m_afterburnerInjectors[id];
        Debug.LogWarning("m_afterburnerInjectors does not contain item " + id);
        return new HttpAfterburnerInjector();
    }
    
    public static HttpEngineInjector GetEngineInjector(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpEngineInjector();
        if (m_engineInjectors.Contains(id))
            return (HttpEngineInjector)m_engineInjectors[id];
        Debug.LogWarning("m_engineInjectors does not contain item " + id);
        return new HttpEngineInjector();
    }

    public static HttpHullOptimization GetHullOptimization(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpHullOptimization();
        if (m_hulloptimizations.Contains(id))
            return (HttpHullOptimization)m_hulloptimizations[id];
        Debug.LogWarning("m_hulloptimizations does not contain item " + id);
        return new HttpHullOptimization();
    }

    public static HttpThrustersInjector GetThrustersInjector(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpThrustersInjector();
        if (m_thrustersInjectors.Contains(id))
            return (HttpThrustersInjector)m_thrustersInjectors[id];
        Debug.LogWarning("m_thrustersInjectors does not contain item " + id);
        return new HttpThrustersInjector();
    }

    public static HttpShieldExtender GetShieldExtender(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShieldExtender();
        if (m_shieldextenders.Contains(id))
            return (HttpShieldExtender)m_shieldextenders[id];
        Debug.LogWarning("m_shieldextenders does not contain item " + id);
        return new HttpShieldExtender();
    }

    public static HttpShieldRecharger GetShieldRecharger(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShieldRecharger();
        if (m_shieldrechargers.Contains(id))
            return (HttpShieldRecharger)m_shieldrechargers[id];
        Debug.LogWarning("m_shieldrechargers does not contain item " + id);
        return new HttpShieldRecharger();
    }

    public static HttpRadar GetRadar(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpRadar();
        if (m_radars.Contains(id))
            return (HttpRadar)m_radars[id];
        Debug.LogWarning("m_radars does not contain item " + id);
        return new HttpRadar();
    }
    
    public static HttpSightingSystem GetSightingSystem(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpSightingSystem();
        if (m_sightingsystems.Contains(id))
            return (HttpSightingSystem)m_sightingsystems[id];
        Debug.LogWarning("m_sightingsystems does not contain item " + id);
        return new HttpSightingSystem();
    }
    #endregion GAME

    #region USER_PROFILE

    #region RESPONSE LOCAL

    /// <summary>
    /// Copies the character, ship sets, statistics, battles and transactions into userInfo, then
    /// calls callback with the full response.
    /// </summary>
    public static void FetchFullCharacterData(Action<Exception> error, Action<HttpFullCharacter> callback)
    {
        m_instance.FullCharacterDataRequest(auth, error, inputCharacterData => {
                        UserManager.Instance.userInfo.userId = inputCharacterData.character._id;
                        UserManager.Instance.userInfo.name = inputCharacterData.character.name;
                        UserManager.Instance.userInfo.shipSets = inputCharacterData.shipsets;
                        // Placed after the shipSets assignment, so GetCurrentShipSet is called
                        // once the new sets are already stored.
                        UserManager.Instance.userInfo.currentShipSetId = UserManager.Instance.userInfo.GetCurrentShipSet()._id;
                        // The explicit casts narrow the server's numeric fields to the int and
                        // float types that userInfo holds.
                        UserManager.Instance.userInfo.credits = (int)inputCharacterData.character.credits;
                        UserManager.Instance.userInfo.crystallit = (int)inputCharacterData.character.crystallit;
                        UserManager.Instance.userInfo.exp = (int)inputCharacterData.character.exp;
                        UserManager.Instance.userInfo.sellTax = (float)inputCharacterData.character.sellTax;
                        UserManager.Instance.userInfo.premiumDate = inputCharacterData.character.premiumDate;
                        UserManager.Instance.userInfo.premium = inputCharacterData.character.premium;
                        UserManager.Instance.userInfo.battleStatistic = inputCharacterData.battlestatistic;
                        UserManager.Instance.userInfo.battles = inputCharacterData.battles;
                        UserManager.Instance.userInfo.transactions = inputCharacterData.transactions;
                        callback(inputCharacterData);
                });
    }

    /// <summary>
    /// Refreshes only the character fields. Ship sets, battles and statistics in userInfo are left
    /// as they were.
    /// </summary>
    public static void FetchCharacter(Action<Exception> error, Action<HttpCharacter> callback)
    {
        m_instance.CharacterRequest(auth, error, inputCharacter => {
                        UserManager.Instance.userInfo.userId = inputCharacter._id;
                        UserManager.Instance.userInfo.name = inputCharacter.name;
                        UserManager.Instance.userInfo.credits = (int)inputCharacter.credits;
                        UserManager.Instance.userInfo.crystallit = (int)inputCharacter.crystallit;
                        UserManager.Instance.userInfo.exp = (int)inputCharacter.exp;
                        UserManager.Instance.userInfo.sellTax = (float)inputCharacter.sellTax;
                        UserManager.Instance.userInfo.premiumDate = inputCharacter.premiumDate;
                        UserManager.Instance.userInfo.premium = inputCharacter.premium;
                        callback(inputCharacter);
                   });
    }

    /// <summary>
    /// These three fetches each overwrite one userInfo field and then pass the response on.
    /// </summary>
    public static void FetchBattles(Action<Exception> error, Action<HttpBattles> callback)
    {
        m_instance.BattlesRequest(auth, error, inputBattles => {
                        UserManager.Instance.userInfo.battles = inputBattles.battles;
                        callback(inputBattles);
                    });
    }
    
    public static void FetchBattleStatistic(Action<Exception> error, Action<HttpBattleStatistic> callback)
    {
        m_instance.BattlestatisticRequest(auth, error, inputBattleStatistic => {
                        UserManager.Instance.userInfo.battleStatistic = inputBattleStatistic;
                        callback(inputBattleStatistic);
                    });
    }

    public static void FetchTransactions(Action<Exception> error, Action<HttpTransactions> callback)
    {
        m_instance.TransactionsRequest(auth, error, inputTransactions => {
                        UserManager.Instance.userInfo.transactions = inputTransactions.transactions;
                        callback(inputTransactions);
                    });
    }
    
    #endregion RESPONSE LOCAL

    #region RESPONSE FROM SERVER
    /// <summary>
    /// The calls from here through the purchase and license region hand the server response
    /// straight to callback without writing to userInfo.
    /// </summary>
    public static void FetchCurrentShipset(Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.CurrentShipsetRequest(auth, error, inputShipset => {
                        callback(inputShipset);
                    });
    }
    #endregion RESPONSE FROM SERVER

    #region SHIPSET

    /// <summary>
    /// Replaces the ship sets and then recomputes currentShipSetId from them, in that order, as in
    /// FetchFullCharacterData.
    /// </summary>
    public static void FetchShipsets(Action<Exception> error, Action<HttpShipsets> callback)
    {
        m_instance.ShipsetsRequest(auth, error, inputShipsets => {
                        UserManager.Instance.userInfo.shipSets = inputShipsets.shipsets;
                        UserManager.Instance.userInfo.currentShipSetId = UserManager.Instance.userInfo.GetCurrentShipSet()._id;
                        callback(inputShipsets);
                });
    }

    public static void AddShipset(Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.AddShipsetRequest(auth, error, inputShipset => {
                        callback(inputShipset);
                    });
    }

    /// <summary>
    /// shipName is passed as is to BuyShipRequest together with auth. The updated shipset returned
    /// by the server goes to callback.
    /// </summary>
    public static void BuyShip(string shipName, Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.BuyShipRequest(auth, shipName, error, inputShipset => {
                        callback(inputShipset);
                    });
    }

    public static void SellShip(Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.SellShipRequest(auth, error, inputShipset => {
                        callback(inputShipset);
                    });
    }

    public static void SelectShipset(string shipsetId, Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.SelectShipsetRequest(auth, shipsetId, error, inputShipset => {
                        callback(inputShipset);
                    });
    }

    #endregion SHIPSET

    #region MODULE

    /// <summary>
    /// moduleId and slotId go to the server together. Selling takes the same pair, and both return
    /// the resulting shipset.
    /// </summary>
    public static void BuyModule(string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.BuyModuleRequest(auth, moduleId, slotId, error, inputShipset => {
                        callback(inputShipset);
                    });
    }

    public static void SellModule(string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.SellModuleRequest(auth, moduleId, slotId, error, inputShipset => {
                        callback(inputShipset);
                    });
    }

    #endregion MODULE

    #region PLAYER

    /// <summary>
    /// No auth is sent here; the target is selected only by characterId.
    /// </summary>
    public static void GetCharacterShipset(string characterId, Action<Exception> error, Action<HttpShipset> callback)
    {
        m_instance.CharacterShipsetRequest(characterId, error, inputShipset => {
                        callback(inputShipset);
                    });
    }
    #endregion PLAYER

    #region BATTLES

    /// <summary>
    /// Builds one battle record per human player, taking connected clients first and then
    /// disconnected ones, and submits them all in one AddBattlesRequest without auth.
    /// </summary>
    public static void PushBattles(ClientInfo[] clients, ClientInfo[] disconnectedClients, System.Action<System.Exception> error, System.Action callback)
    {
        // Both arrays are copied into one, so disconnected clients also get their credits, exp and
        // result recorded.
        ClientInfo[] items = new ClientInfo[clients.Length + disconnectedClients.Length];
        clients.CopyTo(items, 0);
        disconnectedClients.CopyTo(items, clients.Length);
        List<HttpBattle> battles = new List<HttpBattle>();
        for (int i = 0; i < items.Length; i++)
        {
            // Skips entries whose userId starts with "bot-", so only players get a battle record.
            if (items[i].userId[0] == 'b' && items[i].userId[1] == 'o' && items[i].userId[2] == 't' && items[i].userId[3] == '-') continue;
            HttpBattle battle = new HttpBattle();
            battle.credits = items[i].credits;
            battle.deaths = items[i].deaths;
            battle.exp = items[i].exp;
            battle.kills = items[i].kills;
            battle.characterId = items[i].userId;
            battle.win = items[i].win;
            battles.Add(battle);
        }
        m_instance.AddBattlesRequest(battles.ToArray(), error, callback);
    }

    /// <summary>
    /// Asks the server for the bonus tied to battleId using the current auth, and passes the
    /// returned battle on.
    /// </summary>
    public static void GetBattleBonus(string battleId, Action<Exception> error, Action<HttpBattle> callback)
    {
        m_instance.BattleBonusRequest(auth, battleId, error, inputBattle => {
                        callback(inputBattle);
                    });
    }
    #endregion BATTLES

    #region PURCHASE

    /// <summary>
    /// Credit purchase sends a productId, while the other purchase sends a receipt string. Both
    /// return the updated character.
    /// </summary>
    public static void PurchaseCR(string productId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        m_instance.PurchaseCRRequest(auth, productId, error, character => {
                        callback(character);
                    });
    }

    public static void PurchaseCRY(string receipt, Action<Exception> error, Action<HttpCharacter> callback)
    {
        m_instance.PurchaseCRYRequest(auth, receipt, error, character => {
                        callback(character);
                    });
    }

    #endregion PURCHASE

    #region LICENSE

    public static void License(string licenseId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        m_instance.LicenseRequest(auth, licenseId, error, character => { callback(character); });
    }

    #endregion LICENSE

    #endregion USER_PROFILE

    #region CLIENT

    /// <summary>
    /// Turns the server outcome into a bool for callback and drops the exception. callback may be
    /// null, but screenshot must not be, because EncodeToPNG is called on it.
    /// </summary>
    public static void SendEmail(string email, string subject, string text, string log, Texture2D screenshot, Action<bool> callback)
    {
        // The log text is sent as UTF-8 bytes and the screenshot as PNG bytes.
        m_instance.SendEmailRequest(email, subject, text, Encoding.UTF8.GetBytes(log), screenshot.EncodeToPNG(),
            ex => { if (callback != null) callback(false); },
            () => { if (callback != null) callback(true); });
    }

    #endregion CLIENT

    #region SINGLETON

    public BackendManager() { }

    /// <summary>
    /// Shared instance behind every static call. Awake sets it and OnDestroy clears it.
    /// </summary>
    private static BackendManager m_instance;

    #endregion SINGLETON

}
