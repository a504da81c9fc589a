/// <summary>
/// Holds the llave string passed to each WSClientHTTP client.
/// </summary>
public class TangoLlaveConfiguracion
{
    public string llave;
}
