/*
 * Declares a contract for receivers of a display-update callback carrying two numbers.
 */
namespace Photooptimizer.Interop.classes
{
    public interface ILiveActionCallbackHandler
    {
        int HandleUpdateDisplayEventCallback(uint nValue, int nParam);
    }
}
