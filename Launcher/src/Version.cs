/*
 * Holds one version record read by Newtonsoft.Json, mapping the JSON keys file_size and file_path
 * onto size and path.
 */
namespace Launcher
{
    public class Version
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string id { get; set; } = string.Empty;
        [Newtonsoft.Json.JsonProperty("version")]
        public string version { get; set; } = string.Empty;
        [Newtonsoft.Json.JsonProperty("file_size")]
        public long size { get; set; }
        [Newtonsoft.Json.JsonProperty("file_path")]
        public string path { get; set; } = string.Empty;
    }
}
