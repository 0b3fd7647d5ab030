// Stand-in for the Google Play Games sign-in plug-in (PlayGamesPlatform, and Social.localUser that
// it signs in): no service is reached. One local player is signed in, named by the PLAYGAMES_USER
// environment variable (or PlayGamesPlatform.userName; "Player" by default). GetServerAuthCode
// answers Success with the code a game server accepts for that name:
//   authCode = lowercase hex of HMAC-SHA256(key: UTF-8 of the shared key, data: UTF-8 of the name)
// where the shared key is the PLAYGAMES_AUTH_KEY environment variable (or PlayGamesPlatform.authKey;
// "local-auth-key" by default). A game-server stand-in computes the same with the same key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

		public static string userName = Environment.GetEnvironmentVariable("PLAYGAMES_USER") ?? "Player";
		public static string authKey = Environment.GetEnvironmentVariable("PLAYGAMES_AUTH_KEY") ?? "local-auth-key";

		public void GetServerAuthCode(Action<BasicApi.CommonStatusCodes, string> callback)
		{
			byte[] code = HMACSHA256.HashData(Encoding.UTF8.GetBytes(authKey), Encoding.UTF8.GetBytes(userName));
			callback(BasicApi.CommonStatusCodes.Success, Convert.ToHexStringLower(code));
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes { Success }
}

namespace UnityEngine
{
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();

		public class LocalUser
		{
			public string userName { get { return GooglePlayGames.PlayGamesPlatform.userName; } }
		}
	}
}
