/*
 * Wraps a RestSharp client that talks to a licensing web service over HTTP. A constructor fixes
 * the base URL and builds one POST request carrying identification headers. Each public call then
 * points that same request at a different resource, executes it and turns a 200 reply into a
 * ProxyResponse by JSON deserialization. Failed calls yield either null or a locally built
 * ProxyResponse whose data holds a message from HttpStatusCode2Mensaje and whose hash comes from
 * HelperHash. GetLicencias adds a recovery path: on 402 it registers a token through a separate
 * GET and then retries.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Management;
using Newtonsoft.Json;
using System.Collections.Generic;
using Jose;
using RestSharp;

public class WSClientHTTP
{
    private RestClient client;
    /// <summary>
    /// Created once per instance and shared by every call below; each method only changes Resource,
    /// and for some the body or timeout, so the headers set in the constructor go out with every
    /// request.
    /// </summary>
    private RestRequest request;

    /// <summary>
    /// Appends one timestamped line to log.txt in the application's base directory, opening and
    /// closing the file on each call so every entry is flushed before returning.
    /// </summary>
    public static void WriteLog(string s)
    {
        StreamWriter sw = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "\\log.txt", true);
        sw.WriteLine(DateTime.Now.ToString() + ": " + s);
        sw.Flush();
        sw.Close();
    }
    protected string getToken(TangoLlaveConfiguracion llave)
    {
        Dictionary<String, Object> payload = new Dictionary<string, Object>()
        {
            { "iss", UnqId.GetUnqId() }
        };
      

        // The signing key is the same value placed in the iss claim, and its ASCII bytes key the
        // HS256 signature.
        string secretKey = UnqId.GetUnqId();
        byte[] secretKeyBytes = Encoding.ASCII.GetBytes(secretKey);

        string token = Jose.JWT.Encode(payload, secretKeyBytes, JwsAlgorithm.HS256);
        return token;

    }
    protected string HttpStatusCode2Mensaje(HttpStatusCode codeResult)
    {
        string mensaje = "";
        switch (codeResult)
        {

            // Status 0 is not an HTTP code; RestSharp leaves it at 0 when no HTTP reply was
            // received, so it gets its own message.
            case 0:
                mensaje = "Coneccion no disponible";
                break;
            case HttpStatusCode.OK:
                mensaje = "OK";
                break;
            case HttpStatusCode.BadRequest:
                mensaje = "Error desconocido";
                break;
            case HttpStatusCode.Unauthorized:
                mensaje = "Acceso no autorizado.";
                break;
            case HttpStatusCode.PaymentRequired:
                mensaje = "Se requiere una validacion.";
                break;
            case HttpStatusCode.Forbidden:
                mensaje = "Acceso no permitido.";
                break;
            case HttpStatusCode.NotFound:
                mensaje = "Recurso no encontrado.";
                break;
            case HttpStatusCode.MethodNotAllowed:
                mensaje = "Metodo no disponible.";
                break;
            case HttpStatusCode.RequestTimeout:
                mensaje = "Se ha superado el tiempo de espera";
                break;
            case HttpStatusCode.Gone:
                mensaje = "El recurso solicitado ya no se encuentra disponible";
                break;
            case HttpStatusCode.InternalServerError:
                mensaje = "Ocurrido un error en el servidor";
                break;
            case HttpStatusCode.NotImplemented:
                mensaje = "Metodo no implementado";
                break;
            case HttpStatusCode.ServiceUnavailable:
                mensaje = "Servicio no disponible";
                break;
            case HttpStatusCode.GatewayTimeout:
                mensaje = "Se ha superado el tiempo de espera del Servidor Proxy";
                break;
            case HttpStatusCode.HttpVersionNotSupported:
                mensaje = "Version de protocolo HTTP no soportada";
                break;
            default:
                // Unlisted codes fall here with their enum name, e.g. HttpStatusCode.Conflict
                // yields "Ha ocurrido un error(Conflict). ".
                mensaje = "Ha ocurrido un error(" + codeResult.ToString() + "). ";
                
                break;

        }
        return mensaje;
    }

    /// <summary>
    /// Sets up authenticated calls: x-token carries the JWT from getToken, x-llave the key from the
    /// configuration and x-id the value of UnqId.GetUnqId(), all fixed for the life of the
    /// instance.
    /// </summary>
    public WSClientHTTP(TangoLlaveConfiguracion llave)
    {
        client = new RestClient();
        client.BaseUrl = new Uri("https://www.licencias.example");

        request = new RestRequest(Method.POST);
        request.AddHeader("x-token", this.getToken(llave));
        request.AddHeader("x-llave", llave.llave);
        request.AddHeader("x-id", UnqId.GetUnqId());
    }

    /// <summary>
    /// Same headers as the first constructor, but against a caller-supplied host.
    /// </summary>
    public WSClientHTTP(TangoLlaveConfiguracion llave,string host)
    {
        client = new RestClient();
        client.BaseUrl = new Uri(host);

        request = new RestRequest(Method.POST);
        request.AddHeader("x-token", this.getToken(llave));
        request.AddHeader("x-llave", llave.llave);
        request.AddHeader("x-id", UnqId.GetUnqId());
    }
    /// <summary>
    /// Builds a client that sends only the x-id header, with no token or key.
    /// </summary>
    public WSClientHTTP(String host)
    {
        client = new RestClient();
        client.BaseUrl = new Uri(host);

        request = new RestRequest(Method.POST);
        request.AddHeader("x-id", UnqId.GetUnqId());
     
    }


    private HttpStatusCode setUNQID(string token)
    {

        

        // Uses its own GET request rather than the shared one, so none of the constructor's
        // headers are sent; the id and the token are placed in the URL path.
        IRestResponse response = client.Execute(new RestRequest("/balic/public/licencias/unqid/" + UnqId.GetUnqId() + "/" + token, Method.GET));
        return response.StatusCode;
    }

    public ProxyResponse GetTangoIniData()
    {

        request.Resource = "/getinidata";
        IRestResponse response = client.Execute(request);
        string jsonResult = response.Content;
        // Any non-200 reply, including a failed connection, gives null with no message.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            return null;
        }

           
      
        return JsonConvert.DeserializeObject<ProxyResponse>(jsonResult);


    }

  



    public void SalirAsync(LicenciaDataCliente lic, Action<ProxyResponse> callback )
    {

    
        request.Resource = "/puesto/delete";
        request.AddJsonBody(lic);
        // The callback runs once the request completes, not before this method returns; it
        // receives the parsed reply on 200 and null otherwise.
        client.ExecuteAsync(request, response =>
        {
            string jsonResult = response.Content;

            if (response.StatusCode == HttpStatusCode.OK)
            {
                callback(JsonConvert.DeserializeObject<ProxyResponse>(jsonResult));
                return;
            }
         

            callback(null);
        });
      

    }
    public ProxyResponse Salir(LicenciaDataCliente lic)
    {
        

        request.Resource = "/puesto/delete";
        request.AddJsonBody(lic);
        IRestResponse response = client.Execute(request);
        string jsonResult = response.Content;
       

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return JsonConvert.DeserializeObject<ProxyResponse>(jsonResult);
        }
      


        return null;
    }
   
    public ProxyResponse Ping()
    {
        request.Resource = "/getping";
        // Limits this call to 2000 ms; since the request object is shared, the timeout stays set
        // for later calls on this instance.
        request.Timeout = 2000;
        IRestResponse response = client.Execute(request);
        string jsonResult = response.Content;

        // Unlike Salir and GetTangoIniData, a failure returns a response built here: code holds
        // the enum name such as "NotFound", data the text from HttpStatusCode2Mensaje, and hash is
        // computed over that object by HelperHash.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            ProxyResponse ret = new ProxyResponse();
            ret.code = response.StatusCode.ToString();
            ret.data = this.HttpStatusCode2Mensaje(response.StatusCode);
            ret.hash = HelperHash.GetSignatureProxyResponse(ret);
            return ret;
        }

            return JsonConvert.DeserializeObject<ProxyResponse>(jsonResult);

    }

   
    public ProxyResponse ValidarLicencia(LicenciaDataCliente data) {
        request.Resource = "/getlicencia";
        request.AddJsonBody(data);
        IRestResponse response = client.Execute(request);
        string jsonResult = response.Content;
        // Failures are reported the same way as in Ping, as a locally signed ProxyResponse rather
        // than null.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            ProxyResponse ret = new ProxyResponse();
            ret.code = response.StatusCode.ToString();
            ret.data = this.HttpStatusCode2Mensaje(response.StatusCode);
            ret.hash = HelperHash.GetSignatureProxyResponse(ret);

            return ret;
        }

        return JsonConvert.DeserializeObject<ProxyResponse>(jsonResult);
    }


    public  ProxyResponse GetLicencias(LicenciaDataCliente data)
    {
     
      

        request.Resource = "/licencias";
        request.AddJsonBody(data);
        IRestResponse response = client.Execute(request);
        string jsonResult = response.Content;


        if (response.StatusCode == HttpStatusCode.OK)
        {
           
            return JsonConvert.DeserializeObject<ProxyResponse>(jsonResult);
        }
        else
        {
            // 402 starts a recovery path: the reply body, with backslashes removed, is read as an
            // object with code, message and token, and the token is sent through setUNQID before
            // the request is retried.
            if (response.StatusCode == HttpStatusCode.PaymentRequired)
            {
                var definition = new { code = "", message = "", token = "" };
                var tokenobj = JsonConvert.DeserializeAnonymousType(response.Content.Replace("\\", ""), definition);

                HttpStatusCode resultsetUnqId = setUNQID(tokenobj.token);
                if (resultsetUnqId == HttpStatusCode.OK)
                {
                    // The retry reuses the shared request, with the body already added above,
                    // against a different resource; that resource stays set on the request
                    // afterwards.
                    request.Resource = "/balic/public/licencias";
                    response = client.Execute(request);
                    jsonResult = response.Content;

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return JsonConvert.DeserializeObject<ProxyResponse>(jsonResult);
                    }
                }
                else
                {
                    return null;
                }
            }

            // Reached for any status other than 200 or 402, and when the retry after a successful
            // setUNQID does not return 200; e.g. 402, then 200 from setUNQID, then 500 on retry
            // ends here.
            return null;
        }
    }




}
