/*
 * Tree node that, when selected, shows the monitor view for its axis and the individual ribbon.
 */
namespace StepGo{
	public class MonitorNode : MyTreeNode{
		public MonitorNode(AxisNode an){
			Header = global::StepGo.Properties.Resources.Monitor;
			AxisNode = an;
		}

		public AxisNode AxisNode { get;private set; }
		public override void OnSelecting(SelectionArgs sa){
			sa.View.SelectView(SelectSession.Monitor, AxisNode);
			sa.SelectRebbon = SelectRebbon.Individual;
		}
	}
}
