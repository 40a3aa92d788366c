/*
 * Declares three int-returning update methods that differ only in parameter shape: ints with a
 * bool, five ints, or an int with a string.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveActionUpdateHandler
    {
        int UpdateLiveAction_2i_1b(int nParamCount, int nValue1, int nValue2, bool bValue1);

        int UpdateLiveAction_5i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5);

        int UpdateLiveAction_1i_1s(int nValue1, string sValue1);
    }
}
