/*
 * Checks MySecurity's SHA-1, HMAC-SHA1, AES and 3DES helpers against fixed outputs and round
 * trips, and how they answer empty or null input. It also checks that ServerVerifyTool's 3DES text
 * form round-trips without '+' or '/'. Hex turns byte results into lowercase hex to compare with
 * the expected strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// J6 MySecurity and J11 the wire cipher of ServerVerifyTool.
public class SecurityTests
{
	/// <summary>
	/// 24 characters long, used as the 3DES key in every round trip here.
	/// </summary>
	const string Key = "0123456789abcdefghijklmn";

	static string Hex(byte[] data)
	{
		return Convert.ToHexString(data).ToLowerInvariant();
	}

	[Fact]
	public void HashesAndAesMatchKnownVectors()
	{
		Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(MySecurity.SHA1(Encoding.ASCII.GetBytes("abc"))));
		Assert.Equal(Convert.ToBase64String(Convert.FromHexString("de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9")),
			MySecurity.HMACSHA1Base64(Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog"), Encoding.ASCII.GetBytes("key")));

		byte[] aes;
		Assert.True(MySecurity.EncryptAES_ECB_Zeros(Convert.FromHexString("00112233445566778899aabbccddeeff"), out aes, Convert.FromHexString("000102030405060708090a0b0c0d0e0f")));
		Assert.Equal("69c4e0d86a7b0430d8cdb78070b4c55a", Hex(aes));
	}

	[Fact]
	public void CheckSumIsTheDataHashKeyedOverTheThirtySecondWindow()
	{
		byte[] data = Encoding.UTF8.GetBytes("payload");
		// The checksum is rebuilt independently from the Unix time: seconds rounded, then divided
		// by 30. For example, 1,000,000,015.6 s rounds to 1000000016, and 1000000016 / 30 gives
		// 33333333. Note HashData takes the key first, so the SHA-1 of the data is the key and the
		// window's decimal text is the message. The result is base64.
		long window = (long)Math.Round((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds) / 30;
		Assert.Equal(Convert.ToBase64String(HMACSHA1.HashData(SHA1.HashData(data), Encoding.UTF8.GetBytes(window.ToString()))), MySecurity.GetCheckSum(data));
	}

	[Fact]
	public void TripleDesRoundTripsWithEachPadding()
	{
		string text = "hello, 世界";
		Assert.Equal(text, MySecurity.Decrypt3DES_ECB_PKCS7(MySecurity.Encrypt3DES_ECB_PKCS7(text, Key), Key));
		Assert.Equal(text, MySecurity.Decrypt3DES_ECB_Zeros(MySecurity.Encrypt3DES_ECB_Zeros(text, Key), Key));
		// 3DES works in 8-byte blocks and PKCS7 always adds padding, so 8 bytes of input give 16.
		// Zero padding adds nothing to a whole block, leaving 8.
		Assert.Equal(16, Convert.FromBase64String(MySecurity.Encrypt3DES_ECB_PKCS7("12345678", Key)).Length);
		Assert.Equal(8, Convert.FromBase64String(MySecurity.Encrypt3DES_ECB_Zeros("12345678", Key)).Length);

		byte[] data = Encoding.UTF8.GetBytes(text);
		byte[] sealedData, opened;
		Assert.True(MySecurity.Encrypt3DES_ECB_PKCS7(data, out sealedData, Key));
		Assert.True(MySecurity.Decrypt3DES_ECB_PKCS7(sealedData, out opened, Key));
		Assert.Equal(data, opened);
		// With the extra 8 passed here, only the first 8 bytes of the input come back after the
		// round trip.
		Assert.True(MySecurity.Encrypt3DES_ECB_Zeros(data, out sealedData, Key, 8));
		Assert.True(MySecurity.Decrypt3DES_ECB_Zeros(sealedData, out opened, Key));
		Assert.Equal(data[..8], opened);
	}

	[Fact]
	public void EmptyInputAnswersEmpty()
	{
		byte[] target;
		Assert.Equal(string.Empty, MySecurity.Encrypt3DES_ECB_PKCS7(string.Empty, Key));
		Assert.Equal(string.Empty, MySecurity.Decrypt3DES_ECB_Zeros("AAAAAAAAAAA=", string.Empty));
		// Failure shows as a false return, and the out array is left null.
		Assert.False(MySecurity.Encrypt3DES_ECB_Zeros(new byte[0], out target, Key));
		Assert.Null(target);
		Assert.False(MySecurity.EncryptAES_ECB_PKCS7(null, out target, new byte[16]));
		Assert.Null(MySecurity.SHA1(null));
		Assert.Equal(string.Empty, MySecurity.HMACSHA1Base64(null, new byte[1]));
		Assert.Equal(string.Empty, MySecurity.GetCheckSum(new byte[0]));
	}

	[Fact]
	public void WireCipherRoundTripsAsUrlSafeText()
	{
		string json = "{\"account\":\"" + new string('x', 200) + "\",\"name\":\"世界\"}";
		// Plain base64 of this ciphertext does contain '+' or '/'. That is what makes the next
		// check show the wire form replacing them.
		Assert.Matches("[+/]", MySecurity.Encrypt3DES_ECB_Zeros(json, Key));
		string wire = ServerVerifyTool.Encrypt3DES(json, Key);
		Assert.DoesNotMatch("[+/]", wire);
		Assert.Equal(json, ServerVerifyTool.Decrypt3DES(wire, Key));

		byte[] data = Encoding.UTF8.GetBytes(json);
		byte[] sealedData, opened;
		Assert.True(ServerVerifyTool.Encrypt3DES(data, out sealedData, Key));
		Assert.True(ServerVerifyTool.Decrypt3DES(sealedData, out opened, Key));
		Assert.Equal(data, opened);
		Assert.False(ServerVerifyTool.Encrypt3DES(new byte[0], out sealedData, Key));
	}
}
