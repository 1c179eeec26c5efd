using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts user files with a passphrase: AES-256 with a key derived from the passphrase, stored as
/// Base64 of salt, IV and cipher text. Safe to call from the file threads.
/// </summary>
public static class StringCipher
{
    const int SaltSize = 16;
    const int KeySize = 32;
    const int DerivationIterations = 10000;

    /// <summary>
    /// With optimizeCryptography the salt is fixed per passphrase, so its derived key is computed once
    /// and reused by every later call.
    /// </summary>
    static readonly ConcurrentDictionary<string, byte[]> optimizedKeys = new ConcurrentDictionary<string, byte[]>();

    public static string Encrypt(string plainText, string passPhrase, bool optimizeCryptography)
    {
        byte[] salt = optimizeCryptography ? FixedSalt(passPhrase) : RandomNumberGenerator.GetBytes(SaltSize);
        using (Aes aes = Aes.Create())
        {
            aes.Key = DeriveKey(passPhrase, salt, optimizeCryptography);
            aes.GenerateIV();
            byte[] cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            byte[] result = new byte[SaltSize + aes.IV.Length + cipherText.Length];
            salt.CopyTo(result, 0);
            aes.IV.CopyTo(result, SaltSize);
            cipherText.CopyTo(result, SaltSize + aes.IV.Length);
            return Convert.ToBase64String(result);
        }
    }

    public static string Decrypt(string cipherText, string passPhrase, bool optimizeCryptography)
    {
        byte[] data = Convert.FromBase64String(cipherText.Trim());
        byte[] salt = new byte[SaltSize];
        Array.Copy(data, salt, SaltSize);
        using (Aes aes = Aes.Create())
        {
            bool cached = optimizeCryptography && salt.AsSpan().SequenceEqual(FixedSalt(passPhrase));
            aes.Key = DeriveKey(passPhrase, salt, cached);
            byte[] iv = new byte[aes.BlockSize / 8];
            Array.Copy(data, SaltSize, iv, 0, iv.Length);
            byte[] plain = aes.DecryptCbc(data.AsSpan(SaltSize + iv.Length), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }

    static byte[] FixedSalt(string passPhrase)
    {
        return SHA256.HashData(Encoding.UTF8.GetBytes("salt:" + passPhrase)).AsSpan(0, SaltSize).ToArray();
    }

    static byte[] DeriveKey(string passPhrase, byte[] salt, bool reuse)
    {
        if (reuse)
            return optimizedKeys.GetOrAdd(passPhrase, p => Rfc2898DeriveBytes.Pbkdf2(p, salt, DerivationIterations, HashAlgorithmName.SHA256, KeySize));
        return Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, DerivationIterations, HashAlgorithmName.SHA256, KeySize);
    }
}
