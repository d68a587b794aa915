// Stands in for the message-pipe library through which other programs command this one.
// Named pipe "Prilefen.MsgPipe", one client at a time, UTF-8 text, one message per line:
//   Name;key=value;key=value
// Name and each key and value are escaped with Uri.EscapeDataString (so ';', '=', ':', '<', '%'
// and line breaks survive). A client sends a Cmd name (any case), e.g. "Dial;number=123"; keys are
// matched without regard to case; unknown names are ignored. Replies: CallState (uuid, isvideo,
// number, state, name), CallHistory (state, type, value), Version (application, then one pair per
// module), Language (langcode).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

namespace Prilefen.MsgPipe
{
    public static class Helper
    {
        public const string PipeName = "Prilefen.MsgPipe";

        public static event Action<Cmd, SortedList<string, string>> OnReceiveCmdData;

        private static readonly object _lock = new object();
        private static NamedPipeServerStream _server;
        private static StreamWriter _writer;

        public static void StartCmd()
        {
            _server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1);
            new Thread(Serve) { IsBackground = true, Name = PipeName }.Start();
        }

        public static void Dispose()
        {
            lock (_lock)
            {
                _writer = null;
                NamedPipeServerStream server = _server;
                _server = null;
                server?.Dispose();
            }
        }

        public static void SendCallState(string callId, string isVideo, string number, string state, string name)
        {
            Send("CallState", "uuid", callId, "isvideo", isVideo, "number", number, "state", state, "name", name);
        }

        public static void CallHistorySendEntries(string state, string type, string value)
        {
            Send("CallHistory", "state", state, "type", type, "value", value);
        }

        public static void StateSendVersion(string application, SortedList<string, string> modules)
        {
            Send("Version", new[] { "application", application }.Concat(modules.SelectMany(m => new[] { m.Key, m.Value })).ToArray());
        }

        public static void SendApplicationLanguage(string langCode)
        {
            Send("Language", "langcode", langCode);
        }

        private static void Serve()
        {
            NamedPipeServerStream server = _server;
            try
            {
                while (true)
                {
                    server.WaitForConnection();
                    StreamReader reader = new StreamReader(server);
                    lock (_lock)
                    {
                        _writer = new StreamWriter(server) { AutoFlush = true };
                    }

                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            Receive(line);
                    }
                    catch (IOException)
                    {
                    }

                    lock (_lock)
                    {
                        _writer = null;
                    }
                    server.Disconnect();
                }
            }
            catch (Exception) when (_server == null)
            {
            }
        }

        private static void Receive(string line)
        {
            string[] fields = line.Split(';');
            if (!Enum.TryParse(Uri.UnescapeDataString(fields[0]), true, out Cmd cmd) || !Enum.IsDefined(typeof(Cmd), cmd))
                return;

            SortedList<string, string> data = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string field in fields.Skip(1))
            {
                string[] pair = field.Split('=');
                data[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty;
            }
            OnReceiveCmdData?.Invoke(cmd, data);
        }

        private static void Send(string name, params string[] pairs)
        {
            string line = Uri.EscapeDataString(name);
            for (int i = 0; i < pairs.Length; i += 2)
                line += ";" + Uri.EscapeDataString(pairs[i]) + "=" + Uri.EscapeDataString(pairs[i + 1] ?? string.Empty);

            lock (_lock)
            {
                try
                {
                    _writer?.WriteLine(line);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
