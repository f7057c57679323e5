/*
 * Contract that every graph layer control meets, so GraphEdit can set it up with an axis node,
 * layer data and the baseplate's shared attributes, redraw it, switch it active or inactive and
 * show its parameter grid.
 */
using System.Windows.Controls;
using System.Windows.Media;
using StepGo.GraphNode;

namespace StepGo.View.GraphLayer
{
    public interface IGraphLayer
    {
        Brush DrawBrush { get; }

        void Setup(AxisNode axisNode, GraphLayerData data, LayerAttribute[] layerAttribute);

        void Update();

        void UpdateMonitor(StepGo.GraphNode.DateValue[] pts);

        void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs mouseButtonEventArgs);

        void OnMouseMove(System.Windows.Input.MouseEventArgs mouseEvenArgs);

        void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs mouseButtonEventArgs);

        GraphLayerData GraphLayerData { get; }

        void Active();

        void Deactive();

        DataGridBase GetParameterList();
    }
}
