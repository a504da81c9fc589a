/*
 * Hashes UTF-8 text to lowercase hex, and signs a ProxyResponse by hashing its code, data and this
 * machine's id.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class HelperHash
{
    public static string GetHash(string s, HashAlgorithmTypes tipo)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        // Every type other than MD5 falls to SHA1.
        byte[] hash = tipo == HashAlgorithmTypes.MD5 ? MD5.HashData(bytes) : SHA1.HashData(bytes);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static string GetSignatureProxyResponse(ProxyResponse r)
    {
        return GetHash(r.code + r.data + UnqId.GetUnqId(), HashAlgorithmTypes.SHA1);
    }
}
