/*
 * App-wide limits and cache key names, grouped in nested static classes and read as
 * Constants.App.MaxTextLength and the like.
 */
namespace Elvaren.Mobile
{
    public static class Constants
    {
        public static class App
        {
            public const int MaxTextLength = 150;
        }

        public static class CacheKeys
        {
            public const string LiveObjects = "LiveObjects";
            public const string TransactionType = "TransactionType";
        }

        public static class Validation
        {
            public const int MaxNameLength = 100;
        }
    }
}
