/*
 * A settings dialog for one OPC UA tag source. The constructor builds the controls, loads an
 * OpcUaConfig for the given path and source, and copies its saved server, browse path, node id,
 * publish rate and group size into the controls. Change handlers keep a private field in step with
 * each control. Only the OK handler writes those fields back, so Cancel leaves the saved settings
 * unchanged. The root-browse and add-server buttons call the native StudioOpcUa library, and
 * adding a server re-reads the server list.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using TagSourceLibrary;

namespace OpcUaTagProvider
{
    public partial class FormConfig : Form
    {
        #region Private    
        /// <summary>
        /// The settings store that InitializeControls reads and buttonOK_Click writes; its
        /// ConfigPath also locates the .uas server files and is passed to the native calls.
        /// </summary>
        private OpcUaConfig _config;

        /// <summary>
        /// Pending values, copied to _config only when OK is clicked.
        /// </summary>
        private int _groupSize;
        private int _publishRate;
        private string _server;
        private string _browsePath;
        private string _nodeId;
        #endregion

        #region Constructor

        public FormConfig(string configPath, string source, string language, bool disableOk)
        {
            try
            {
                // Each default equals its control's starting value, because no change event fires
                // when the saved value equals it.
                _groupSize = 0;
                _publishRate = 0;
                _server = "";
                _browsePath = "";
                _nodeId = "";

                // The controls must exist before InitializeControls sets them, and _config must
                // exist before InitializeControls reads it.
                InitializeComponent();

                _config = new OpcUaConfig(configPath, source);

                InitializeControls();
            }            
            catch (Exception err)
            {
                // A failure in control setup, config loading or filling the controls is rethrown
                // with the original as InnerException.
                throw new Exception("Exception in FormConfig::FormConfig", err);
            }
        }
      #endregion
     
        #region Private Methods
        /// <summary>
        /// Returns the names of files in configPath with the given extension, without folder and
        /// with every "."+extension removed, e.g. "Plant.uas" gives "Plant". Directory.GetFiles
        /// throws if the folder does not exist.
        /// </summary>
        private string[] GetServerList(string configPath, string extension)
        {
            string[] files = Directory.GetFiles(configPath, "*." + extension);
            string[] pathList = files.Select((server) => Path.GetFileName(server).Replace("." + extension, "")).ToArray<string>();
          
            return pathList;
        }

        public void InitializeControls()
        {
            try
            {
                FillServerList();               
                // Setting the text raises TextChanged, which stores it in _browsePath; _nodeId has
                // no control, so it is copied directly.
                textBoxRootNodeOrView.Text = _config.BrowsePath;
                _nodeId = _config.NodeId;

                // NumericUpDown throws ArgumentOutOfRangeException for a value outside its range,
                // and the catch below wraps it; groupSizeField has no Maximum set, so the default
                // 0 to 100 applies.
                publishRateField.Value = _config.PublishRate;
                groupSizeField.Value = _config.GroupSize;
            }
            catch (Exception err)
            {
                throw new Exception("Exception in FormConfig::InitializeControls", err);
            }
        }

        private void FillServerList()
        {
            // Re-read on each call, so servers added through AddServer_Click appear.
            string[] serverList = GetServerList(_config.ConfigPath,"uas");
            comboBoxServers.Items.Clear();
            foreach (string serv in serverList)
            {
                comboBoxServers.Items.Add(serv);
            }
            // FindStringExact picks the item equal to the saved name, ignoring case; with no saved
            // name, FindString picks the first item. -1, when none matches, clears the selection
            // and sets _server to "".
            string savedServer = _config.Server;
            comboBoxServers.SelectedIndex = savedServer.Length > 0 ? comboBoxServers.FindStringExact(savedServer) : comboBoxServers.FindString("");
        }

        private void FormConfig_Load(object sender, EventArgs e)
        {
            // Replaces the designer's FixedDialog border with FixedSingle when the form loads;
            // both keep the size fixed.
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Each setter writes its own setting through OpcUaConfig.
            _config.BrowsePath = _browsePath;
            _config.NodeId = _nodeId;
            _config.PublishRate = _publishRate;
            _config.Server = _server;
            _config.GroupSize = _groupSize;

            // The caller reads DialogResult to tell OK from Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void comboBoxServers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, as after FindStringExact returns -1, the server is stored as an
            // empty string.
            _server = comboBoxServers.SelectedItem != null ? comboBoxServers.SelectedItem.ToString() : "";
        }

        private void publishRateField_Changed(object sender, EventArgs e)
        {
            // Rounds to a whole number and writes it back. The designer's Maximum keeps it within
            // Int32. Setting an equal value raises no further ValueChanged, so this does not loop.
            _publishRate = Convert.ToInt32(publishRateField.Value);
            publishRateField.Value = _publishRate;
            publishRateField.Update();
        }
        
      
        private void textBoxRootNodeOrView_TextChanged(object sender, EventArgs e)
        {
            // The box is read-only, so this runs only when code sets the text: on load and after a
            // root browse.
            _browsePath = textBoxRootNodeOrView.Text;
        }

        private void buttonRootNodeOrView_Click(object sender, EventArgs e)
        {
            string config = _config.ConfigPath;
            // Browsing needs a server, and SelectedItem is null when none is chosen.
            if (comboBoxServers.SelectedItem == null)
            {
                return;
            }
            string server = comboBoxServers.SelectedItem.ToString();

            // Buffers that the native RootBrowse writes into.
            StringBuilder browsePath = new StringBuilder(1025);
            StringBuilder nodeId = new StringBuilder(1025);

            // Whatever the buffers hold afterwards replaces the earlier browse path and node id.
            StudioOpcUa.RootBrowse(config, server, browsePath, nodeId);
            _browsePath = browsePath.ToString();
            _nodeId = nodeId.ToString();
            // This also raises TextChanged, which sets _browsePath to the same value.
            textBoxRootNodeOrView.Text = _browsePath;
            textBoxRootNodeOrView.Update();
        }
       
        private void groupSizeField_ValueChanged(object sender, EventArgs e)
        {
            // Same rounding and write-back as the publish rate.
            _groupSize = Convert.ToInt32(groupSizeField.Value);
            groupSizeField.Value = _groupSize;
            groupSizeField.Update();
        }

        private void AddServer_Click(object sender, EventArgs e)
        {
            // After the native call, the list is refilled and the saved server is selected again,
            // not the one currently chosen.
            StudioOpcUa.CreateUaConfigServer(_config.ConfigPath);
            FillServerList();
        }

       
        #endregion
    }
}
