// Stand-in for the MQTT client library: the members that src/ calls, handing on to MQTTnet, which
// speaks the real protocol to a real broker.
using System;
using System.Buffers;
using System.Text;
using MQTTnet;
using MQTTnet.Protocol;

namespace MqttLib
{
    public delegate void ConnectionDelegate(object sender, EventArgs e);
    public delegate bool PublishArrivedDelegate(object sender, PublishArrivedArgs e);

    public enum QoS { BestEfforts = 0 }

    public class MqttPayload
    {
        private readonly byte[] data;

        public MqttPayload(byte[] data) { this.data = data; }

        public static explicit operator MqttPayload(string s) { return new MqttPayload(Encoding.UTF8.GetBytes(s)); }
        public static explicit operator string(MqttPayload p) { return Encoding.UTF8.GetString(p.data); }
        public static explicit operator byte[](MqttPayload p) { return p.data; }
    }

    public class PublishArrivedArgs : EventArgs
    {
        public string Topic;
        public MqttPayload Payload;
    }

    public interface IMqtt
    {
        event ConnectionDelegate Connected;
        event ConnectionDelegate ConnectionLost;
        event PublishArrivedDelegate PublishArrived;
        bool IsConnected { get; }
        void Connect(bool cleanStart);
        void Subscribe(string topic, QoS qos);
        void Publish(string topic, MqttPayload payload, QoS qos, bool retain);
        void Disconnect();
    }

    public static class MqttClientFactory
    {
        /// <summary>connString is "tcp://host:port".</summary>
        public static IMqtt CreateClient(string connString, string clientId, string username, string password, object persistence)
        {
            Uri uri = new Uri(connString);
            MqttClientOptions options = new MqttClientOptionsBuilder().WithTcpServer(uri.Host, uri.Port)
                .WithClientId(clientId).WithCredentials(username, password).Build();
            return new Client(options);
        }

        private class Client : IMqtt
        {
            private readonly IMqttClient client = new MQTTnet.MqttClientFactory().CreateMqttClient();
            private readonly MqttClientOptions options;

            public event ConnectionDelegate Connected;
            public event ConnectionDelegate ConnectionLost;
            public event PublishArrivedDelegate PublishArrived;

            public Client(MqttClientOptions options)
            {
                this.options = options;
                client.DisconnectedAsync += e =>
                {
                    if (e.ClientWasConnected) ConnectionLost?.Invoke(this, EventArgs.Empty);
                    return System.Threading.Tasks.Task.CompletedTask;
                };
                client.ApplicationMessageReceivedAsync += e =>
                {
                    MqttPayload payload = new MqttPayload(e.ApplicationMessage.Payload.ToArray());
                    PublishArrived?.Invoke(this, new PublishArrivedArgs { Topic = e.ApplicationMessage.Topic, Payload = payload });
                    return System.Threading.Tasks.Task.CompletedTask;
                };
            }

            public bool IsConnected { get { return client.IsConnected; } }

            /// <summary>Blocks until connected, then raises Connected; throws when the broker can't be reached.</summary>
            public void Connect(bool cleanStart)
            {
                options.CleanSession = cleanStart;
                client.ConnectAsync(options).GetAwaiter().GetResult();
                Connected?.Invoke(this, EventArgs.Empty);
            }

            public void Subscribe(string topic, QoS qos)
            {
                client.SubscribeAsync(topic, (MqttQualityOfServiceLevel)qos).GetAwaiter().GetResult();
            }

            public void Publish(string topic, MqttPayload payload, QoS qos, bool retain)
            {
                MqttApplicationMessage message = new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload((byte[])payload)
                    .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qos).WithRetainFlag(retain).Build();
                client.PublishAsync(message).GetAwaiter().GetResult();
            }

            public void Disconnect()
            {
                client.DisconnectAsync().GetAwaiter().GetResult();
            }
        }
    }
}
