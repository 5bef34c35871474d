/*
 * Treats a value as empty when it is null or its ToString text is empty. Non-nullable value types
 * are never null here, so int 0 gives "0" and counts as not empty, and IsNotNullOrEmpty is the
 * exact negation.
 */
namespace Elvaren.Mobile.Extensions
{
    public static class ValueExtensions
    {
        public static bool IsNullOrEmpty<T>(this T source)
        {
            if (source == null)
            {
                return true;
            }

            return string.IsNullOrEmpty(source.ToString());
        }

        public static bool IsNotNullOrEmpty<T>(this T source)
        {
            if (source == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(source.ToString());
        }
    }
}
