/*
 * Provides static hashing and symmetric-encryption helpers. The hashing path is SHA1 and
 * HMAC-SHA1. GetCheckSum uses SHA1 of the data as an HMAC key over a 30-second time slot from
 * TimeStamp, so its result changes as the clock moves. The 3DES and AES helpers are layered:
 * string wrappers convert between UTF-8 text and Base64, overloads choose the padding and key
 * encoding, and each call ends in Encrypt3DES_ECB, Decrypt3DES_ECB or EncryptAES_ECB, which build
 * a fresh provider in ECB mode for every call. No state is shared between calls, so the methods
 * can be called in any order.
 */
using System;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class MySecurity
{
	/// <summary>
	/// The constructor does nothing; all members are static, so an instance carries no state.
	/// </summary>
	public MySecurity()
    {
	}

	public static System.Boolean IsArrayNullOrZero<T>(T[] source)
	{
	    // Both null and zero-length count as empty; each encrypt and decrypt entry point uses this
	    // to return false with a null output before any cipher work starts.
	    return (source == null || source.Length == 0);
	}

    public static int TimeStamp(float addHour)
    {
        // The epoch has an unspecified DateTimeKind, but Subtract compares only ticks, so the
        // result is the seconds from 1970-01-01 to the current UTC time shifted by addHour.
        DateTime timeStampStart = new DateTime(1970, 1, 1);
        DateTime utcNow = DateTime.UtcNow.AddHours(addHour);
        // Convert.ToInt32 rounds TotalSeconds to the nearest integer (halves go to even, so 2.5
        // becomes 2), and it throws OverflowException once the count passes Int32.MaxValue.
        return Convert.ToInt32(utcNow.Subtract(timeStampStart).TotalSeconds);
    }


    #region SHA1 & HMACSHA1
	
	/// <summary>
	/// 雜湊運算20 Bytes回傳。
	/// </summary>
	public static byte[] SHA1( byte[] sourceData )
	{
		if( sourceData == null )
		{
			// A null input gives null instead of a digest; SHA1Base64 passes that null to
			// Convert.ToBase64String, which throws ArgumentNullException.
			return null;
		}
		
		//SHA1CryptoServiceProvider只有Provider
		SHA1 sha1 = new SHA1CryptoServiceProvider();
		// Any non-null input gives a 20-byte digest, including an empty array.
		return sha1.ComputeHash( sourceData );
	}


	/// <summary>
	/// 雜湊運算20 Bytes，並傳出Base64的字串。
	/// </summary>
	public static string SHA1Base64( byte[] sourceData )
	{
		// A 20-byte digest always encodes to 28 Base64 characters ending in a single '='.
		return Convert.ToBase64String( SHA1( sourceData ) );
	}

	
	/// <summary>
	/// 利用HMAC與SHA1將指定的byte[]做Hash後回傳Base64字串。
	/// </summary>
	public static string HMACSHA1Base64( byte[] sourceBytes, byte[] keyBytes )
	{
		if( sourceBytes == null || keyBytes == null )
		{
			// A null message or key gives string.Empty, which callers cannot tell apart from a
			// real result by type alone.
			return string.Empty;
		}
		
		// The parameterless constructor generates its own random key, so the key assignment below
		// is required for a repeatable MAC.
		HMACSHA1 hmacSHA1 = new HMACSHA1();
		
		//keyGenerator的Key值設定，SHA1的key length為512位元(64Bytes)。
		//建構式有誤．當key中的資料大於512位元之後，Key將=這個KeySHA1運算出來的值。
		hmacSHA1.Key = keyBytes;
		
		// The 20-byte MAC comes back as a 28-character Base64 string.
		return Convert.ToBase64String( hmacSHA1.ComputeHash( sourceBytes ) );
	}
	
	/// <summary>
	/// 利用HMAC位到時間將指定的字串值做SHA1編碼成Checksum回傳。
	/// </summary>
	public static string GetCheckSum( byte[] sourceData )
	{
		if( sourceData == null || sourceData.Length == 0 )
		{
            // Null or empty data returns string.Empty without touching the clock.
            return string.Empty;
		}
		
		// The message is the decimal text of the Unix seconds divided by 30 with integer division,
		// and the key is the 20-byte SHA1 of the data. For example, seconds 90 and 119 both give
		// "3" and 120 gives "4", so the same data yields the same checksum only inside one
		// 30-second slot.
		return MySecurity.HMACSHA1Base64( Encoding.UTF8.GetBytes( string.Empty + (MySecurity.TimeStamp( 0 )/ 30))
		                                                           , MySecurity.SHA1( sourceData ) );
	}
	
	#endregion
	
	#region 3DES加解密(簡易版)
	
	/// <summary>
	/// 利用PKCS7之3DES編碼演算法加密。
	/// </summary>
	public static string Encrypt3DES_ECB_PKCS7( string strSource, string key )
	{
		if( string.IsNullOrEmpty( strSource ) || string.IsNullOrEmpty( key ) )
		{
			// Empty text or key returns string.Empty before any encoding.
			return string.Empty;
		}
		
		byte[] bTargetTemp = null;
		// The key is encoded as UTF-8 and passed to the byte[] key overload, so the ASCII
		// conversion of the string-key overloads is not used here. The bool result is ignored
		// because non-empty text always gives non-empty bytes.
		Encrypt3DES_ECB_PKCS7( Encoding.UTF8.GetBytes( strSource ), out bTargetTemp, Encoding.UTF8.GetBytes( key ) );
		
		// PKCS7 output is always a multiple of 8 bytes and is returned as Base64.
		return Convert.ToBase64String( bTargetTemp );
	}
	
	/// <summary>
	/// 利用PKCS7之3DES編碼演算法解密。
	/// </summary>
	public static string Decrypt3DES_ECB_PKCS7( string strSource, string key )
	{
		if( string.IsNullOrEmpty( strSource ) || string.IsNullOrEmpty( key ) )
		{
			return string.Empty;
		}
		
		byte[] bTargetTemp = null;
		// Input that is not valid Base64 throws FormatException, and a wrong key or broken PKCS7
		// padding throws CryptographicException from the decryptor.
		Decrypt3DES_ECB_PKCS7( Convert.FromBase64String( strSource ), out bTargetTemp, Encoding.UTF8.GetBytes( key ) );
		
		return Encoding.UTF8.GetString( bTargetTemp );
	}
	
	
	/// <summary>
	/// 利用Zeros之3DES編碼演算法加密。
	/// </summary>
	public static string Encrypt3DES_ECB_Zeros( string strSource, string key )
	{
		if( string.IsNullOrEmpty( strSource ) || string.IsNullOrEmpty( key ) )
		{
			return string.Empty;
		}
		
		byte[] bTargetTemp = null;
		// With Zeros padding the ciphertext is the UTF-8 length rounded up to a multiple of 8, so
		// 8 bytes of text give 8 bytes, not 16.
		Encrypt3DES_ECB_Zeros( Encoding.UTF8.GetBytes( strSource ), out bTargetTemp, Encoding.UTF8.GetBytes( key ) );
		
		return Convert.ToBase64String( bTargetTemp );
	}
	
	/// <summary>
	/// 利用Zeros之3DES編碼演算法解密。
	/// </summary>
	public static string Decrypt3DES_ECB_Zeros( string strSource, string key )
	{
		if( string.IsNullOrEmpty( strSource ) || string.IsNullOrEmpty( key ) )
		{
			return string.Empty;
		}
		
		byte[] bTargetTemp = null;
		Decrypt3DES_ECB_Zeros( Convert.FromBase64String( strSource ), out bTargetTemp, Encoding.UTF8.GetBytes( key ) );
		
		// Zeros padding cannot be told apart from data, so every trailing '\0' is trimmed,
		// including any that were part of the original text.
		return Encoding.UTF8.GetString( bTargetTemp ).TrimEnd( '\0' );
	}
	#endregion

	
	#region 3DES_ECB加解密
	
	/// <summary>
	/// 利用PKCS7編碼演算法加密。
	/// key必須是ASCII編碼。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, string key )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// Encoding.ASCII turns each non-ASCII character of the key into '?', so such keys collide
		// with other keys.
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), sourceBytes.Length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法加密。
	/// key必須是ASCII編碼。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, string key )
	{	
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), sourceBytes.Length, PaddingMode.Zeros );
	}
	
	/// <summary>
	/// 利用PKCS7編碼演算法加密。設定length可以加密前n個bytes。
	/// key必須是ASCII編碼。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, string key, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// Only the first length bytes are encrypted; a length larger than the array makes
		// TransformFinalBlock throw ArgumentException.
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法加密。設定length可以加密前n個bytes。
	/// key必須是ASCII編碼。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, string key, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), length, PaddingMode.Zeros );
	}
	
	
	/// <summary>
	/// 利用PKCS7編碼演算法加密。
	/// key為byte格式。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// This overload uses the key bytes exactly as given and covers the whole array.
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, sourceBytes.Length, PaddingMode.PKCS7 );
	}

	/// <summary>
	/// 利用Zeros編碼演算法加密。
	/// key為byte格式。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, sourceBytes.Length, PaddingMode.Zeros );
	}
	
	/// <summary>
	/// 利用PKCS7編碼演算法加密。設定length可以加密前n個bytes。
	/// key為byte格式。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法加密。設定length可以加密前n個bytes。
	/// key為byte格式。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes, int length )
	{
        if (IsArrayNullOrZero(sourceBytes))
		{
			targetBytes = null;
			return false;
		}
		
		return Encrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, length, PaddingMode.Zeros );
	}
	
	/// <summary>
	/// 利用欲傳入padding方式加密。設定length可以加密前n個bytes。
	/// key為byte格式。
	/// 加密後回傳bytes。
	/// </summary>
	public static Boolean Encrypt3DES_ECB( byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes, int length, PaddingMode padding )
	{
		// The core method repeats the guard because it is public and can be called directly.
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// A new provider is made for each call; TripleDES accepts only 16- or 24-byte keys, and
		// other sizes throw CryptographicException when Key is set.
		TripleDESCryptoServiceProvider _TripleDES = new TripleDESCryptoServiceProvider();
		
		//start init the triple-des provider
		_TripleDES.Key = keyBytes;
		// ECB encrypts each 8-byte block on its own with no IV, so equal plaintext blocks always
		// give equal ciphertext blocks.
		_TripleDES.Mode = CipherMode.ECB;
		// Padding decides the output size. For 5 bytes both modes give 8. For 8 bytes PKCS7 gives
		// 16, adding a full block of 0x08, while Zeros gives 8.
		_TripleDES.Padding = padding;
		ICryptoTransform encryptor = _TripleDES.CreateEncryptor();
		// perform encryption
		targetBytes = encryptor.TransformFinalBlock( sourceBytes, 0, length );
		
		// Once this line is reached the result is always true; bad keys or lengths surface as
		// exceptions, not as false.
		return true;
	}
	
	/// <summary>
	/// 利用PKCS7編碼演算法解密。
	/// key必須是ASCII編碼。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, string key )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// Decryption must use the same key encoding and padding as encryption, or the output is
		// garbage or PKCS7 removal throws.
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), sourceBytes.Length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法解密。
	/// key必須是ASCII編碼。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, string key )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), sourceBytes.Length, PaddingMode.Zeros );
	}
	
	/// <summary>
	/// 利用PKCS7編碼演算法解密。設定length可以解密前n個bytes。
	/// key必須是ASCII編碼。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, string key, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// For decryption, length must be a multiple of 8, since ciphertext is made of whole
		// blocks.
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法解密。設定length可以解密前n個bytes。
	/// key必須是ASCII編碼。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, string key, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, Encoding.ASCII.GetBytes( key ), length, PaddingMode.Zeros );
	}
	
	
	/// <summary>
	/// 利用PKCS7編碼演算法解密。
	/// key為byte格式。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, sourceBytes.Length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法解密。
	/// key為byte格式。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_Zeros(byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, sourceBytes.Length, PaddingMode.Zeros );
	}
	
	/// <summary>
	/// 利用PKCS7編碼演算法解密。設定length可以解密前n個bytes。
	/// key為byte格式。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, length, PaddingMode.PKCS7 );
	}
	
	/// <summary>
	/// 利用Zeros編碼演算法解密。設定length可以解密前n個bytes。
	/// key為byte格式。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, byte[] keyBytes, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		return Decrypt3DES_ECB( sourceBytes, out targetBytes, keyBytes, length, PaddingMode.Zeros );
	}
	
	/// <summary>
	/// 利用欲傳入padding方式解密。設定length可以解密前n個bytes。
	/// key為byte格式。
	/// 解密後回傳bytes。
	/// </summary>
	public static Boolean Decrypt3DES_ECB( byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes, int length, PaddingMode padding )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// This mirrors Encrypt3DES_ECB with the same key-size and ECB rules, but runs the
		// decryptor.
		TripleDESCryptoServiceProvider _TripleDES = new TripleDESCryptoServiceProvider();
		
		//start init the triple-des provider
		_TripleDES.Key = keyBytes;
		_TripleDES.Mode = CipherMode.ECB;
		_TripleDES.Padding = padding;
		
		// With PKCS7 the decryptor strips the padding bytes; with Zeros the padding zeros stay in
		// targetBytes.
		ICryptoTransform decryptor = _TripleDES.CreateDecryptor();
		// perform decryption
		targetBytes = decryptor.TransformFinalBlock( sourceBytes, 0, length );
		
		// As with encryption, failures throw instead of returning false.
		return true;
	}

	#endregion

	#region AES_ECB加解密
	/// <summary>
	/// The AES wrappers follow the same pattern as the 3DES byte-key overloads: guard, then
	/// delegate with the whole array or the given length.
	/// </summary>
	public static Boolean EncryptAES_ECB_PKCS7(byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes)
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		return EncryptAES_ECB(sourceBytes, out targetBytes, keyBytes, sourceBytes.Length, PaddingMode.PKCS7);
	}
		
	public static Boolean EncryptAES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		return EncryptAES_ECB(sourceBytes, out targetBytes, keyBytes, sourceBytes.Length, PaddingMode.Zeros);
	}
	
	public static Boolean EncryptAES_ECB_PKCS7( byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		return EncryptAES_ECB(sourceBytes, out targetBytes, keyBytes, length, PaddingMode.PKCS7);
	}

	public static Boolean EncryptAES_ECB_Zeros( byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes, int length )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		return EncryptAES_ECB(sourceBytes, out targetBytes, keyBytes, length, PaddingMode.Zeros);
	}

	public static Boolean EncryptAES_ECB( byte[] sourceBytes, out byte[] targetBytes, 
										byte[] keyBytes, int length, PaddingMode padding )
	{
		if( IsArrayNullOrZero( sourceBytes ) )
		{
			targetBytes = null;
			return false;
		}
		
		// RijndaelManaged defaults to a 128-bit block, which makes this AES with 16-byte blocks;
		// the key must be 16, 24 or 32 bytes.
		RijndaelManaged _RijndaelManaged = new RijndaelManaged();
		
		//start init the rijndael provider
		_RijndaelManaged.Key = keyBytes;
		_RijndaelManaged.Mode = CipherMode.ECB;
		// With 16-byte blocks, 20 bytes of input become 32 bytes under either padding, and 16
		// bytes become 32 under PKCS7 but stay 16 under Zeros.
		_RijndaelManaged.Padding = padding;
		
		ICryptoTransform encryptor = _RijndaelManaged.CreateEncryptor();
		// perform encryption
		targetBytes = encryptor.TransformFinalBlock( sourceBytes, 0, length );
		
		// This always returns true when reached, like the 3DES core.
		return true;
	}
	#endregion
	
	
}
