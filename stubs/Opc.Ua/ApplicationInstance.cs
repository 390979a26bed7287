// Stands in for the OPC UA .NET client stack (namespace Opc.Ua.Configuration): loads a client's
// configuration file.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        public ApplicationInstance(ApplicationConfiguration applicationConfiguration)
        {
        }

        /// <summary>
        /// Reads the ApplicationConfiguration XML file; throws when it is missing or is not one.
        /// </summary>
        public static ApplicationConfiguration LoadAppConfig(bool silent, string filePath, ApplicationType applicationType,
            Type configurationType, bool applyTraceSettings)
        {
            // This stub reads only the application name and four security settings, each from the
            // first element of that name anywhere in the file, and ignores its other arguments;
            // the stack loads the whole configuration.
            XElement root = XDocument.Load(filePath).Root;
            if (root.Name.LocalName != "ApplicationConfiguration")
            {
                throw new Exception(filePath + " is not an ApplicationConfiguration");
            }
            SecurityConfiguration security = new SecurityConfiguration
            {
                ApplicationCertificate = Store(root, "ApplicationCertificate"),
                TrustedIssuerCertificates = Store(root, "TrustedIssuerCertificates"),
                TrustedPeerCertificates = Store(root, "TrustedPeerCertificates"),
                AutoAcceptUntrustedCertificates = (string)Find(root, "AutoAcceptUntrustedCertificates") == "true"
            };
            return new ApplicationConfiguration { ApplicationName = (string)Find(root, "ApplicationName"), SecurityConfiguration = security };
        }

        private static XElement Find(XElement parent, string name)
        {
            return parent == null ? null : parent.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static CertificateStoreIdentifier Store(XElement root, string name)
        {
            return new CertificateStoreIdentifier { StorePath = (string)Find(Find(root, name), "StorePath") };
        }
    }
}
