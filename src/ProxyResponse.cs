/// <summary>
/// Carries a reply's code and data, with hash holding their signature.
/// </summary>
public class ProxyResponse
{
    public string code;
    public string data;
    public string hash;
}
