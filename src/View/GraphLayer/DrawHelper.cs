/*
 * Forces a Line to re-read its bound endpoint values so that it redraws at the current data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace StepGo.View.GraphLayer
{
    class DrawHelper
    {
        /// <summary>
        /// Calls UpdateTarget on the X1, Y1, X2 and Y2 bindings in turn. Any endpoint without a
        /// binding is skipped, so fixed coordinates are left as they are.
        /// </summary>
        public static void LineBindingUpdate(Line line)
        {
            var bindingExpressionBase = line.GetBindingExpression(Line.X1Property);
            if (bindingExpressionBase != null)
            {
                bindingExpressionBase.UpdateTarget();
            }
            bindingExpressionBase = line.GetBindingExpression(Line.Y1Property);
            if (bindingExpressionBase != null)
            {
                bindingExpressionBase.UpdateTarget();
            }
            bindingExpressionBase = line.GetBindingExpression(Line.X2Property);
            if (bindingExpressionBase != null)
            {
                bindingExpressionBase.UpdateTarget();
            }
            bindingExpressionBase = line.GetBindingExpression(Line.Y2Property);
            if (bindingExpressionBase != null)
            {
                bindingExpressionBase.UpdateTarget();
            }
        }
    }



}
