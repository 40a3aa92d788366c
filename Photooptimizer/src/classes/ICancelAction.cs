/*
 * Declares one internal cancel operation that takes two boolean flags.
 */
namespace Photooptimizer.classes
{
    internal interface ICancelAction
    {
        void cancelAction(bool bDefault, bool bUpdateImages);
    }
}
