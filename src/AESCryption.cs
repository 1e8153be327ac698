using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-256-CBC with Base64 text. Argument order is (text, iv, key). The key is the SHA-256 of the
/// key text and the IV the first 16 bytes of the SHA-256 of the iv text, so any text works.
/// </summary>
public static class AESCryption
{
    public static string Encrypt(string text, string iv, string key)
    {
        using (Aes aes = Create(iv, key))
        {
            byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV));
        }
    }

    /// <summary>
    /// "" decrypts to "".
    /// </summary>
    public static string Decrypt(string text, string iv, string key)
    {
        if (string.IsNullOrEmpty(text)) return string.Empty;
        using (Aes aes = Create(iv, key))
        {
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
        }
    }

    static Aes Create(string iv, string key)
    {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        aes.IV = SHA256.HashData(Encoding.UTF8.GetBytes(iv)).AsSpan(0, 16).ToArray();
        return aes;
    }
}
