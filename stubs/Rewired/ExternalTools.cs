// Stand-in for Rewired.Utils.ExternalTools and its interface (Guavaman Enterprises): the helper object that
// InputManager_Base asks its derived class for; no Unity-side tools are needed here.
namespace Rewired.Utils.Interfaces
{
    public interface IExternalTools { }
}

namespace Rewired.Utils
{
    public class ExternalTools : Interfaces.IExternalTools { }
}
