/*
 * These tests open the configuration dialog for source S on a folder built by Config, work its
 * controls through Control, Click and Answer, then check the controls or the OpcUa.ini written in
 * that folder. Each test starts from its own folder and known file contents. That lets OK, Cancel,
 * adding a server and picking a root node each be checked against an exact result. The last test
 * goes through Start and checks its message.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static OpcUaTagProvider.Tests.Helpers;

namespace OpcUaTagProvider.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// This is one saved section for S. Cancel_WritesNothing compares the file with this exact
        /// text, and the OK test expects these keys back in this order.
        /// </summary>
        private const string Saved = "[S]\nOPCServer=B\nOPCUAPublishRate=500\nBrowsePath=/1:Plant\nNodeId=ns=1;s=Plant\nOPCUAGroupSize=5\n";

        private static FormConfig Open(string config)
        {
            // Show is used, not ShowDialog, so the test keeps running and can work the controls
            // while the form is open.
            var form = new FormConfig(config, "S", "en", false);
            form.Show();
            return form;
        }

        [Fact]
        public void ConfigureSource_ShowsSavedSettingsAndOkSavesThem()
        {
            string config = Config("A.uas", "Url=opc.tcp://localhost:4840\n", "B.uas", "", "OpcUa.ini", Saved);
            FormConfig form = Open(config);
            var servers = Control<ComboBox>(form, "comboBoxServers");
            // Both .uas files are listed as servers, named without their extension. Their order is
            // not fixed, so they are sorted before comparing.
            Assert.Equal(new[] { "A", "B" }, new[] { servers.Items[0], servers.Items[1] }.OrderBy(s => s));
            Assert.Equal("B", servers.SelectedItem);
            Assert.Equal("/1:Plant", Control<TextBox>(form, "textBoxRootNodeOrView").Text);
            Assert.Equal(5, Control<NumericUpDown>(form, "groupSizeField").Value);

            servers.SelectedItem = "A";
            Control<NumericUpDown>(form, "publishRateField").Value = 750;
            Click(form, "buttonOK");

            Assert.Equal(DialogResult.OK, form.DialogResult);
            // Empty lines are dropped before comparing. The keys keep their saved order, and only
            // OPCServer and OPCUAPublishRate change.
            Assert.Equal(new[] { "[S]", "OPCServer=A", "OPCUAPublishRate=750", "BrowsePath=/1:Plant", "NodeId=ns=1;s=Plant", "OPCUAGroupSize=5" },
                File.ReadAllLines(config + "OpcUa.ini").Where(l => l.Length > 0));

            // The saved server is found by its whole name; a typed rate is kept within Int32.
            config = Config("Line10.uas", "", "OpcUa.ini", "[S]\nOPCServer=Line1\n");
            form = Open(config);
            Assert.Null(Control<ComboBox>(form, "comboBoxServers").SelectedItem);
            var publishRate = Control<NumericUpDown>(form, "publishRateField");
            // 3000000000 is above Int32.MaxValue, 2147483647, which is the value expected in the
            // file. UpButton makes the control take in the typed text before OK.
            publishRate.Text = "3000000000";
            publishRate.UpButton();
            Click(form, "buttonOK");
            Assert.Contains("OPCUAPublishRate=2147483647", File.ReadAllLines(config + "OpcUa.ini"));
        }

        [Fact]
        public void Cancel_WritesNothing()
        {
            string config = Config("A.uas", "", "OpcUa.ini", Saved);
            FormConfig form = Open(config);
            Control<NumericUpDown>(form, "publishRateField").Value = 750;
            Click(form, "ButtonCancel");
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            // The file is compared as whole text, so even rewriting the same settings would fail
            // this test.
            Assert.Equal(Saved, File.ReadAllText(config + "OpcUa.ini"));
        }

        [Fact]
        public void AddServer_WritesItsFileAndListsIt()
        {
            string config = Config("A.uas", "");
            FormConfig form = Open(config);
            // The eight lines match the file that is written. Line2 is the server's name, followed
            // by Url, UserName and Password, then an empty SecurityPolicy, MessageSecurity 1, and
            // empty TrustList and IssuerList.
            Answer("Line2\nopc.tcp://localhost:4841\noperator\nsecret\n\n1\n\n\n");
            Click(form, "AddServer");
            Assert.Contains("Line2", Control<ComboBox>(form, "comboBoxServers").Items.Cast<string>());
            Assert.Equal("Url=opc.tcp://localhost:4841\nUserName=operator\nPassword=secret\nSecurityPolicy=\nMessageSecurity=1\nTrustList=\nIssuerList=\n",
                File.ReadAllText(config + "Line2.uas"));
        }

        [Fact]
        public void PickRootNode_ShowsThePathAndOkSavesIt()
        {
            // With no server to browse, the button does nothing.
            FormConfig noServer = Open(Config());
            Click(noServer, "buttonRootNodeOrView");
            Assert.Equal("", Control<TextBox>(noServer, "textBoxRootNodeOrView").Text);

            string config = Config("A.uas", "", "OpcUa.ini", "[S]\nOPCServer=A\n");
            FormConfig form = Open(config);
            // The first line is the browse path shown in the text box. The second becomes the
            // NodeId saved on OK.
            Answer("/1:Plant/1:Line1\nns=1;s=Plant.Line1\n");
            Click(form, "buttonRootNodeOrView");
            Assert.Equal("/1:Plant/1:Line1", Control<TextBox>(form, "textBoxRootNodeOrView").Text);
            Click(form, "buttonOK");
            string[] lines = File.ReadAllLines(config + "OpcUa.ini");
            Assert.Contains("BrowsePath=/1:Plant/1:Line1", lines);
            Assert.Contains("NodeId=ns=1;s=Plant.Line1", lines);
        }

        [Fact]
        public void FindSettings_ASourceWithoutASectionHasNone()
        {
            // The INI file has a section only for Other, so no settings are found for S.
            Assert.StartsWith("Source S has no settings", Start(Config("OpcUa.ini", "[Other]\nOPCServer=A\n"), "S"));
        }
    }
}
