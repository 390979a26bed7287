// Stands in for the OPC UA .NET client stack (namespace Opc.Ua.Client): a session whose protocol work
// is handed on to node-opcua, through the node script client.js beside this file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace Opc.Ua.Client
{
    public class KeepAliveEventArgs : EventArgs
    {
        public ServiceResult Status { get; internal set; }
    }

    public delegate void KeepAliveEventHandler(Session session, KeepAliveEventArgs e);

    public class Session
    {
        #region Private
        private static readonly string _nodeDirectory = typeof(Session).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "NodeDirectory").Value;
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private readonly BlockingCollection<Dictionary<string, object>> _answers = new BlockingCollection<Dictionary<string, object>>();
        private Process _node;
        private bool _closed;
        private ApplicationConfiguration _configuration;
        private ConfiguredEndpoint _endpoint;
        private string _sessionName;
        private uint _sessionTimeout;
        private UserIdentity _identity;
        #endregion

        /// <summary>
        /// This stub raises it only when the connection is lost, with BadConnectionClosed; the
        /// stack's session raises it after every keep-alive read, a good status included.
        /// </summary>
        public event KeepAliveEventHandler KeepAlive;

        /// <summary>
        /// This stays empty in the stub; the stack's session fills it with the server's namespace
        /// URIs when it connects.
        /// </summary>
        public NamespaceTable NamespaceUris { get; } = new NamespaceTable();

        #region Connection
        /// <summary>
        /// Connects with the URL, security mode and policy that the endpoint's description holds
        /// now, and opens a session with the identity. Throws when either fails, or when the
        /// server's certificate is neither trusted nor accepted.
        /// </summary>
        public static Session Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, bool updateBeforeConnect,
            string sessionName, uint sessionTimeout, UserIdentity identity, IList<string> preferredLocales)
        {
            // This stub ignores updateBeforeConnect and preferredLocales and uses the endpoint's
            // description as it stands; the stack, asked to update, first fetches the endpoint
            // from the server.
            var session = new Session
            {
                _configuration = configuration,
                _endpoint = endpoint,
                _sessionName = sessionName,
                _sessionTimeout = sessionTimeout,
                _identity = identity
            };
            try
            {
                session.Open();
                return session;
            }
            catch
            {
                session.Close();
                throw;
            }
        }

        private void Open()
        {
            var start = new ProcessStartInfo("node", "\"" + Path.Combine(_nodeDirectory, "client.js") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            _node = Process.Start(start);
            new Thread(Listen) { IsBackground = true }.Start();

            EndpointDescription description = _endpoint.Description;
            var connected = Call(new
            {
                op = "connect",
                url = description.EndpointUrl,
                mode = (int)description.SecurityMode,
                policy = description.SecurityPolicyUri,
                application = _configuration.ApplicationName,
                name = _sessionName,
                timeout = _sessionTimeout
            });
            if (description.SecurityMode != MessageSecurityMode.None)
            {
                byte[] certificate = Convert.FromBase64String((string)connected["certificate"]);
                // Trust here is only an exact byte match with a file in the trusted peers' folder;
                // the stack's validator also checks the issuer chain and the validity dates.
                if (!IsTrusted(certificate) && !_configuration.SecurityConfiguration.AutoAcceptUntrustedCertificates
                    && !_configuration.CertificateValidator.Accept(new ServiceResult(StatusCodes.BadCertificateUntrusted)))
                {
                    throw new Exception("BadCertificateUntrusted: the server's certificate is not trusted");
                }
            }
            Call(new { op = "session", user = _identity.UserName, password = _identity.Password });
        }

        /// <summary>
        /// True when a file in the trusted peers' store holds the certificate, as DER or PEM.
        /// </summary>
        private bool IsTrusted(byte[] certificate)
        {
            string store = _configuration.SecurityConfiguration.TrustedPeerCertificates.StorePath;
            if (!Directory.Exists(store))
            {
                return false;
            }
            foreach (string file in Directory.GetFiles(store, "*", SearchOption.AllDirectories))
            {
                byte[] data = File.ReadAllBytes(file);
                string text = Encoding.ASCII.GetString(data);
                if (text.StartsWith("-----BEGIN CERTIFICATE-----"))
                {
                    data = Convert.FromBase64String(Regex.Replace(text, "-----[^-]*-----|\\s", ""));
                }
                if (data.SequenceEqual(certificate))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes a new session with the same arguments; the reconnect handler's part.
        /// </summary>
        internal Session Recreate()
        {
            Close();
            return Create(_configuration, _endpoint, true, _sessionName, _sessionTimeout, _identity, null);
        }

        /// <summary>
        /// Ends the session and the node process.
        /// </summary>
        public void Close()
        {
            if (_closed || _node == null)
            {
                return;
            }
            _closed = true;
            try
            {
                Call(new { op = "close" });
            }
            catch (Exception)
            {
                // The connection is gone already.
            }
            if (!_node.WaitForExit(5000))
            {
                _node.Kill();
            }
        }
        #endregion

        #region Services
        /// <summary>
        /// All the references of a node, both ways, over as many replies as the server takes.
        /// </summary>
        public ReferenceDescriptionCollection FetchReferences(NodeId nodeId)
        {
            byte[] continuationPoint;
            ReferenceDescriptionCollection references, more;
            Browse(null, null, nodeId, 0u, BrowseDirection.Both, ReferenceTypeIds.References, true, 0u, out continuationPoint, out references);
            while (continuationPoint != null)
            {
                BrowseNext(null, false, continuationPoint, out continuationPoint, out more);
                references.AddRange(more);
            }
            return references;
        }

        public void Browse(object requestHeader, object view, NodeId nodeToBrowse, uint maxResultsToReturn, BrowseDirection browseDirection,
            NodeId referenceTypeId, bool includeSubtypes, uint nodeClassMask, out byte[] continuationPoint, out ReferenceDescriptionCollection references)
        {
            // This stub ignores requestHeader and view and returns nothing, while the stack's
            // Browse returns the response header.
            References(Call(new
            {
                op = "browse",
                node = nodeToBrowse.ToString(),
                max = maxResultsToReturn,
                direction = (int)browseDirection,
                type = referenceTypeId.ToString(),
                subtypes = includeSubtypes,
                mask = nodeClassMask
            }), out continuationPoint, out references);
        }

        /// <summary>
        /// The references that a continuation point holds back, and the point for any left after them.
        /// </summary>
        public void BrowseNext(object requestHeader, bool releaseContinuationPoint, byte[] continuationPoint,
            out byte[] revisedContinuationPoint, out ReferenceDescriptionCollection references)
        {
            References(Call(new { op = "browseNext", release = releaseContinuationPoint, continuation = Convert.ToBase64String(continuationPoint) }),
                out revisedContinuationPoint, out references);
        }

        private static void References(Dictionary<string, object> answer, out byte[] continuationPoint, out ReferenceDescriptionCollection references)
        {
            continuationPoint = answer["continuation"] == null ? null : Convert.FromBase64String((string)answer["continuation"]);
            references = new ReferenceDescriptionCollection();
            foreach (Dictionary<string, object> reference in (object[])answer["references"])
            {
                // This stub fills only the node id, the browse name's text and the node class; the
                // stack also gives the reference type, direction, display name and type
                // definition.
                references.Add(new ReferenceDescription
                {
                    NodeId = new ExpandedNodeId((string)reference["node"]),
                    BrowseName = new QualifiedName { Name = (string)reference["name"] },
                    NodeClass = (NodeClass)(int)reference["nodeClass"]
                });
            }
        }

        public void Read(object requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead,
            out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var answer = Call(new
            {
                op = "read",
                maxAge = maxAge,
                timestamps = (int)timestampsToReturn,
                nodes = nodesToRead.Select(n => new { node = n.NodeId.ToString(), attribute = n.AttributeId })
            });
            results = new DataValueCollection();
            foreach (Dictionary<string, object> value in (object[])answer["values"])
            {
                // This stub fills only Value, and its diagnostics collection is always empty; the
                // stack's DataValue also carries the status code and timestamps.
                results.Add(new DataValue { Value = ToValue(value) });
            }
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        /// <summary>
        /// The value as its .NET type (named by client.js), a typed array for an array.
        /// </summary>
        private static object ToValue(Dictionary<string, object> value)
        {
            if (value["value"] == null)
            {
                return null;
            }
            Type type = Type.GetType("System." + value["type"]);
            Func<object, object> convert = x => x == null ? null : Convert.ChangeType(x, type, CultureInfo.InvariantCulture);
            if (!(bool)value["array"])
            {
                return convert(value["value"]);
            }
            var elements = (object[])value["value"];
            Array array = Array.CreateInstance(type, elements.Length);
            for (int i = 0; i < elements.Length; i++)
            {
                array.SetValue(convert(elements[i]), i);
            }
            return array;
        }
        #endregion

        #region node-opcua
        private Dictionary<string, object> Call(object request)
        {
            lock (_answers)
            {
                Dictionary<string, object> answer;
                _node.StandardInput.WriteLine(_json.Serialize(request));
                _node.StandardInput.Flush();
                if (!_answers.TryTake(out answer, Timeout.Infinite))
                {
                    throw new Exception("The connection to the server is closed");
                }
                if (answer.ContainsKey("error"))
                {
                    throw new Exception((string)answer["error"]);
                }
                return answer;
            }
        }

        /// <summary>
        /// Reads the node process's answers, and raises KeepAlive with a bad status when the
        /// connection is lost.
        /// </summary>
        private void Listen()
        {
            string line;
            while ((line = _node.StandardOutput.ReadLine()) != null)
            {
                if (!line.StartsWith("@@"))
                {
                    continue;
                }
                var answer = (Dictionary<string, object>)_json.DeserializeObject(line.Substring(2));
                if (answer.ContainsKey("event"))
                {
                    Lost();
                }
                else
                {
                    _answers.Add(answer);
                }
            }
            _answers.CompleteAdding();
            Lost();
        }

        private void Lost()
        {
            if (!_closed)
            {
                KeepAlive?.Invoke(this, new KeepAliveEventArgs { Status = new ServiceResult(StatusCodes.BadConnectionClosed) });
            }
        }
        #endregion
    }

    /// <summary>
    /// After the period, makes a new session with the same arguments, trying again each period
    /// until it succeeds, then calls back.
    /// </summary>
    public class SessionReconnectHandler : IDisposable
    {
        private Timer _timer;

        public Session Session { get; private set; }

        /// <summary>
        /// This stub always builds a new session; the stack's handler first tries to reconnect the
        /// existing one.
        /// </summary>
        public void BeginReconnect(Session session, int reconnectPeriod, EventHandler callback)
        {
            _timer = new Timer(state =>
            {
                try
                {
                    Session = session.Recreate();
                }
                catch (Exception)
                {
                    _timer.Change(reconnectPeriod, Timeout.Infinite);
                    return;
                }
                callback(this, EventArgs.Empty);
            }, null, reconnectPeriod, Timeout.Infinite);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
