/*
 * Declares a one-method contract that hands an implementer a System.Drawing color.
 */
using System.Drawing;

namespace Photooptimizer.Interop.classes {
    public interface ILiveEyeColorActionHandler {
        void UpdateEyeColor_ColorAction(Color color);
    }
}
