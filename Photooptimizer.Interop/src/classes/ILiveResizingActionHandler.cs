/*
 * Declares one int-returning method for the resizing tool, which takes a value count followed by
 * six int values.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveResizingActionHandler
    {
        // POS_LiveResizingAction_Handler_handleSendData
        int HandleSendData(int nValueCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6);
    }
}
