/*
 * Callback contracts for the end of an overlay or red-eye action, taking a bool flag, plus a
 * red-eye remove-button click identified by an integer tag.
 */
using System.Windows.Controls;

namespace Photooptimizer.classes
{
    public interface IOverlayActionHandler
    {
        void OnEndOverlayAction(bool bBreak);
    }

    public interface IRedEyeActionHandler
    {
        void onEndRedEyeAction(bool bBreak);
        void onRemoveButtonClick(int nTag);
    }
}
