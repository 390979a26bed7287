// Stands in for the host's tag-source library (TagSourceLibrary): the base a tag provider derives from.
using TagSourceLibrary.Data;

namespace TagSourceLibrary
{
    /// <summary>
    /// The settings of one tag source, as the host gets them from its provider.
    /// </summary>
    public interface ISourceConfig
    {
    }

    /// <summary>
    /// The host sets ConfigPath and SourceName, asks Config, then asks for the tags.
    /// </summary>
    public abstract class TagsSourceBase
    {
        public string ConfigPath { get; set; }

        public string SourceName { get; set; }

        public abstract ISourceConfig Config { get; }

        protected abstract Tag[] GetTags();

        /// <summary>
        /// The host's call for the tags of the source.
        /// </summary>
        public Tag[] ImportTags()
        {
            return GetTags();
        }
    }
}
