// The start: stands in for the SCADA studio that loads the plug-in, and does only the host's part.
//   mono Host.exe CONFIGPATH SOURCE          imports the source's tags, one line a tag
//   mono Host.exe CONFIGPATH SOURCE config   opens the source's configuration dialog
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TagSourceLibrary;
using TagSourceLibrary.Data;

namespace OpcUaTagProvider.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Host.exe CONFIGPATH SOURCE [config]");
                return 2;
            }
            // The host hands the plug-in its folder with the trailing separator.
            string configPath = args[0].EndsWith(Path.DirectorySeparatorChar.ToString()) ? args[0] : args[0] + Path.DirectorySeparatorChar;
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpcUaTagProvider.dll"));

            if (args.Length > 2 && args[2] == "config")
            {
                Type formType = plugin.GetTypes().First(t => typeof(Form).IsAssignableFrom(t));
                using (var form = (Form)Activator.CreateInstance(formType, configPath, args[1], "en", false))
                {
                    Console.WriteLine(form.ShowDialog());
                }
                return 0;
            }

            Type sourceType = plugin.GetTypes().First(t => typeof(TagsSourceBase).IsAssignableFrom(t));
            var source = (TagsSourceBase)Activator.CreateInstance(sourceType);
            source.ConfigPath = configPath;
            source.SourceName = args[1];
            if (source.Config == null)
            {
                Console.WriteLine("Source " + args[1] + " has no settings in " + configPath + "OpcUa.ini");
                return 1;
            }
            foreach (Tag tag in source.ImportTags())
            {
                Console.WriteLine("{0}\t{1}\t{2}\t{3}", tag.BrowseName, tag.Type, tag.Size, tag.CommUrl);
            }
            return 0;
        }
    }
}
