/*
 * Bridges an MQTT broker to the scene. Start connects with a random client id, and the Connected
 * handler subscribes to an open topic and a control topic. The arrival callback only stores the
 * payload and raises a flag under a lock. Update consumes that flag on the main thread: an open
 * payload is parsed into ClassData and then starts GroupCtrl's initialization, while a control
 * payload is parsed into Mode_Info and switches the layout. Update also reconnects whenever the
 * client reports it is disconnected.
 */
using UnityEngine;
using System.Collections;
using MqttLib;
using Newtonsoft.Json;
using RenderHeads.Media.AVProVideo;

public class MqttHelper : MonoBehaviour
{
    public static MqttHelper instance;

    private IMqtt _client;
    /// <summary>
    /// These flags and the two payload strings are shared between the client callback and Update,
    /// and the lock guards both sides.
    /// </summary>
    private bool isInvoke;
    private bool isInvoke_Mode;
    private readonly object _lock = new object();

    private string openTopic = "braranor/wall/class/open";
    private string controlTopic = "braranor/wall/class/control";
    private string data;
    private string data_Mode;
    public bool FirstLoadDone;
    public ClassData list;
    public Mode_Info list_Mode;
	void Start ()
	{
        instance = this;
        // A fresh GUID per run means each launch connects to the broker as a new client id.
        _client = MqttClientFactory.CreateClient(LocalSetting.Default.MqttServer, System.Guid.NewGuid().ToString(), "MQTT_USERNAME", "MQTT_PASSWORD", null);
        _client.Connected += _client_Connected;
        _client.ConnectionLost += _client_ConnectionLost;
        _client.PublishArrived += _client_PublishArrived;

        Debug.Log("Client connecting\n");
        _client.Connect(true);
	}

    void OnDisable()
    {
        Stop();
    }
    void OnApplicationQuit()
    {
        Stop();
    }
	// Update is called once per frame
	void Update () {
        // This check runs every frame, so a lost connection is retried once per frame until
        // IsConnected is true.
        if (!_client.IsConnected)
        {
            _client.Connect(true);
        }

        lock (_lock)
        {
            if (isInvoke)
            {
                Debug.Log(data);
                StartCoroutine(Deserializejson(data));
                isInvoke = false;
            }
            if (isInvoke_Mode)
            {
                //mode 0= one
                //mode 1=three
                Debug.Log(data_Mode);
                // StartCoroutine runs the body up to its first yield right away, so list_Mode is
                // already parsed when it is checked just below.
                StartCoroutine(Deserializejson_Mode(data_Mode));
                // Only "0" (one screen) and "1" (three columns) switch layout; any other value is
                // ignored, and the flag is still cleared.
                if (list_Mode.mode == "0")
                {
                    GroupCtrl.instance.ChangeMod_One();
                }
                else if (list_Mode.mode == "1")
                {
                    GroupCtrl.instance.ChangeMod();
                }
                isInvoke_Mode = false;
            }
        }
    }

    private bool _client_PublishArrived(object sender, PublishArrivedArgs e)
    {
        lock (_lock)
        {
            // While an open payload is still pending, messages on both topics are dropped rather
            // than queued.
            if (!isInvoke)
            {
                if (e.Topic == openTopic)
                {
                    data = (string)e.Payload;
                    isInvoke = true;
                }
                if (e.Topic == controlTopic)
                {
                    data_Mode = (string)e.Payload;
                    isInvoke_Mode = true;
                }
            }
        }
        // The client callback is told the message was handled, whether it was stored or dropped.
        return true;
    }
    void _client_ConnectionLost(object sender, System.EventArgs e)
    {
    }


    void _client_Connected(object sender, System.EventArgs e)
    {
        Debug.Log("Client connected\n");
        // Subscribing inside the Connected handler means every reconnect made by Update subscribes
        // to both topics again.
        _client.Subscribe(openTopic, QoS.BestEfforts);
        _client.Subscribe(controlTopic, QoS.BestEfforts);
    }

    void Stop()
    {
        if (_client.IsConnected)
        {
            Debug.Log("Client disconnecting\n");
            _client.Disconnect();
            Debug.Log("Client disconnected\n");
        }
    }


    public void Publish(string topic, string msg)
    {
        if (_client.IsConnected)
        {
      _client.Publish(topic, (MqttPayload)msg, QoS.BestEfforts, false);
        }
    }

    IEnumerator Deserializejson(string JsonValue)
    {
        list = JsonConvert.DeserializeObject<ClassData>(JsonValue);
        // The list is assigned before the 0.1 second wait, and GroupCtrl initialization starts
        // only after that wait.
        yield return new WaitForSeconds(0.1f);
        GroupCtrl.instance.Startinitialization();
    }

    IEnumerator Deserializejson_Mode(string JsonValue)
    {
        list_Mode = JsonConvert.DeserializeObject<Mode_Info>(JsonValue);
        yield return new WaitForSeconds(0.1f);
    }
}
