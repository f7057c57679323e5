/*
 * Tree node that, when selected, asks the view to show a graph editor for one axis and asks for
 * the individual ribbon. It passes the view a GraphEditerA that pairs the node's AxisNode with its
 * GraphEditerMakeer. The node's header comes from a localized format string filled with the
 * maker's LocalizationName.
 */
using System;
using System.Windows.Media.Imaging;

namespace StepGo
{
    public class GraphNode : MyTreeNode
    {
        public GraphNode(AxisNode an, GraphEditerMakeer gem)
        {
            this.AxisNode = an;
            GraphEditer = gem;
            // The header is fixed here, so assigning a different GraphEditer later does not change
            // the text shown.
            Header = string.Format(Properties.Resources.GraphEdit, gem.LocalizationName);
        }

        public AxisNode AxisNode { get; private set; }

        public GraphEditerMakeer GraphEditer { get; set; }

        public override void OnSelecting(SelectionArgs sa)
        {
            // A new GraphEditerA is built on each selection, holding the same axis and maker
            // objects.
            sa.View.SelectView(SelectSession.GraphEditer, new GraphEditerA(AxisNode, GraphEditer));
            sa.SelectRebbon = SelectRebbon.Individual;
        }

        public override BitmapImage Image
        {
            // A new BitmapImage is created on every read of this property.
            get { return new BitmapImage(new Uri("Images/chart.png", UriKind.Relative)); }
        }

        public class GraphEditerA
        {
            public AxisNode AxisNode { get; private set; }
            public GraphEditerMakeer GraphEditerMakeer { get; private set; }

            public GraphEditerA(AxisNode axisNode, GraphEditerMakeer graphEditerMakeer)
            {
                this.AxisNode = axisNode;
                this.GraphEditerMakeer = graphEditerMakeer;
            }
        }
    }
}
