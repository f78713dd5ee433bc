/*
 * Provides 3DES helpers for request and reply bodies. The byte-array pair uses
 * TripleDESCryptoServiceProvider in ECB mode with PKCS7 padding, and returns false with a null
 * output on null or empty input. The string pair, which ServerCommunicate uses, delegates to
 * MySecurity. It maps '+' and '/' in the cipher text to '-' and '_' on the way out, and back on
 * the way in.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;


public class ServerVerifyTool : MonoBehaviour
{
    public static bool Encrypt3DES(byte[] orgData, out byte[] encryptData, string key)
    {
        if (orgData == null || orgData.Length == 0)
        {
            encryptData = null;
            return false;
        }

        TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
        // The key is the UTF-8 bytes of the string. TripleDES accepts only 16- or 24-byte keys and
        // throws otherwise.
        des.Key = Encoding.UTF8.GetBytes(key);
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        ICryptoTransform EncryptorTransfrom = des.CreateEncryptor();
        encryptData = EncryptorTransfrom.TransformFinalBlock(orgData, 0, orgData.Length);
        return true;
    }
    public static bool Decrypt3DES(byte[] encryptData, out byte[] decryptData, string key)
    {
        if (encryptData == null || encryptData.Length == 0)
        {
            decryptData = null;
            return false;
        }

        TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
        des.Key = Encoding.UTF8.GetBytes(key);
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        ICryptoTransform DecryptorTransfrom = des.CreateDecryptor();
        decryptData = DecryptorTransfrom.TransformFinalBlock(encryptData, 0, encryptData.Length);
        return true;
    }
    public static string Encrypt3DES(string strString, string key)
    {
        string encryptString = string.Empty;
        ///自定义加密过程

        encryptString = MySecurity.Encrypt3DES_ECB_Zeros(strString, key);
        encryptString = encryptString.Replace("+", "-");
        encryptString = encryptString.Replace("/", "_");

        return encryptString;
    }

    public static string Decrypt3DES(string strString, string key)
    {
        string decryptString = string.Empty;
        ///自定义解密过程
        strString = strString.Replace("-", "+");
        strString = strString.Replace("_", "/");
        decryptString = MySecurity.Decrypt3DES_ECB_Zeros(strString, key);

        // Removes every NUL character from the decrypted text, including any in the middle.
        return decryptString.Replace("\0", string.Empty);
    }
}
