// Stands in for the host's tag-source library (TagSourceLibrary.Data): the tags a provider hands to the host.
namespace TagSourceLibrary.Data
{
    public enum TagType
    {
        Bool,
        Int32,
        Double,
        String
    }

    public enum CommunicationMethod
    {
        SourceUrl
    }

    public class Tag
    {
        public string BrowseName { get; set; }
        public string SourceName { get; set; }
        public string TargetName { get; set; }
        public string CommUrl { get; set; }
        public int Size { get; set; }
        public TagType Type { get; set; }
    }
}
