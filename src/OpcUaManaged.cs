/*
 * Connects to one OPC UA server and lists its variables as tags. BrowseItems loads the server's
 * connection settings through the native StudioOpcUa library and loads a client application
 * configuration. It then builds an endpoint with the chosen security mode, policy and identity,
 * opens a session, and walks the address space with RecursiveBrowse before closing the session.
 * RecursiveBrowse adds one entry to Items for each readable variable: a dotted name, the node id
 * text, the .NET type of its current value and its array length. BrowseItems returns false,
 * leaving Items as it was, when the settings, the application configuration or the session cannot
 * be loaded.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;

namespace OpcUaTagProvider
{
    public class OpcUaManaged
    {
        //Private Attributes
        private Session session;
        /// <summary>
        /// Static and false by default, so untrusted server certificates are rejected unless it is
        /// set.
        /// </summary>
        private static bool autoAccept;
        /// <summary>
        /// In seconds; multiplied by 1000 for BeginReconnect, e.g. 10 gives 10000 ms.
        /// </summary>
        const int ReconnectPeriod = 10;
        /// <summary>
        /// Non-null while a reconnect runs, so a second bad keep-alive does not start another one.
        /// </summary>
        private SessionReconnectHandler reconnectHandler;
        // The nodes from the root down to the one being browsed
        private HashSet<NodeId> parentNodes = new HashSet<NodeId>();


        /// <summary>
        /// Returns true once the browse has run, even if nodes or reads failed inside
        /// RecursiveBrowse, because that method skips those errors. Other exceptions from the
        /// browse still leave this method after the session is closed.
        /// </summary>
        public bool BrowseItems(string configPath, string server, string browsePath, string nodeId)
        {

            // The native LoadUaConfigServer fills these buffers with the server's saved settings;
            // each one left empty selects a default below.
            StringBuilder url = new StringBuilder(1025);
            StringBuilder userName = new StringBuilder(1025);
            StringBuilder password = new StringBuilder(1025);
            StringBuilder securityPolicy = new StringBuilder(1025); 
            StringBuilder messageSecurity = new StringBuilder(1025);
            StringBuilder trustList = new StringBuilder(1025);
            StringBuilder issuerList = new StringBuilder(1025);

            try
            {
                StudioOpcUa.LoadUaConfigServer(configPath, server, url, userName, password, securityPolicy, messageSecurity, trustList, issuerList);
            }
            catch (Exception e)
            {
                return false;
            }

            //Load ApplicationConfiguration
            ApplicationConfiguration config = null;
            string currentPath = Directory.GetCurrentDirectory() + "\\Studio.Ua.Client.Config.xml";
            string clientPath = configPath + "Studio.Ua.Client.Config.xml";
            try
            {
                // configPath is joined without a separator, so it must end with one; the same
                // holds for the IssuerList, TrustList and certificate paths below. A missing
                // client configuration is first copied from the working directory, so each source
                // folder keeps its own copy.
                if (!File.Exists(clientPath)){
                    File.Copy(currentPath, clientPath, true);
                }
             // A failure to copy or load the file returns false before any session is attempted.
             config = ApplicationInstance.LoadAppConfig(false, clientPath, ApplicationType.Client, typeof(ApplicationConfiguration), true);
            }
            catch (Exception e){
                return false;
            }

            ApplicationInstance application = new ApplicationInstance(config);
            // Empty settings fall back to IssuerList and TrustList folders under configPath.
            if (issuerList.ToString().Length > 0)
            {
                config.SecurityConfiguration.TrustedIssuerCertificates.StorePath = issuerList.ToString();
            }
            else
            {
                config.SecurityConfiguration.TrustedIssuerCertificates.StorePath = configPath + "IssuerList";
            }
            if (trustList.ToString().Length > 0)
            {
                config.SecurityConfiguration.TrustedPeerCertificates.StorePath = trustList.ToString();
            }
            else
            {
                config.SecurityConfiguration.TrustedPeerCertificates.StorePath = configPath + "TrustList";
            }

            // The configuration does not accept untrusted certificates by itself;
            // CertificateValidator_CertificateValidation decides them.
            config.SecurityConfiguration.AutoAcceptUntrustedCertificates = false;

            config.SecurityConfiguration.ApplicationCertificate.StorePath = configPath;
           

            // new Uri below throws UriFormatException for an empty or malformed URL, and no try
            // surrounds it, so the exception leaves BrowseItems.
            String serverUrl = url.ToString();

            //Restore Endpoint

            Uri discoveryUrl = new Uri(serverUrl);
            EndpointDescription endpointDescription = new EndpointDescription();
            endpointDescription.EndpointUrl = discoveryUrl.ToString();
            endpointDescription.Server.ApplicationUri = Utils.UpdateInstanceUri(discoveryUrl.ToString());
            endpointDescription.Server.ApplicationName = new LocalizedText(discoveryUrl.AbsolutePath);
            if (endpointDescription.EndpointUrl.StartsWith(Utils.UriSchemeOpcTcp, StringComparison.Ordinal))
            {
                endpointDescription.TransportProfileUri = Profiles.UaTcpTransport;
                endpointDescription.Server.DiscoveryUrls.Add(endpointDescription.EndpointUrl);
            }
            else if (endpointDescription.EndpointUrl.StartsWith(Utils.UriSchemeHttps, StringComparison.Ordinal))
            {
                endpointDescription.TransportProfileUri = Profiles.HttpsBinaryTransport;
                endpointDescription.Server.DiscoveryUrls.Add(endpointDescription.EndpointUrl);
            }
            else
            {
                endpointDescription.TransportProfileUri = "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary";
                endpointDescription.Server.DiscoveryUrls.Add(endpointDescription.EndpointUrl + "/discovery");
            }


            //Create a session with your server
            config.CertificateValidator.CertificateValidation += new CertificateValidationEventHandler(CertificateValidator_CertificateValidation);
            EndpointConfiguration endpointConfiguration = EndpointConfiguration.Create(config);     
            ConfiguredEndpoint endpoint = new ConfiguredEndpoint(null,
            endpointDescription, endpointConfiguration);

            endpoint.Configuration.UseBinaryEncoding = false;
            // Together with the true argument to Session.Create, this asks for the endpoint
            // description to be refreshed from the server before connecting.
            endpoint.UpdateBeforeConnect = true;

            //Setting Message Security Mode
            if (messageSecurity.ToString().Length > 0)
            {
                // The stored mode is the enum's integer value; Convert.ToInt32 throws on text that
                // is not a number.
                endpointDescription.SecurityMode = (MessageSecurityMode)Convert.ToInt32(messageSecurity.ToString());
            }
            else
            {
                endpointDescription.SecurityMode = MessageSecurityMode.None;
            }

            //Setting Message Security Policy
            if (securityPolicy.ToString().Length > 0)
            {
                endpointDescription.SecurityPolicyUri = securityPolicy.ToString();
            }
            else
            {
                endpointDescription.SecurityPolicyUri = SecurityPolicies.None;
            }

            //Find the identity to use to connect to the server
            if (endpointDescription.UserIdentityTokens == null)
            {
                endpointDescription.UserIdentityTokens = new UserTokenPolicyCollection();
            }

            UserTokenPolicy identityPolicy = null;
            UserIdentity identity = null;

            // Setting User Identity
            if (userName.ToString().Length > 0)
            {
                // A stored user name selects a user-name token with the stored password; an empty
                // one selects an anonymous token.
                identity = new UserIdentity(userName.ToString(), password.ToString());
                identityPolicy = new UserTokenPolicy(UserTokenType.UserName);

            }
            else
            {
                identity = new UserIdentity(new AnonymousIdentityToken());
                identityPolicy = new UserTokenPolicy(UserTokenType.Anonymous);

            }

            // Update User Security Policy
            identityPolicy.SecurityPolicyUri = endpointDescription.SecurityPolicyUri;
            // The policy and the identity both take the endpoint's security policy URI as their
            // id, so the identity matches the token policy added to the endpoint.
            identityPolicy.PolicyId = endpointDescription.SecurityPolicyUri;
            endpointDescription.UserIdentityTokens.Add(identityPolicy);
            identity.PolicyId = endpointDescription.SecurityPolicyUri;

            //Connect to the Opc UA Server
            try
            {
                // Arguments are the configuration, the endpoint, updateBeforeConnect true, the
                // session name, a 60000 ms session timeout, the identity and no preferred locales.
                session = Session.Create(config, endpoint, true, "Studio.UA.Client", 60000, identity, null);
            }
            catch (Exception ex)
            {
                return false;
            }

            // While the session is open, a failed keep-alive starts a reconnect in
            // Client_KeepAlive.
            session.KeepAlive += Client_KeepAlive;

            //Start to Browse the Opc UA Server
            try
            {
                if (nodeId != null && nodeId.Length > 0)
                {
                    // The explicit cast parses the stored text into a NodeId; an empty id starts
                    // at the Objects folder instead.
                    RecursiveBrowse(browsePath, (NodeId)nodeId);
                }
                else
                {
                    RecursiveBrowse(browsePath, null);
                }
            }
            finally
            {
                // Close the session and disconnect from your OPC UA server
                session.Close();
            }
            return true;
        }
   
        // Holds the tag information
        public List<Tuple<string, string, Type, int>> Items { get; set; }
 
        // Browse recursively the address space of the Opc UA server 
        private void RecursiveBrowse(String parentName, NodeId nodeId)
        {
            // Items is created on first use and then only grows, so a second BrowseItems on the
            // same instance appends to the first result.
            if (Items == null)
            {
                Items = new List<Tuple<string, string, Type, int>>();
            }

            if (nodeId == null)
                nodeId = ObjectIds.ObjectsFolder;          

            //Browse Address Space to get the references for a given node, ex:(nodeId)
            ReferenceDescriptionCollection references;
            byte[] continuationPoint;
            try
            {
                // An error from FetchReferences, Browse or BrowseNext skips this node and
                // everything below it.
                references = session.FetchReferences(nodeId);
                // Follows forward hierarchical references, including subtypes, of the listed node
                // classes. 0 sets no client limit on results; a server that still splits them
                // returns a continuation point for the rest.
                session.Browse(
                 null,
                 null,
                 nodeId,
                 0u,
                 BrowseDirection.Forward,
                 ReferenceTypeIds.HierarchicalReferences,
                 true,
                 (uint)(NodeClass.DataType | NodeClass.Method | NodeClass.Object | NodeClass.ObjectType | NodeClass.Variable | NodeClass.VariableType | NodeClass.View),
                 out continuationPoint,
                 out references);
                // Fetches the remaining batches until no continuation point is returned, appending
                // each to references.
                while (continuationPoint != null)
                {
                    ReferenceDescriptionCollection nextReferences;
                    session.BrowseNext(null, false, continuationPoint, out continuationPoint, out nextReferences);
                    references.AddRange(nextReferences);
                }
            }
            catch (Exception err) {
                return;
            }

            // A node that is already among its parents closes a cycle of references: it is not
            // browsed again.
            if (!parentNodes.Add(nodeId))
            {
                return;
            }

            // Constant to remove namespaces browsenames
            string search = "\\/\\d+\\:";

            // for each current node, check if the node is a variable, otherwise
            // keep calling RecursiveBrowse to browse the next node
            foreach (ReferenceDescription rd in references)
            {
                // Remove Namespace from browsename
                string replace = Regex.Replace(parentName, search, ".");

                // Worked example: parentName "/2:Plant/2:Line1" becomes ".Plant.Line1", then
                // ".Plant.Line1."; with browse name "Speed" the tag name is ".Plant.Line1.Speed".
                // An empty parentName leaves the browse name alone.
                if (replace.Length > 0 && !replace.EndsWith("."))
                {
                    replace += ".";
                }

                string name = replace + Regex.Replace(rd.BrowseName.Name, search, "");

                if (rd.NodeClass == NodeClass.Variable)
                {
                    // Find the datatype for each variable node
                    ReadValueIdCollection nodesToRead = new ReadValueIdCollection();
                    ReadValueId nodeToRead = new ReadValueId();
                    // The reference's expanded id is resolved against the session's namespace
                    // table, and only the Value attribute is read, to learn the type.
                    nodeToRead.NodeId = ExpandedNodeId.ToNodeId(rd.NodeId, session.NamespaceUris);
                    nodeToRead.AttributeId = Attributes.Value;
                    nodesToRead.Add(nodeToRead);

                    DataValueCollection results;
                    DiagnosticInfoCollection diagnosticInfos;

                    // maxAge double.MaxValue lets the server return any cached value, and no
                    // timestamps are requested.
                    try
                    {
                        //Reading the variable node
                        session.Read(null, double.MaxValue, TimestampsToReturn.Neither, nodesToRead, out results, out diagnosticInfos);
                        // Without a value the entry is a string of size 0. An array gives its
                        // element type and length, e.g. a double[5] gives Double and 5. A scalar
                        // keeps size 0.
                        int size = 0;
                        Type type = typeof(string);
                        object value = results[0].Value;
                        if (value != null)
                        {
                            if (value.GetType().IsArray)
                            {
                                size = ((Array)value).Length;
                                type = value.GetType().GetElementType();
                            }
                            else
                            {
                                type = value.GetType();
                            }
                        }

                        Items.Add(new Tuple<string, string, Type, int>(name, rd.NodeId.ToString(), type, size));
                    }
                    catch (Exception ex){
                        // A failed read skips only this variable.
                        continue;
                    }

                }
                else if (rd.NodeClass != NodeClass.Method)
                {
                    // Every node that is neither a variable nor a method, such as an object, view
                    // or type, is browsed as a parent, with the built name as its prefix.
                    RecursiveBrowse(name, ExpandedNodeId.ToNodeId(rd.NodeId, session.NamespaceUris));
                }
            }
            // Removing the node on the way out limits the cycle check to the current path, so a
            // node reached by two paths is listed once per path.
            parentNodes.Remove(nodeId);
        }

        //If the certificate is untrusted, accept it only when autoAccept is set
        private static void CertificateValidator_CertificateValidation(CertificateValidator validator, CertificateValidationEventArgs e)
        {
            // Only the untrusted-certificate error is decided here; other errors keep the
            // validator's outcome.
            if (e.Error.StatusCode == StatusCodes.BadCertificateUntrusted)
            {
                e.Accept = autoAccept;
            }
        }

        //This method will be called when the server keeps the session alive
        void Client_KeepAlive(Session sender, KeepAliveEventArgs e)
        {
            if (e.Status != null && ServiceResult.IsNotGood(e.Status))
            {

                // reconnect if necessary
                if (reconnectHandler == null)
                {
                    // One handler at a time retries the session every ReconnectPeriod seconds and
                    // calls Client_ReconnectComplete when it is done.
                    reconnectHandler = new SessionReconnectHandler();
                    reconnectHandler.BeginReconnect(sender, ReconnectPeriod * 1000, Client_ReconnectComplete);
                }
            }
        }

        // Reconnect to the server.
        void Client_ReconnectComplete(object sender, EventArgs e)
        {
            // ignore callbacks from discarded objects.
            if (!Object.ReferenceEquals(sender, reconnectHandler))
            {
                return;
            }

            // The new session replaces the old one. Clearing the handler lets the next bad
            // keep-alive start a fresh reconnect.
            session = reconnectHandler.Session;
            reconnectHandler.Dispose();
            reconnectHandler = null;
        }


    }

}
