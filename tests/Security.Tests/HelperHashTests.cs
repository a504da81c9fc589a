/*
 * Checks that the reply signature is repeatable and changes with code or with data. It also checks
 * that the machine id is stable lowercase hex.
 */
using System.Text.RegularExpressions;
using Xunit;

public class HelperHashTests
{
    [Fact]
    public void LaFirmaCambiaConCodeYConData()
    {
        ProxyResponse r = new ProxyResponse { code = "Forbidden", data = "Acceso no permitido." };
        string firma = HelperHash.GetSignatureProxyResponse(r);

        Assert.Equal(firma, HelperHash.GetSignatureProxyResponse(r));
        Assert.NotEqual(firma, HelperHash.GetSignatureProxyResponse(new ProxyResponse { code = "OK", data = r.data }));
        Assert.NotEqual(firma, HelperHash.GetSignatureProxyResponse(new ProxyResponse { code = r.code, data = "OK" }));
    }

    [Fact]
    public void GetUnqIdEsEstableYHex()
    {
        string id = UnqId.GetUnqId();

        Assert.Equal(id, UnqId.GetUnqId());
        // The pattern holds only because GetHash lowercases its hex output.
        Assert.Matches(new Regex("^[0-9a-f]+$"), id);
    }
}
