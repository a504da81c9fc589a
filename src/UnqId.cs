/*
 * Gives a per-machine id: the lowercase MD5 hex of the machine name.
 */
using System;

public static class UnqId
{
    public static string GetUnqId()
    {
        return HelperHash.GetHash(Environment.MachineName, HashAlgorithmTypes.MD5);
    }
}
