using System.Threading.Tasks;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Controls.Components.Base
{
    /// <summary>
    /// What a component knows of its form.
    /// </summary>
    public interface IFormMediator
    {
        IAppServicesFacade AppServiceFacade { get; }

        /// <summary>
        /// Called when the component's value changed; validate asks to check it again.
        /// </summary>
        Task NotifyAsync(BaseComponent component, bool validate);
    }
}
