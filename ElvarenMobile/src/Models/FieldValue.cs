using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Common;

namespace Elvaren.Mobile.Models
{
    public interface IContentHolder
    {
        string GetContent();
        string GetTitle();
        bool IsRestricted();
    }

    /// <summary>
    /// One shown value: Value is the text (or the URL of a file or image), NativeValue the raw value
    /// (e.g. "lat,lon" of a position), DisplayText a short text for values shown as a link.
    /// </summary>
    public class FieldValue : IContentHolder
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public object NativeValue { get; set; }
        public string DisplayText { get; set; }
        public UiPresentation FieldType { get; set; }

        /// <summary>
        /// Only admin users may open the content.
        /// </summary>
        public bool Restricted { get; set; }

        public string GetContent() => Value?.ToString();

        public string GetTitle() => Name;

        public bool IsRestricted() => Restricted;
    }

    /// <summary>
    /// Consecutive values shown by one template (FieldType: Text, File, Image, Position or Signature).
    /// </summary>
    public class FieldGroup
    {
        public string Name { get; set; }
        public UiPresentation FieldType { get; set; }
        public IEnumerable<FieldValue> FieldValues { get; set; } = Enumerable.Empty<FieldValue>();
    }
}
