namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// A news item of the feed; PublishDate is ISO 8601 text, as DateTimeToStringConverter reads it.
    /// </summary>
    public class FeedItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string PublishDate { get; set; }
        public string Link { get; set; }
    }
}
