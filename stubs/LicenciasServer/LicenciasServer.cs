// Plain stand-in for the licence server, which these machines lack: it always refuses.
// It answers the 402 handshake of GetLicencias and registers the machine with the token it
// issued, but it never grants a licence and never answers 200 with a ProxyResponse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class LicenciasServer
{
    private HttpListener listener = new HttpListener();
    private HashSet<string> tokens = new HashSet<string>();
    private TextWriter log;

    public LicenciasServer(string prefix, TextWriter log)
    {
        listener.Prefixes.Add(prefix);
        this.log = log;
    }

    public void Start()
    {
        listener.Start();
        new Thread(Atender) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Atender()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            Responder(ctx);
        }
    }

    private void Responder(HttpListenerContext ctx)
    {
        string metodo = ctx.Request.HttpMethod;
        string path = ctx.Request.Url.AbsolutePath;
        string[] partes = path.Split('/');
        int status = 403;
        string body = "";

        if (metodo == "POST" && path == "/licencias")
        {
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            status = 402;
            body = "{\"code\":\"402\",\"message\":\"Se requiere una validacion.\",\"token\":\"" + token + "\"}";
        }
        else if (metodo == "GET" && partes.Length == 7 && path.StartsWith("/balic/public/licencias/unqid/") && tokens.Contains(partes[6]))
        {
            status = 200;
        }

        lock (log)
        {
            log.WriteLine(metodo + " " + path + " " + status);
            log.Flush();
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    public static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
        LicenciasServer server = new LicenciasServer(prefix, Console.Out);
        server.Start();
        Console.WriteLine("Escuchando en " + prefix + " (Enter o Ctrl+C para salir)");

        ManualResetEvent fin = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; fin.Set(); };
        new Thread(() => { if (Console.ReadLine() != null) fin.Set(); }) { IsBackground = true }.Start();
        fin.WaitOne();
        server.Stop();
    }
}
