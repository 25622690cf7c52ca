using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using UnityEngine;

/// <summary>
/// REST calls to http://host:port with HttpClient. The await resumes on the main thread, so both
/// callbacks run there; an answer outside 2xx goes to error with the response.
/// </summary>
public class URestApi : MonoBehaviour
{
    public string host = "127.0.0.1";
    public int port = Constant.SERVER_BATEL_PORT;
    private static readonly HttpClient client = new HttpClient();

    public void postJson(string path, object body, Action<string> ok, Action<string, HTTPRequestStates, HTTPResponse> error)
    {
        var req = new HttpRequestMessage(HttpMethod.Post, url(path));
        req.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        send(req, ok, error);
    }

    public void get(string path, Action<string> ok, Action<string, HTTPRequestStates, HTTPResponse> error)
    {
        send(new HttpRequestMessage(HttpMethod.Get, url(path)), ok, error);
    }

    private string url(string path)
    {
        return "http://" + host + ":" + port + path;
    }

    private async void send(HttpRequestMessage req, Action<string> ok, Action<string, HTTPRequestStates, HTTPResponse> error)
    {
        HTTPResponse res = new HTTPResponse();
        string fault = null;
        try
        {
            HttpResponseMessage r = await client.SendAsync(req);
            res.StatusCode = (int)r.StatusCode;
            res.DataAsText = await r.Content.ReadAsStringAsync();
        }
        catch (Exception e)
        {
            fault = req.RequestUri + " " + e.Message;
        }
        // The callbacks run outside the try, so their own faults are not taken for a failed request.
        if (fault != null)
        {
            Debug.Log(fault);
            error(fault, HTTPRequestStates.Error, null);
        }
        else if (res.StatusCode >= 200 && res.StatusCode < 300)
        {
            ok(res.DataAsText);
        }
        else
        {
            error(req.RequestUri + " answered " + res.StatusCode, HTTPRequestStates.Finished, res);
        }
    }
}
