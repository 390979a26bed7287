/*
 * Checks the tag import end to end against one shared node-opcua server. Each test writes a
 * temporary config folder with a .uas connection file and, for the command-line path, an OpcUa.ini
 * section naming it by OPCServer. It then runs the import through the program's start or calls
 * OpcUaManaged.BrowseItems directly. Printed tags are tab-separated name, type, element count and
 * OPCUA address.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static OpcUaTagProvider.Tests.Helpers;

namespace OpcUaTagProvider.Tests
{
    public class ImportTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public ImportTests(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// Text of a .uas file that logs in as operator/secret; more is appended as further
        /// key=value lines.
        /// </summary>
        private string Uas(string more = "")
        {
            return "Url=" + _server.Url + "\nUserName=operator\nPassword=secret\n" + more;
        }

        [Fact]
        public void ImportTags_TurnsEachVariableIntoATag()
        {
            string config = Config("Line1.uas", Uas(), "OpcUa.ini", "[S]\nOPCServer=Line1\n");
            string[] tags = Start(config, "S").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("Plant.Temp\tDouble\t0\tOPCUA://S/ns=1;s=Plant.Temp", tags);
            Assert.Contains("Plant.Counts\tInt32\t3\tOPCUA://S/ns=1;s=Plant.Counts", tags);
            Assert.Contains("Plant.Running\tBool\t0\tOPCUA://S/ns=1;s=Plant.Running", tags);
            Assert.Contains("Plant.Name\tString\t0\tOPCUA://S/ns=1;s=Plant.Name", tags);
            // UInt16 widens to Int32, while Int64 and DateTime come through as String.
            Assert.Contains("Plant.Small\tInt32\t0\tOPCUA://S/ns=1;s=Plant.Small", tags);
            Assert.Contains("Plant.Big\tString\t0\tOPCUA://S/ns=1;s=Plant.Big", tags);
            Assert.Contains("Other.When\tString\t0\tOPCUA://S/ns=1;s=Other.When", tags);
            Assert.Contains("Server.NamespaceArray\tString\t2\tOPCUA://S/i=2255", tags);
            // Other/Back organizes Other, so no tag under Other.Back shows that the cycle is not
            // walked again.
            Assert.DoesNotContain(tags, tag => tag.StartsWith("Other.Back."));
        }

        [Fact]
        public void RootNode_LimitsTheBrowse()
        {
            string config = Config("Line1.uas", Uas(), "OpcUa.ini", "[S]\nOPCServer=Line1\nBrowsePath=/1:Plant\nNodeId=ns=1;s=Plant\n");
            string[] tags = Start(config, "S").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Plant holds six variables, more than the four references a reply, so this count
            // holds only if several replies are gathered.
            Assert.Equal(6, tags.Length);
            Assert.All(tags, tag => Assert.StartsWith(".Plant.", tag));
        }

        [Fact]
        public void ConnectionErrors_StopTheImport()
        {
            // No .uas file for the saved server.
            Assert.ThrowsAny<Exception>(() => Start(Config("OpcUa.ini", "[S]\nOPCServer=Line1\n"), "S"));

            // A rejected login makes BrowseItems return false rather than throw.
            string config = Config("Wrong.uas", "Url=" + _server.Url + "\nUserName=operator\nPassword=wrong\n");
            Assert.False(new OpcUaManaged().BrowseItems(config, "Wrong", "", ""));

            // Sign mode: the server's certificate is trusted only once it is in the trust list.
            config = Config("Signed.uas", Uas("MessageSecurity=2\nSecurityPolicy=http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256\n"));
            Assert.False(new OpcUaManaged().BrowseItems(config, "Signed", "", ""));
            Directory.CreateDirectory(config + "TrustList");
            File.Copy(_server.Certificate, config + "TrustList/server.pem");
            var browser = new OpcUaManaged();
            Assert.True(browser.BrowseItems(config, "Signed", "/1:Plant", "ns=1;s=Plant"));
            Assert.Equal(6, browser.Items.Count);
        }
    }
}
