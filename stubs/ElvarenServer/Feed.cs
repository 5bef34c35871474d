// Stand-in of the news feed the app's news page reads: the "news" items of data.json as an RSS 2.0 feed at
// /feed, newest first, each linking to its own page at /feed/{id}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ElvarenServer
{
    /// <summary>
    /// Builds the RSS document anew on each request, so its links take the scheme and host the
    /// caller used, and items with equal dates keep their list order.
    /// </summary>
    public class Feed
    {
        private readonly List<NewsItem> _items;

        public record NewsItem(string Id, string Title, string Description, DateTimeOffset PublishDate);

        public Feed(List<NewsItem> items)
        {
            _items = items ?? new List<NewsItem>();
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/feed", (HttpContext c) =>
            {
                var feed = $"{c.Request.Scheme}://{c.Request.Host}/feed";
                var channel = new XElement("channel",
                    new XElement("title", "News"),
                    new XElement("link", feed),
                    new XElement("description", "News from the service"),
                    _items.OrderByDescending(i => i.PublishDate).Select(i => new XElement("item",
                        new XElement("title", i.Title),
                        new XElement("description", i.Description),
                        new XElement("link", $"{feed}/{i.Id}"),
                        new XElement("guid", $"{feed}/{i.Id}"),
                        new XElement("pubDate", i.PublishDate.ToString("r", CultureInfo.InvariantCulture)))));
                return Results.Text(new XElement("rss", new XAttribute("version", "2.0"), channel).ToString(), "application/rss+xml");
            });
            app.MapGet("/feed/{id}", (string id) => _items.FirstOrDefault(i => i.Id == id) is NewsItem item
                ? Results.Content($"<html><body><h1>{WebUtility.HtmlEncode(item.Title)}</h1>{item.Description}</body></html>", "text/html")
                : Results.NotFound());
        }
    }
}
