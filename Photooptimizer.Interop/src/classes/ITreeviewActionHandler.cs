/*
 * Declares a contract for handlers offering one parameterless Refresh that returns an int.
 */
namespace Photooptimizer.Interop.classes
{
    public interface ITreeviewActionHandler
    {
        int Refresh();
    }
}
