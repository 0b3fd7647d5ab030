using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Keyed token over an access token: the hex HMAC-SHA256 of the access token under the key. The
/// server computes the same to check the verification-token header.
/// </summary>
public class VerifyRequest
{
	private byte[] m_key;

	public VerifyRequest(string key)
	{
		m_key = Encoding.UTF8.GetBytes(key);
	}

	public string GetToken(string accessToken)
	{
		using (HMACSHA256 hmac = new HMACSHA256(m_key)) {
			return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(accessToken))).ToLowerInvariant();
		}
	}
}
