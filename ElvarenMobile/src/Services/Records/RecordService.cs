namespace Elvaren.Mobile.Services.Records
{
    /// <summary>
    /// The create pages take it; nothing asks it for records yet.
    /// </summary>
    public class RecordService : IRecordService
    {
    }
}
