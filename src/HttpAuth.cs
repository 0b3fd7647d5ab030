/*
 * Holds an access token and a verification token computed from it by VerifyRequest. The
 * one-argument constructor fills both; the empty constructor fills neither.
 */
using UnityEngine;
using System.Security.Cryptography;

public class HttpAuth{
	public string accessToken;
	public string verifyToken;

	public HttpAuth(){
	}

	public HttpAuth(string inputAccessToken){
		accessToken = inputAccessToken;
		UpdateVerifyToken();
	}
	
	/// <summary>
	/// Call again whenever accessToken changes, or the two headers sent together will no longer
	/// match.
	/// </summary>
	public void UpdateVerifyToken(){
		var verifyRequest = new VerifyRequest ("YOUR_VERIFY_KEY");

		verifyToken = verifyRequest.GetToken (accessToken);

	}	
}
