/*
 * Derives a 16-byte key from a Guid by hashing its bytes with SHA-256 and keeping the first half
 * of the 32-byte digest.
 */
using System.Security.Cryptography;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class CryptographyExtensions
{
    public static byte[] CreateShaKeyFromGuid(this Guid inputGuid)
    {
        using var sha256 = SHA256.Create();
        var fullHash = sha256.ComputeHash(inputGuid.ToByteArray());
        // Schlüssel soll 128 Bit = 16 Bytes haben: 
        return fullHash.Take(16).ToArray();
    }
}
