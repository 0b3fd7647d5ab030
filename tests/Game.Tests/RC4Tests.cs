/*
 * Checks that RC4 encoding with one key is undone by decoding with a new instance under the same
 * key, and that a second key gives different encoded bytes.
 */
using System.Text;
using Xunit;

public class RC4Tests
{
	[Fact]
	public void RoundTripRestoresInputAndKeysGiveDifferentStreams()
	{
		byte[] plain = Encoding.UTF8.GetBytes("{\"messageType\":1,\"accessToken\":\"abc\"}");

		byte[] encoded = new RC4(Encoding.UTF8.GetBytes("key-one")).Encode(plain, plain.Length);
		byte[] decoded = new RC4(Encoding.UTF8.GetBytes("key-one")).Decode(encoded, encoded.Length);
		byte[] other = new RC4(Encoding.UTF8.GetBytes("key-two")).Encode(plain, plain.Length);

		Assert.NotEqual(plain, encoded);
		Assert.Equal(plain, decoded);
		Assert.NotEqual(encoded, other);
	}
}
