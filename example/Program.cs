/*
 * Calls each WSClientHTTP operation once against the licence server at the first argument (or a
 * local default), printing each reply's code and data. It then waits for the asynchronous Salir
 * callback and writes a log line.
 */
using System;
using System.Threading;

public class Program
{
    static void Imprimir(string job, ProxyResponse r)
    {
        // A null reply prints "null" instead of throwing on r.code.
        Console.WriteLine(job + ": " + (r == null ? "null" : r.code + " " + r.data));
    }

    public static void Main(string[] args)
    {
        string host = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
        TangoLlaveConfiguracion llave = new TangoLlaveConfiguracion { llave = "LLAVE-DEMO" };
        LicenciaDataCliente lic = new LicenciaDataCliente { codPrograma = "PRG", codModulo = "MOD", unqId = UnqId.GetUnqId() };

        Imprimir("Ping", new WSClientHTTP(llave, host).Ping());
        Imprimir("ValidarLicencia", new WSClientHTTP(llave, host).ValidarLicencia(lic));
        Imprimir("GetLicencias", new WSClientHTTP(llave, host).GetLicencias(lic));
        Imprimir("GetTangoIniData", new WSClientHTTP(llave, host).GetTangoIniData());
        Imprimir("Salir", new WSClientHTTP(llave, host).Salir(lic));

        // The event blocks Main until the callback has run, so the SalirAsync result is printed
        // before the program ends.
        ManualResetEvent fin = new ManualResetEvent(false);
        new WSClientHTTP(llave, host).SalirAsync(lic, r => { Imprimir("SalirAsync", r); fin.Set(); });
        fin.WaitOne();

        WSClientHTTP.WriteLog("Ejemplo terminado");
        Console.WriteLine("WriteLog: escrito en " + AppDomain.CurrentDomain.BaseDirectory);
    }
}
