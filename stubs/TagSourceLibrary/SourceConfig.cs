// Stands in for the host's tag-source library (TagSourceLibrary.Config): a source's settings in an INI file.
using System.IO;
using IniParser;
using IniParser.Model;
using TagSourceLibrary.Data;

namespace TagSourceLibrary.Config
{
    /// <summary>
    /// Every read and write goes to the INI file itself, with no cached copy. A missing file or
    /// key reads as the default.
    /// </summary>
    public class SourceConfig : ISourceConfig
    {
        #region Private
        private readonly string _iniPath;
        private readonly string _sectionName;
        private readonly FileIniDataParser _parser = new FileIniDataParser();
        #endregion

        #region Constructor
        public SourceConfig(string configPath, string iniFileName, string sectionName)
        {
            ConfigPath = configPath;
            _iniPath = Path.Combine(configPath, iniFileName);
            _sectionName = sectionName;
            // Plain Key=Value lines, and only a line that starts with ';' is a comment: node ids hold ';'.
            _parser.Parser.Configuration.AssigmentSpacer = "";
            _parser.Parser.Configuration.CommentRegex = new System.Text.RegularExpressions.Regex("^;(.*)");
        }
        #endregion

        #region Public Properties
        public string ConfigPath { get; private set; }

        public string DriverName { get; protected set; }

        public CommunicationMethod CommMethod { get; protected set; }
        #endregion

        #region Public Methods
        public bool FindSource(string name)
        {
            return Read().Sections.ContainsSection(name);
        }

        public string ReadSetting(string key, string defaultValue)
        {
            KeyDataCollection section = Read()[_sectionName];
            return section != null && section[key] != null ? section[key] : defaultValue;
        }

        public int ReadSetting(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ReadSetting(key, ""), out value) ? value : defaultValue;
        }

        public void WriteSetting(string key, string value)
        {
            IniData data = Read();
            data.Sections.AddSection(_sectionName);
            data[_sectionName][key] = value;
            _parser.WriteFile(_iniPath, data, new System.Text.UTF8Encoding(false));
        }

        public void WriteSetting(string key, int value)
        {
            WriteSetting(key, value.ToString());
        }
        #endregion

        #region Private Methods
        private IniData Read()
        {
            return File.Exists(_iniPath) ? _parser.ReadFile(_iniPath) : new IniData();
        }
        #endregion
    }
}
