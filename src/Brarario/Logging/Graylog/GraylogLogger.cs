using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Brarario.Base;
using Brarario.Core;
using Brarario.Unity;

namespace Brarario.Logging.Graylog
{
    /// <summary>
    /// Sends every log entry to the Graylog server of the player prefs as a GELF 1.1 JSON datagram
    /// over UDP. While a game runs, each message also carries its map seed.
    /// </summary>
    public class GraylogLogger
    {
        private readonly GlobalPlayerPrefs m_prefs;
        private UdpClient m_client;
        private IPEndPoint m_server;
        private string m_mapSeed;

        public GraylogLogger(GlobalPlayerPrefs prefs)
        {
            m_prefs = prefs;
        }

        public bool IsLoggingStarted => m_client != null;

        /// <summary>
        /// Returns without starting when no server ("host:port") is set.
        /// </summary>
        public void Start()
        {
            string server = m_prefs.GraylogServer;
            if (string.IsNullOrEmpty(server) || IsLoggingStarted)
                return;
            int colon = server.LastIndexOf(':');
            IPAddress address = Dns.GetHostAddresses(server.Substring(0, colon))[0];
            m_server = new IPEndPoint(address, int.Parse(server.Substring(colon + 1)));
            m_client = new UdpClient(address.AddressFamily);
            Log.LogReceived += send;
        }

        public void NotifyNewGameStarted(DependencyResolver resolver)
        {
            m_mapSeed = resolver.Resolve<BaseModConfig>().MapRandomSeed;
        }

        public void NotifyGameTerminated()
        {
            m_mapSeed = null;
        }

        public void StopAndDispose()
        {
            Log.LogReceived -= send;
            m_client?.Dispose();
            m_client = null;
        }

        private void send(LogEntry entry)
        {
            Dictionary<string, object> message = new Dictionary<string, object>
            {
                ["version"] = "1.1",
                ["host"] = Environment.MachineName,
                ["short_message"] = entry.Message,
                ["full_message"] = entry.ToString(int.MaxValue, true, true),
                ["timestamp"] = new DateTimeOffset(entry.Time).ToUnixTimeMilliseconds() / 1000.0,
                // Syslog levels: error, warning, informational and debug.
                ["level"] = entry.Type <= LogType.Exception ? 3 : entry.Type == LogType.Warning ? 4 : entry.Type == LogType.Info ? 6 : 7,
                ["_log_type"] = entry.Type.ToString(),
            };
            string mapSeed = m_mapSeed;
            if (mapSeed != null)
                message["_map_seed"] = mapSeed;
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(message);
            try
            {
                m_client?.Send(bytes, bytes.Length, m_server);
            }
            catch (Exception)
            {
                // Dropped: logging the failure would come back here.
            }
        }
    }
}
