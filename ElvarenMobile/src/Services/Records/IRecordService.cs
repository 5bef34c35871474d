/*
 * An empty contract for the record service; it declares no members.
 */
namespace Elvaren.Mobile.Services.Records
{
    public interface IRecordService
    {
    }
}
