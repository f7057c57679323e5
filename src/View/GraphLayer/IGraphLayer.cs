/*
 * Contract that every graph layer control meets, so GraphEdit can set it up with an axis node,
 * layer data and the baseplate's shared attributes, redraw it, switch it active or inactive and
 * show its parameter grid.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;

namespace StepGo.View.GraphLayer
{
    public interface IGraphLayer
    {
        void Setup(AxisNode an, GraphLayerData d, GraphLayerAttributes ga);

        void Active();
        void Deactive();
        
        void MouseMove(MouseEventArgs e);
        void MouseDown(MouseButtonEventArgs e);
        void MouseUp(MouseButtonEventArgs e);
        void MouseLeave(MouseEventArgs e);

        #region properties

        AxisNode AxisNode
        {
            get;
        }

        GraphLayerData GraphLayerData
        {
            get;
        }

        GraphLayerAttributes GraphLayerAttributes
        {
            get;
        }

        int MaxValue
        {
            get;
        }

        Brush DrawBrush
        {
            get;
        }

        #endregion

        ObservableCollection<Parameter> GetParameterList();

        void Update();
    }
}
