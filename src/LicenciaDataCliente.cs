public enum HashAlgorithmTypes
{
    // Specify MD5 hashing.
    MD5 = 100,

    // Specify SHA1 hashing.
    SHA1 = 200,


    // Specify SHA128 hashing.
    SHA128 = 300,
}



/// <summary>
/// Sent as the JSON body of license requests, so field names are the wire names.
/// </summary>
public class LicenciaDataCliente
{
    public string codPrograma;
    public string codModulo;

    public string unqId;

}
