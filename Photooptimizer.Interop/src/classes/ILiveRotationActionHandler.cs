/*
 * Declares three void setters for free rotation, each pushing one setting on its own: the angle in
 * degrees as a double, an int mode, or a System.Drawing.Color.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveRotationActionHandler
    {
        // POS_LiveRotationAction_Handler_UpdateFreeRotation_RotateAction
        void UpdateFreeRotation_RotateAction(double fAngleDegrees);
        // POS_LiveRotationAction_Handler_UpdateFreeRotation_ModeAction
        void UpdateFreeRotation_ModeAction(int nMode);
        // POS_LiveRotationAction_Handler_UpdateFreeRotation_ColorAction
        void UpdateFreeRotation_ColorAction(System.Drawing.Color color);
    }
}
