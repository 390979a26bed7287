/*
 * Gives typed access to one OPC UA source's settings in OpcUa.ini under configPath, using
 * SourceConfig. Each property reads or writes one named setting on every access. When a setting is
 * absent, the server, browse path and node id default to empty strings, the publish rate to 1000
 * and the group size to 0.
 */
using TagSourceLibrary.Config;
using TagSourceLibrary.Data;

namespace OpcUaTagProvider
{
    internal class OpcUaConfig : SourceConfig
    {
        #region Private
        private string _sourceName;
        #endregion

        #region Constructor
        public OpcUaConfig(string configPath, string sourceName)
            : base(configPath, "OpcUa.ini", sourceName)
        {
            DriverName = "OpcUa";
            _sourceName = sourceName;
            CommMethod = CommunicationMethod.SourceUrl;
        }
        #endregion

        #region Public Properties

        public string SourceName { get { return _sourceName; } }

        public string Server
        {
            get { return ReadSetting("OPCServer", ""); }
            set { WriteSetting("OPCServer", value); }
        }

        public int PublishRate
        {
            get { return ReadSetting("OPCUAPublishRate", 1000); }
            set { WriteSetting("OPCUAPublishRate", value); }
        }

        public string BrowsePath
        {
            get { return ReadSetting("BrowsePath", ""); }
            set { WriteSetting("BrowsePath", value); }
        }

        public string NodeId
        {
            get { return ReadSetting("NodeId", ""); }
            set { WriteSetting("NodeId", value); }
        }

        public int GroupSize
        {
            get { return ReadSetting("OPCUAGroupSize", 0); }
            set { WriteSetting("OPCUAGroupSize", value); }
        }

        #endregion

    }
}
