/*
 * Holds a video's Id, Name, Url and GroupBy value.
 */
namespace CALVIRIX.Models
{
    public class VideoModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string GroupBy { get; set; }
    }
}
