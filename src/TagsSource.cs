using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TagSourceLibrary;
using TagSourceLibrary.Config;
using TagSourceLibrary.Data;

namespace OpcUaTagProvider
{
    internal class TagsSource : TagsSourceBase
    {
        private OpcUaConfig _config;
        private List<Tag> _tags;

        public override TagSourceLibrary.ISourceConfig Config
        {
            get
            {
                // lock(this) guards the lazy creation. FindSource runs on every access, so the
                // result follows the current settings.
                lock (this)
                {
                    if (_config == null)
                    {
                        _config = new OpcUaConfig(ConfigPath, SourceName);
                    }

                    if (_config.FindSource(SourceName))
                    {
                        return _config;
                    }
                    else
                    {
                        return null;
                    }

                }
            }
        }


        protected override Tag[] GetTags()
        {
            try
            {
                // ReadTags rebuilds _tags only when _config exists, which happens once the Config
                // getter has run; otherwise _tags keeps its earlier value.
                ReadTags();

                return _tags.ToArray();
            }
            catch (Exception err)
            {
                throw new Exception("Exception in TagsSource::GetTags", err);
            }
        }

        private void ReadTags()
        {
            try
            {
                if (_config != null)
                {
                    OpcUaManaged uaBrowser = new OpcUaManaged();
                    uaBrowser.BrowseItems(_config.ConfigPath, _config.Server, _config.BrowsePath, _config.NodeId);
                    // A fresh list on each call replaces the earlier tags.
                    _tags = new List<Tag>();

                    foreach (var item in uaBrowser.Items)
                    {
                        // Replace invalid characters to create the tag name
                        string pattern = "[^\\w\\d\\.\\[\\]]";
                        string replacement = "";
                        var rgx = new Regex(pattern);
                        string result = rgx.Replace(item.Item1, replacement);

                        //Save node address
                        string nodeAddress = item.Item2;

                        // Create Tag Object
                        var tag= new Tag();
                        tag.BrowseName=result;
                        tag.SourceName=result;
                        tag.Size=item.Item4;

                        // Define the data type
                        switch (item.Item3.FullName)
                        {
                            // Floating-point and decimal types map to Double, and integer types up
                            // to 32 bits to Int32. Everything else, including Int64, UInt64 and
                            // the string type used for unread values, becomes String.
                            case "System.Single":
                            case "System.Double":
                            case "System.Decimal":
                                tag.Type=TagType.Double;
                                break;
                            case "System.SByte":
                            case "System.Byte":
                            case "System.Int16":
                            case "System.UInt16":
                            case "System.Int32":
                            case "System.UInt32":
                                tag.Type=TagType.Int32;
                                break;
                            case "System.Boolean":
                                tag.Type=TagType.Bool;
                                break;
                            default:
                                tag.Type=TagType.String;
                                break;

                        };

                        // Create the target name
                        tag.TargetName=result;

                        //Add Tag Url
                        tag.CommUrl = "OPCUA://" + _config.SourceName + "/" + nodeAddress;

                        // Add Tag to a List
                        _tags.Add(tag);
                    }
                }

            }
            catch (Exception err)
            {
                // GetTags wraps this exception again, so the cause sits two InnerException levels
                // down.
                throw new Exception("Exception in TagsSource::ReadTags", err);
            }

        }

    }
}
