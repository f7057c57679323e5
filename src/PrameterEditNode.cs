/*
 * Tree node under an axis that opens that axis's parameter grid when selected.
 */
namespace StepGo
{
    /// <summary>
    /// コントロールパネルのツリービューノード
    /// </summary>
    public class PrameterEditNode : MyTreeNode
    {
        public PrameterEditNode(AxisNode an)
            : base()
        {
            this.AxisNode = an;

            this.Header = Properties.Resources.Parameter;
        }

        #region public プロパティー

        /// <summary>
        /// ノードに対応させた機器データ
        /// </summary>
        public AxisNode AxisNode
        {
            get;
            private set;
        }
        #endregion public プロパティー

        #region public メソッド

        public override void OnSelecting(SelectionArgs sa)
        {
            // Passes the owning AxisNode, not this node, as the view's data; SelectionView shows
            // gridEdit1 for the Parameter session.
            sa.View.SelectView(SelectSession.Parameter, this.AxisNode);
        }
        #endregion public メソッド
    }
}
