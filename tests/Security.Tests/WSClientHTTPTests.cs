/*
 * Starts a refusing LicenciasServer on a free loopback port for each test and drives WSClientHTTP
 * against it. The tests check signed refusals, null results and the request sequence the server
 * logs. The log goes to an in-memory writer, so a test reads back only its own client's requests.
 * Dispose stops the server after each test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

public class WSClientHTTPTests : IDisposable
{
    private StringWriter log = new StringWriter();
    private LicenciasServer server;
    private string host;
    private TangoLlaveConfiguracion llave = new TangoLlaveConfiguracion { llave = "LLAVE-TEST" };
    private LicenciaDataCliente lic = new LicenciaDataCliente { codPrograma = "PRG", codModulo = "MOD", unqId = UnqId.GetUnqId() };

    public WSClientHTTPTests()
    {
        host = "http://127.0.0.1:" + PuertoLibre();
        server = new LicenciasServer(host + "/", log);
        server.Start();
    }

    public void Dispose()
    {
        server.Stop();
    }

    private static int PuertoLibre()
    {
        // Port 0 lets the system pick a free port, which is read and released so the server can
        // bind it.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return puerto;
    }

    private static void AssertFirmada(ProxyResponse r, string code, string data)
    {
        Assert.Equal(code, r.code);
        Assert.Equal(data, r.data);
        // The hash must match a signature recomputed here from the returned code and data.
        Assert.Equal(HelperHash.GetSignatureProxyResponse(r), r.hash);
    }

    [Fact]
    public void PingRechazadoOSinConexion()
    {
        AssertFirmada(new WSClientHTTP(llave, host).Ping(), "Forbidden", "Acceso no permitido.");
        server.Stop();
        // With the server stopped, the same call must give the signed no-connection reply instead.
        AssertFirmada(new WSClientHTTP(llave, host).Ping(), "0", "Coneccion no disponible");
    }

    [Fact]
    public void ValidarLicenciaRechazada()
    {
        AssertFirmada(new WSClientHTTP(llave, host).ValidarLicencia(lic), "Forbidden", "Acceso no permitido.");
    }

    [Fact]
    public void GetLicenciasRegistraElUnqIdYNoObtieneLicencia()
    {
        Assert.Null(new WSClientHTTP(llave, host).GetLicencias(lic));

        string[] lineas = log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // There must be exactly three requests: the 402 token handshake, then the accepted GET
        // that registers this unqid with that token, then a refused licence POST. The test expects
        // null after that.
        Assert.Equal(3, lineas.Length);
        Assert.Equal("POST /licencias 402", lineas[0]);
        Assert.Matches("^GET /balic/public/licencias/unqid/" + UnqId.GetUnqId() + "/[0-9a-f]+ 200$", lineas[1]);
        Assert.Equal("POST /balic/public/licencias 403", lineas[2]);
    }

    [Fact]
    public async Task GetTangoIniDataYSalirRechazados()
    {
        Assert.Null(new WSClientHTTP(llave, host).GetTangoIniData());
        Assert.Null(new WSClientHTTP(llave, host).Salir(lic));

        TaskCompletionSource<ProxyResponse> respuesta = new TaskCompletionSource<ProxyResponse>();
        new WSClientHTTP(llave, host).SalirAsync(lic, r => respuesta.SetResult(r));
        // The ten-second limit fails the test with a timeout rather than hanging if the callback
        // never runs.
        Assert.Null(await respuesta.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void WriteLogEscribeLaLinea()
    {
        string linea = "linea " + Guid.NewGuid();
        WSClientHTTP.WriteLog(linea);

        // The Guid makes the line unique, so older lines in log.txt cannot satisfy the check; the
        // test expects ": " right before the message.
        Assert.Contains(": " + linea, File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\log.txt"));
    }
}
