using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BackendTests : IDisposable
{
	GameServer m_server;

	/// The client's objects as its first scene holds them, pointed at a game-server stand-in on a
	/// free port, signed in as a guest through the start screen's flow, which ends in the hangar.
	public BackendTests()
	{
		Play.Reset();
		Application.version = "1.0";
		// Port 0 lets the system pick a free port, which m_server.port then reports.
		m_server = GameServer.Start(new GameServer.Settings { port = 0 });
		GameObject application = new GameObject("application");
		UnityEngine.Object.DontDestroyOnLoad(application);
		application.AddComponent<GameNetworking>();
		ApplicationManager manager = application.AddComponent<ApplicationManager>();
		// Its Start would run the whole client start (the training mission); here only the backend.
		manager.enabled = false;
		manager.isGuest = true;
		application.AddComponent<BackendManager>().host = "http://127.0.0.1:" + m_server.port;
		application.AddComponent<UserManager>();
		application.AddComponent<StartScreenManager>().Init();
		Assert.True(Play.UntilAnswered(() => SceneManager.GetActiveScene().name == "hangar"));
		Assert.True(Call<HttpFullGameData>(BackendManager.FetchFullGameData) != null);
	}

	public void Dispose()
	{
		m_server.Stop();
	}

	/// Runs a backend call to its answer: the callback's value, or the error's code.
	static T Call<T>(Action<Action<Exception>, Action<T>> request) where T : class
	{
		string error;
		return Call(request, out error);
	}

	static T Call<T>(Action<Action<Exception>, Action<T>> request, out string error) where T : class
	{
		T answer = null;
		string failure = null;
		// The error code a test sees is the exception's message.
		request(e => failure = e.Message, a => answer = a);
		// Waits for whichever comes first, the answer or the failure; a call that never answers
		// fails here.
		Assert.True(Play.UntilAnswered(() => answer != null || failure != null));
		error = failure;
		return answer;
	}

	[Fact]
	public void GuestBuysAShipAndAModuleSellsItAndTheSecondFetchIsCached()
	{
		UserInfo user = UserManager.Instance.userInfo;
		double credits = user.credits;
		HttpShip ship = BackendManager.GetShip("57c2bc50555c3588345afd9d");
		HttpModule gun = BackendManager.GetModule("57c4324d2dd1540c24d30e57");

		Assert.Equal(ship._id, Call<HttpShipset>((e, c) => BackendManager.BuyShip(ship._id, e, c)).shipId);
		Assert.Equal(gun._id, Call<HttpShipset>((e, c) => BackendManager.BuyModule(gun._id, "0", e, c)).weapons[0]);
		Assert.NotEqual(gun._id, Call<HttpShipset>((e, c) => BackendManager.SellModule(gun._id, "0", e, c)).weapons[0]);

		// Only messages logged from here on are caught, so the purchase calls above cannot add a
		// "304 Not Modified".
		string log = "";
		Application.logMessageReceived += (condition, stack, type) => log += condition;
		HttpCharacter first = Call<HttpCharacter>(BackendManager.FetchCharacter);
		// Worked example: 10000 credits, ship 3000, gun 500, sellTax 0.2 gives 10000 - 3000 - 500
		// + 400 = 6900, compared to 3 decimals.
		Assert.Equal(credits - ship.price - gun.price + gun.price * (1 - first.sellTax), first.credits, 3);
		Assert.DoesNotContain("304 Not Modified", log);
		// The second fetch is answered 304 and must still yield the same credits.
		HttpCharacter second = Call<HttpCharacter>(BackendManager.FetchCharacter);
		Assert.Contains("304 Not Modified", log);
		Assert.Equal(first.credits, second.credits);
		// The fetch also writes the credits into the UserManager's userInfo.
		Assert.Equal(first.credits, user.credits, 3);
	}

	[Fact]
	public void ShortBalanceUnknownTokenWrongVersionAndUnpaidPurchaseComeBackAsErrors()
	{
		string error;
		Call<HttpShipset>((e, c) => BackendManager.BuyShip("58d9395954c0765810c5fc3d", e, c), out error);
		Assert.Equal("not-enough-credits", error);
		Call<HttpCharacter>((e, c) => BackendManager.PurchaseCRY("receipt", e, c), out error);
		Assert.Equal("not-paid", error);

		// The version goes back to 1.0 before the token check, so that check fails for the token
		// alone.
		Application.version = "0.9";
		Call<HttpCharacter>(BackendManager.FetchCharacter, out error);
		Assert.Equal("Wrong version", error);

		Application.version = "1.0";
		BackendManager.SetAuth(new HttpAuth("unknown-token"));
		Call<HttpCharacter>(BackendManager.FetchCharacter, out error);
		Assert.Equal("unauthorized", error);
	}
}
