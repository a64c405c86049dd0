using System.Security.Cryptography;
using System.Text;

namespace KadSchooling.Dtos;

/// <summary>Settings read from the environment, and the protection of passwords kept on the device.</summary>
public static class Extensions
{
    /// <summary>The API key (MERCURY_API_KEY) sent in the "ApiKey" header.</summary>
    public static string SetApiKey() => Environment.GetEnvironmentVariable("MERCURY_API_KEY") ?? string.Empty;

    // AES key: SHA-256 of MERCURY_SECRET.
    static byte[] Key => SHA256.HashData(Encoding.UTF8.GetBytes(Environment.GetEnvironmentVariable("MERCURY_SECRET") ?? string.Empty));

    /// <summary>AES-CBC with a random IV put before the cipher text; base64.</summary>
    public static string Encrypt(string text)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        var iv = RandomNumberGenerator.GetBytes(16);
        return Convert.ToBase64String([.. iv, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv)]);
    }

    public static string Decrypt(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        var bytes = Convert.FromBase64String(text);
        using var aes = Aes.Create();
        aes.Key = Key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
    }
}
