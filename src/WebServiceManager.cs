using System;
using System.Collections;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

public class WebServiceManager : MonoBehaviour
{
    public static WebServiceManager instance;
    private string Json_String;
    public ClassData list;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Webservice
    /// </summary>
    public void GetPlayerInfo()
    {
        HTTPRequest request = new HTTPRequest(new Uri(LocalSetting.Default.WebServiceUrl), HTTPMethods.Get,
            OnGetPlayerInfo);
        request.Send();
    }
    private void OnGetPlayerInfo(HTTPRequest originalRequest, HTTPResponse resp)
    {
        // Queued, processing and initial states fall through with no action.
        switch (originalRequest.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                string json = resp.DataAsText;
                StartCoroutine(Deserializejson(json));
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogError("[Check] Request Finished with Error! " +
                               (originalRequest.Exception != null
                                   ? (originalRequest.Exception.Message + "\n" + originalRequest.Exception.StackTrace)
                                   : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("[Check] Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("[Check] Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("[Check] Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// TestJson
    /// </summary>
    public void TestJsonLoad()
    {
        // The argument is never read; any string gives the same file load.
        StartCoroutine(Deserializejson("a"));
    }

    /// <summary>
    /// JsonValue is not used: the list always comes from Video_Info.json in StreamingAssets,
    /// whatever text is passed.
    /// </summary>
    IEnumerator Deserializejson(string JsonValue)
    {
        WWW wwwJson = new WWW(Application.streamingAssetsPath + "/Video_Info.json");
        // Waits until the file has been read before parsing it.
        yield return wwwJson;
        Json_String = wwwJson.text;
        wwwJson.Dispose();
        list = JsonConvert.DeserializeObject<ClassData>(Json_String);
        // Yielding a plain object only waits one frame before GroupCtrl starts.
        yield return list;
        MqttHelper.instance.list = list;
        GroupCtrl.instance.Startinitialization();
        yield return new WaitForSeconds(0.1f);
    }
}
