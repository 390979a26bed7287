// Stands in for the OPC UA .NET client stack (namespace Opc.Ua): the types and members that the
// plug-in uses. The protocol itself goes through node-opcua (see Session.cs and client.js).
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    #region Configuration
    public enum ApplicationType
    {
        Client = 1
    }

    public class ApplicationConfiguration
    {
        public string ApplicationName { get; set; }
        public SecurityConfiguration SecurityConfiguration { get; set; } = new SecurityConfiguration();
        public CertificateValidator CertificateValidator { get; } = new CertificateValidator();
    }

    public class SecurityConfiguration
    {
        public CertificateStoreIdentifier ApplicationCertificate { get; set; } = new CertificateStoreIdentifier();
        public CertificateStoreIdentifier TrustedIssuerCertificates { get; set; } = new CertificateStoreIdentifier();
        /// <summary>
        /// A folder whose certificate files (DER or PEM, subfolders included) are trusted servers.
        /// </summary>
        public CertificateStoreIdentifier TrustedPeerCertificates { get; set; } = new CertificateStoreIdentifier();
        public bool AutoAcceptUntrustedCertificates { get; set; }
    }

    public class CertificateStoreIdentifier
    {
        public string StorePath { get; set; }
    }

    public delegate void CertificateValidationEventHandler(CertificateValidator validator, CertificateValidationEventArgs e);

    public class CertificateValidator
    {
        public event CertificateValidationEventHandler CertificateValidation;

        /// <summary>
        /// Asks the handlers about an untrusted certificate; true when one accepts it.
        /// </summary>
        internal bool Accept(ServiceResult error)
        {
            var args = new CertificateValidationEventArgs { Error = error };
            CertificateValidation?.Invoke(this, args);
            return args.Accept;
        }
    }

    public class CertificateValidationEventArgs : EventArgs
    {
        public ServiceResult Error { get; internal set; }
        public bool Accept { get; set; }
    }

    public static class StatusCodes
    {
        public const uint BadCertificateUntrusted = 0x801A0000;
        public const uint BadConnectionClosed = 0x80AE0000;
    }

    public class ServiceResult
    {
        public ServiceResult(uint statusCode)
        {
            StatusCode = statusCode;
        }

        public uint StatusCode { get; private set; }

        public static bool IsNotGood(ServiceResult status)
        {
            return status != null && (status.StatusCode & 0xC0000000) != 0;
        }
    }
    #endregion

    #region Endpoints
    public enum MessageSecurityMode
    {
        Invalid,
        None,
        Sign,
        SignAndEncrypt
    }

    public static class SecurityPolicies
    {
        public const string None = "http://opcfoundation.org/UA/SecurityPolicy#None";
    }

    public static class Profiles
    {
        public const string UaTcpTransport = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";
        public const string HttpsBinaryTransport = "http://opcfoundation.org/UA-Profile/Transport/https-uabinary";
    }

    public static class Utils
    {
        public const string UriSchemeOpcTcp = "opc.tcp";
        public const string UriSchemeHttps = "https";

        /// <summary>
        /// Puts this machine's name in place of localhost.
        /// </summary>
        public static string UpdateInstanceUri(string instanceUri)
        {
            var uri = new UriBuilder(instanceUri);
            if (uri.Host == "localhost")
            {
                uri.Host = System.Net.Dns.GetHostName();
            }
            return uri.Uri.ToString();
        }
    }

    public class LocalizedText
    {
        public LocalizedText(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class ApplicationDescription
    {
        public string ApplicationUri { get; set; }
        public LocalizedText ApplicationName { get; set; }
        public List<string> DiscoveryUrls { get; } = new List<string>();
    }

    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public ApplicationDescription Server { get; } = new ApplicationDescription();
        public string TransportProfileUri { get; set; }
        public MessageSecurityMode SecurityMode { get; set; }
        public string SecurityPolicyUri { get; set; }
        public UserTokenPolicyCollection UserIdentityTokens { get; set; }
    }

    public class EndpointConfiguration
    {
        public bool UseBinaryEncoding { get; set; } = true;

        /// <summary>
        /// This stub ignores the configuration, while the stack copies its transport quotas and
        /// timeouts into the endpoint configuration.
        /// </summary>
        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration)
        {
            return new EndpointConfiguration();
        }
    }

    public class ConfiguredEndpoint
    {
        /// <summary>
        /// This stub drops the collection argument; the stack attaches the endpoint to that
        /// collection.
        /// </summary>
        public ConfiguredEndpoint(object collection, EndpointDescription description, EndpointConfiguration configuration)
        {
            Description = description;
            Configuration = configuration;
        }

        public EndpointDescription Description { get; private set; }
        public EndpointConfiguration Configuration { get; private set; }
        public bool UpdateBeforeConnect { get; set; }
    }

    public enum UserTokenType
    {
        Anonymous,
        UserName
    }

    public class UserTokenPolicy
    {
        public UserTokenPolicy(UserTokenType tokenType)
        {
            TokenType = tokenType;
        }

        public UserTokenType TokenType { get; private set; }
        public string SecurityPolicyUri { get; set; }
        public string PolicyId { get; set; }
    }

    public class UserTokenPolicyCollection : List<UserTokenPolicy>
    {
    }

    public class AnonymousIdentityToken
    {
    }

    public class UserIdentity
    {
        public UserIdentity(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// This stub records nothing, so UserName and Password stay null and are sent that way; the
        /// stack's identity keeps the anonymous token and its type.
        /// </summary>
        public UserIdentity(AnonymousIdentityToken token)
        {
        }

        public string PolicyId { get; set; }
        internal string UserName { get; private set; }
        internal string Password { get; private set; }
    }
    #endregion

    #region Nodes
    /// <summary>
    /// A node id in the .NET stack's text form: i=85 in namespace 0, ns=1;s=Plant.Temp elsewhere.
    /// </summary>
    public class NodeId
    {
        private readonly string _text;

        internal NodeId(string text)
        {
            _text = text.StartsWith("ns=0;") ? text.Substring(5) : text;
        }

        public static explicit operator NodeId(string text)
        {
            return new NodeId(text);
        }

        public override string ToString()
        {
            return _text;
        }

        /// <summary>
        /// This stub compares the stored text only, so two spellings of one node differ; the stack
        /// compares the parsed namespace index and identifier.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is NodeId && ((NodeId)obj)._text == _text;
        }

        public override int GetHashCode()
        {
            return _text.GetHashCode();
        }
    }

    public class ExpandedNodeId : NodeId
    {
        internal ExpandedNodeId(string text) : base(text)
        {
        }

        /// <summary>
        /// The server gives namespace indexes, never namespace URIs, so the table is not needed.
        /// </summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            return nodeId == null ? null : new NodeId(nodeId.ToString());
        }
    }

    public class NamespaceTable
    {
    }

    public static class ObjectIds
    {
        public static readonly NodeId ObjectsFolder = new NodeId("i=85");
    }

    public static class ReferenceTypeIds
    {
        public static readonly NodeId References = new NodeId("i=31");
        public static readonly NodeId HierarchicalReferences = new NodeId("i=33");
    }

    public enum BrowseDirection
    {
        Forward,
        Inverse,
        Both
    }

    /// <summary>
    /// This stub has no ReferenceType member (32), so a node of that class casts to an unnamed
    /// value.
    /// </summary>
    [Flags]
    public enum NodeClass
    {
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        DataType = 64,
        View = 128
    }

    public class QualifiedName
    {
        public string Name { get; internal set; }
    }

    public class ReferenceDescription
    {
        public ExpandedNodeId NodeId { get; internal set; }
        public QualifiedName BrowseName { get; internal set; }
        public NodeClass NodeClass { get; internal set; }
    }

    public class ReferenceDescriptionCollection : List<ReferenceDescription>
    {
    }
    #endregion

    #region Reading
    public static class Attributes
    {
        public const uint Value = 13;
    }

    public enum TimestampsToReturn
    {
        Source,
        Server,
        Both,
        Neither
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
    }

    public class ReadValueIdCollection : List<ReadValueId>
    {
    }

    public class DataValue
    {
        /// <summary>
        /// The server's value as the .NET type of its data type; arrays as typed arrays.
        /// </summary>
        public object Value { get; internal set; }
    }

    public class DataValueCollection : List<DataValue>
    {
    }

    public class DiagnosticInfoCollection : List<object>
    {
    }
    #endregion
}
