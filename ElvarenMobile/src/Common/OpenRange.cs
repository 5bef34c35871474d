namespace Elvaren.Mobile.Common
{
    /// <summary>
    /// A range filter value; either end may be left open (null).
    /// </summary>
    public class OpenRange
    {
        public object Min { get; set; }

        public object Max { get; set; }
    }
}
