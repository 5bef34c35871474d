using System.Collections.Generic;
using System.Linq;

namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// The server's envelope: the payload in Data, error lines in Errors.
    /// </summary>
    public class ApiResponse<T>
    {
        public T Data { get; set; }
        public IEnumerable<string> Errors { get; set; } = Enumerable.Empty<string>();
    }

    /// <summary>
    /// Sent as the multipart part "apiRequest": the object and the files picked for its fields.
    /// </summary>
    public class ApiRequest<T>
    {
        public T Data { get; set; }
        public IEnumerable<FileModel> Files { get; set; } = Enumerable.Empty<FileModel>();
    }

    public class PaginatedItemsModel<T>
    {
        public IEnumerable<T> Items { get; set; } = Enumerable.Empty<T>();
        public long FilteredCount { get; set; }
    }

    public class FileModel
    {
        public string DataPropertyTypeId { get; set; }
        public string FileName { get; set; }
        public string FileBase64 { get; set; }
    }
}
