using Fusillade;

namespace Elvaren.Mobile.Services.Base
{
    public interface IApiService<T>
    {
        T GetApi(Priority priority = Priority.UserInitiated);
    }

    /// <summary>
    /// Marks the Refit interfaces of the backend.
    /// </summary>
    public interface IBaseApi
    {
    }
}
