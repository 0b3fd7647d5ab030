/*
 * Client for the game backend. Each method builds a URL from host plus a path constant, adds a
 * version header, and for signed-in calls adds the two tokens from HttpAuth. It then hands the
 * request to the inherited StartRequestProcess with the caller's error callback and a success
 * delegate that parses the reply with LitJson. Read methods keep the last response in PlayerPrefs
 * under the full URL and send its etag as If-None-Match, so a 304 reply is answered from that
 * copy. Write methods post form fields and pass the parsed reply straight on. Set host before any
 * call, since every URL and cache key starts with it.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using LitJson;

public class BackendWrapper : HttpTransport
{
    /// <summary>
    /// Prefix of every request URL and every PlayerPrefs cache key. With host "H" the description
    /// URL, and its cache key, is "H/data/descriptions", so changing host points both requests and
    /// cache lookups at different entries.
    /// </summary>
    public string host;
    const string ROOT = "/";
    /// <summary>
    /// Path segments appended after host and a slash. Several are joined with further segments, as
    /// in shipset/module/buy.
    /// </summary>
    const string DESCRIPTION = "data/descriptions";
    const string GAME_FULL = "data/game";

    const string GOOGLE_AUTH = "auth";
    const string GUEST_AUTH = "guestauth";

    const string CHARACTER_FULL = "character/full";
    const string CHARACTER = "character";

    const string BATTLE = "battle";
    const string BATTLE_BONUS = "battlebonus";
    const string BATTLE_STATISTIC = "battlestatistic";

    const string TRANSACTION = "transaction";

    const string CURRENT_SHIPSET = "shipset/current";
    const string SHIPSET_CHARACTER_ACTIVE = "shipset/characteractive";
    const string SHIPSET = "shipset";
    const string BUY = "buy";
    const string SELL = "sell";
    const string SELECT = "select";
    const string MODULE = "module";

    const string SUPPORT = "support";

    const string PURCHASE_CR = "purchase/cr";
    const string PURCHASE_CRY = "purchase/cry";
    const string PURCHASE_LICENSE = "purchase/license";

    /// <summary>
    /// Conditional fetch of description data. The cached copy supplies the etag for If-None-Match
    /// and is what the callback receives on a 304. If the key is missing or empty, a new empty
    /// object is used instead. The other cached reads below repeat this pattern.
    /// </summary>
    public void DescriptionDataRequest(Action<Exception> error, Action<HttpDescriptionData> callback)
    {
        string requestPath = host + "/" + DESCRIPTION;
        // The key is the whole URL including host, so each host keeps its own saved copy.
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpDescriptionData = string.IsNullOrEmpty(savedData) ? new HttpDescriptionData() : JsonMapper.ToObject<HttpDescriptionData>(savedData);

        WWWForm form = new WWWForm();
        // form.headers is a dictionary of the headers this form would need; extra headers are
        // added to it. This overload of StartRequestProcess receives only the headers, not the
        // form.
        var headers = form.headers;
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpDescriptionData.etag);

        // null is passed for the fourth parameter here and in every call in this class.
        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            // Only this exact status line counts as unchanged. Any other response is parsed as
            // fresh data.
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpDescriptionData);
                }
            }
            else
            {
                httpDescriptionData = JsonMapper.ToObject<HttpDescriptionData>(response.text);
                // The etag comes from the response header rather than the body and is stored on
                // the object so the next call can send it back.
                httpDescriptionData.etag = response.responseHeaders["Etag"];

                // Saving after the etag is set keeps the cached JSON and its etag together. The
                // next call with the same URL reads this back in place of the empty default.
                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpDescriptionData));

                if (callback != null)
                {
                    callback(httpDescriptionData);
                }
            }
        });
    }

    /// <summary>
    /// Same cached, conditional read as DescriptionDataRequest, for the game data under data/game.
    /// A 304 hands back the PlayerPrefs copy unchanged.
    /// </summary>
    public void FullGameDataRequest(Action<Exception> error, Action<HttpFullGameData> callback)
    {
        string requestPath = host + "/" + GAME_FULL;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpFullGameData = string.IsNullOrEmpty(savedData) ? new HttpFullGameData() : JsonMapper.ToObject<HttpFullGameData>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpFullGameData.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpFullGameData);
                }
            }
            else
            {
                httpFullGameData = JsonMapper.ToObject<HttpFullGameData>(response.text);
                httpFullGameData.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpFullGameData));

                if (callback != null)
                {
                    callback(httpFullGameData);
                }
            }
        });
    }

    /// <summary>
    /// Posts notificationId, userName and authCode and parses the reply into HttpAuth. Nothing is
    /// cached and no tokens are sent. The signed-in methods below read their tokens from an
    /// HttpAuth like this one.
    /// </summary>
    public void GoogleAuthRequest(string notificationId, string userName, string authCode, Action<Exception> error, Action<HttpAuth> callback)
    {
        string requestPath = host + "/" + GOOGLE_AUTH;

        WWWForm form = new WWWForm();
        var headers = form.headers;
        form.AddField("notificationId", notificationId);
        form.AddField("userName", userName);
        form.AddField("authCode", authCode);
        headers.Add("version", Application.version);

        // Unlike the cached reads, this overload takes the form, so the fields go with the
        // request.
        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpAuth>(response.text));
            }
        });
    }

    /// <summary>
    /// Guest variant of the auth call: only notificationId is posted, and the reply is parsed into
    /// the same HttpAuth shape.
    /// </summary>
    public void GuestAuthRequest(string notificationId, Action<Exception> error, Action<HttpAuth> callback)
    {
        string requestPath = host + "/" + GUEST_AUTH;

        WWWForm form = new WWWForm();
        var headers = form.headers;
        form.AddField("notificationId", notificationId);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpAuth>(response.text));
            }
        });
    }

    /// <summary>
    /// Cached conditional read of the full character. Both tokens of httpAuth are sent along with
    /// the etag. httpAuth must be non-null, since its tokens are read before the request starts.
    /// </summary>
    public void FullCharacterDataRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpFullCharacter> callback)
    {
        string requestPath = host + "/" + CHARACTER_FULL;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpFullCharacter = string.IsNullOrEmpty(savedData) ? new HttpFullCharacter() : JsonMapper.ToObject<HttpFullCharacter>(savedData);
        
        WWWForm form = new WWWForm();
        var headers = form.headers;
        // verifyToken is derived from accessToken inside HttpAuth, so the two must come from the
        // same, up-to-date object.
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpFullCharacter.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpFullCharacter);
                }
            }
            else
            {
                httpFullCharacter = JsonMapper.ToObject<HttpFullCharacter>(response.text);
                httpFullCharacter.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpFullCharacter));

                if (callback != null)
                {
                    callback(httpFullCharacter);
                }
            }
        });
    }

    /// <summary>
    /// Same cached read for the shorter character record at the character path. The full and short
    /// records live under different keys, each with its own etag.
    /// </summary>
    public void CharacterRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpCharacter> callback)
    {
        string requestPath = host + "/" + CHARACTER;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpCharacter = string.IsNullOrEmpty(savedData) ? new HttpCharacter() : JsonMapper.ToObject<HttpCharacter>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpCharacter.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpCharacter);
                }
            }
            else
            {
                httpCharacter = JsonMapper.ToObject<HttpCharacter>(response.text);
                httpCharacter.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpCharacter));

                if (callback != null)
                {
                    callback(httpCharacter);
                }
            }
        });
    }

    /// <summary>
    /// Cached read of the battle list. The body is a bare JSON array, so it is parsed as
    /// HttpBattle[] and put in the battles field of the HttpBattles wrapper, which is what carries
    /// the etag and is saved.
    /// </summary>
    public void BattlesRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpBattles> callback)
    {
        string requestPath = host + "/" + BATTLE;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpBattles = string.IsNullOrEmpty(savedData) ? new HttpBattles() : JsonMapper.ToObject<HttpBattles>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpBattles.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpBattles);
                }
            }
            else
            {
                // The wrapper is reused, not rebuilt. Only battles and etag are overwritten, so
                // any other fields keep their cached values.
                httpBattles.battles = JsonMapper.ToObject<HttpBattle[]>(response.text);
                httpBattles.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpBattles));

                if (callback != null)
                {
                    callback(httpBattles);
                }
            }
        });
    }

    /// <summary>
    /// Cached read of battle statistics. Unlike the battle list, the body is a whole object parsed
    /// directly into HttpBattleStatistic.
    /// </summary>
    public void BattlestatisticRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpBattleStatistic> callback)
    {
        string requestPath = host + "/" + BATTLE_STATISTIC;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpBattleStatistic = string.IsNullOrEmpty(savedData) ? new HttpBattleStatistic() : JsonMapper.ToObject<HttpBattleStatistic>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpBattleStatistic.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpBattleStatistic);
                }
            }
            else
            {
                httpBattleStatistic = JsonMapper.ToObject<HttpBattleStatistic>(response.text);
                httpBattleStatistic.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpBattleStatistic));

                if (callback != null)
                {
                    callback(httpBattleStatistic);
                }
            }
        });
    }

    /// <summary>
    /// Cached read of transactions, handled like BattlesRequest: the array body fills the
    /// transactions field of the reused wrapper.
    /// </summary>
    public void TransactionsRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpTransactions> callback)
    {
        string requestPath = host + "/" + TRANSACTION;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpTransactions = string.IsNullOrEmpty(savedData) ? new HttpTransactions() : JsonMapper.ToObject<HttpTransactions>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpTransactions.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpTransactions);
                }
            }
            else
            {
                httpTransactions.transactions = JsonMapper.ToObject<HttpTransaction[]>(response.text);
                httpTransactions.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpTransactions));

                if (callback != null)
                {
                    callback(httpTransactions);
                }
            }
        });
    }

    /// <summary>
    /// Cached read of the current shipset at shipset/current, parsed as a single HttpShipset.
    /// </summary>
    public void CurrentShipsetRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + CURRENT_SHIPSET;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpShipset = string.IsNullOrEmpty(savedData) ? new HttpShipset() : JsonMapper.ToObject<HttpShipset>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpShipset.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpShipset);
                }
            }
            else
            {
                httpShipset = JsonMapper.ToObject<HttpShipset>(response.text);
                httpShipset.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpShipset));

                if (callback != null)
                {
                    callback(httpShipset);
                }
            }
        });
    }

    /// <summary>
    /// Cached read of all shipsets, where the array body fills the shipsets field.
    /// AddShipsetRequest posts to the same URL, but only this method reads or writes that cache
    /// entry.
    /// </summary>
    public void ShipsetsRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipsets> callback)
    {
        string requestPath = host + "/" + SHIPSET;
        string savedData = PlayerPrefs.GetString(requestPath, string.Empty);

        var httpShipsets = string.IsNullOrEmpty(savedData) ? new HttpShipsets() : JsonMapper.ToObject<HttpShipsets>(savedData);

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);
        headers.Add("If-None-Match", httpShipsets.etag);

        StartRequestProcess(requestPath, headers, error, null, delegate(WWW response)
        {
            if (response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
            {
                if (callback != null)
                {
                    callback(httpShipsets);
                }
            }
            else
            {
                httpShipsets.shipsets = JsonMapper.ToObject<HttpShipset[]>(response.text);
                httpShipsets.etag = response.responseHeaders["Etag"];

                PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(httpShipsets));

                if (callback != null)
                {
                    callback(httpShipsets);
                }
            }
        });
    }

    /// <summary>
    /// Posts to the shipset path and returns the created shipset with the response Etag copied onto
    /// it. The result is not saved to PlayerPrefs, so the cached list under the same URL stays as
    /// it was until ShipsetsRequest stores a new one.
    /// </summary>
    public void AddShipsetRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET;

        WWWForm form = new WWWForm();
        var headers = form.headers;
        // The only field is Unity's Time.time as text, the seconds since the game started, so its
        // value differs between calls.
        form.AddField("time", Time.time.ToString());
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            var shipset = JsonMapper.ToObject<HttpShipset>(response.text);
            shipset.etag = response.responseHeaders["Etag"];
            if (callback != null)
            {
                callback(shipset);
            }
        });
    }

    /// <summary>
    /// Posts the ship name to shipset/buy and passes on the parsed shipset. Nothing is cached, and
    /// unlike AddShipsetRequest no etag is copied.
    /// </summary>
    public void BuyShipRequest(HttpAuth httpAuth, string shipName, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET + "/" + BUY;

        WWWForm form = new WWWForm();
        form.AddField("shipName", shipName);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpShipset>(response.text));
            }
        });
    }

    /// <summary>
    /// Posts to shipset/sell with only the time field, so no ship name is part of the request. The
    /// reply is parsed as HttpShipset.
    /// </summary>
    public void SellShipRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET + "/" + SELL;

        WWWForm form = new WWWForm();
        form.AddField("time", Time.time.ToString());
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpShipset>(response.text));
            }
        });
    }

    /// <summary>
    /// Posts shipsetId to shipset/select. The returned shipset is not written to the
    /// shipset/current cache, which keeps its own copy and etag for CurrentShipsetRequest.
    /// </summary>
    public void SelectShipsetRequest(HttpAuth httpAuth, string shipsetId, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET + "/" + SELECT;

        WWWForm form = new WWWForm();
        form.AddField("shipsetId", shipsetId);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpShipset>(response.text));
            }
        });
    }

    /// <summary>
    /// Posts moduleId and slotId to shipset/module/buy and parses the reply as HttpShipset. Nothing
    /// is cached.
    /// </summary>
    public void BuyModuleRequest(HttpAuth httpAuth, string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET + "/" + MODULE + "/" + BUY;

        WWWForm form = new WWWForm();
        form.AddField("slotId", slotId);
        form.AddField("moduleId", moduleId);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpShipset>(response.text));
            }
        });
    }

    /// <summary>
    /// Counterpart of BuyModuleRequest at shipset/module/sell, sending the same two fields.
    /// </summary>
    public void SellModuleRequest(HttpAuth httpAuth, string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET + "/" + MODULE + "/" + SELL;

        WWWForm form = new WWWForm();
        form.AddField("moduleId", moduleId);
        form.AddField("slotId", slotId);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpShipset>(response.text));
            }
        });
    }

    /// <summary>
    /// Fetches a character's active shipset by putting characterId in the path; for example, id
    /// "42" gives H/shipset/characteractive/42. This overload takes the form but no headers, so
    /// neither tokens nor the version header are sent.
    /// </summary>
    public void CharacterShipsetRequest(string characterId, Action<Exception> error, Action<HttpShipset> callback)
    {
        string requestPath = host + "/" + SHIPSET_CHARACTER_ACTIVE + "/" + characterId;

        WWWForm form = new WWWForm();
        form.AddField("time", Time.time.ToString());

        StartRequestProcess(requestPath, form, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpShipset>(response.text));
            }
        });
    }

    /// <summary>
    /// Serializes the whole battle array to JSON in one form field, so the server gets a single
    /// string value. No headers are passed, and the callback carries no data because the response
    /// body is not read.
    /// </summary>
    public void AddBattlesRequest(HttpBattle[] battles, Action<Exception> error, Action callback)
    {
        string requestPath = host + "/" + BATTLE;

        WWWForm form = new WWWForm();
        form.AddField("battles", JsonMapper.ToJson(battles));

        StartRequestProcess(requestPath, form, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Posts a support message with three text fields and two files: the log as log.txt with
    /// content type text, and the screenshot as screenshot.png.
    /// </summary>
    public void SendEmailRequest(string email, string subject, string text, byte[] log, byte[] screenshot, Action<Exception> error, Action callback)
    {
        string requestPath = host + "/" + SUPPORT;

        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("subject", subject);
        form.AddField("text", text);
        form.AddBinaryData("log", log, "log.txt", "text");
        form.AddBinaryData("screenshot", screenshot, "screenshot.png", "image/png");
        // Read after AddBinaryData, so the form's headers describe the multipart body the files
        // need. No version or token headers are added.
        var headers = form.headers;

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Posts to battlebonus/{battleId} and parses the reply as a single HttpBattle; for example,
    /// "b1" gives H/battlebonus/b1. The battle list cache is left untouched.
    /// </summary>
    public void BattleBonusRequest(HttpAuth httpAuth, string battleId, Action<Exception> error, Action<HttpBattle> callback)
    {
        string requestPath = host + "/" + BATTLE_BONUS + "/" + battleId;

        WWWForm form = new WWWForm();
        form.AddField("time", Time.time.ToString());
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpBattle>(response.text));
            }
        });
    }

    /// <summary>
    /// Posts a store receipt to purchase/cry and parses the reply as HttpCharacter. The character
    /// cache is not updated.
    /// </summary>
    public void PurchaseCRYRequest(HttpAuth httpAuth, string receipt, Action<Exception> error, Action<HttpCharacter> callback)
    {
        string requestPath = host + "/" + PURCHASE_CRY;

        WWWForm form = new WWWForm();
        form.AddField("receipt", receipt);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpCharacter>(response.text));
            }
        });
    }

    /// <summary>
    /// Same shape as PurchaseCRYRequest, but posts a productId to purchase/cr instead of a receipt.
    /// </summary>
    public void PurchaseCRRequest(HttpAuth httpAuth, string productId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        string requestPath = host + "/" + PURCHASE_CR;

        WWWForm form = new WWWForm();
        form.AddField("productId", productId);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpCharacter>(response.text));
            }
        });
    }

    /// <summary>
    /// Posts licenseId to purchase/license. Like the other purchase calls, it returns HttpCharacter
    /// and caches nothing.
    /// </summary>
    public void LicenseRequest(HttpAuth httpAuth, string licenseId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        string requestPath = host + "/" + PURCHASE_LICENSE;

        WWWForm form = new WWWForm();
        form.AddField("licenseId", licenseId);
        var headers = form.headers;
        headers.Add("verification-token", httpAuth.verifyToken);
        headers.Add("access-token", httpAuth.accessToken);
        headers.Add("version", Application.version);

        StartRequestProcess(requestPath, form, headers, error, null, delegate(WWW response)
        {
            if (callback != null)
            {
                callback(JsonMapper.ToObject<HttpCharacter>(response.text));
            }
        });
    }
}
