/*
 * Tree node holding an axis, set once in the constructor, and a list of graph screen definitions
 * named Parameters. The constructor leaves that list null until it is assigned, and the class
 * overrides no selection handling.
 */
using System.Collections.Generic;

namespace StepGo
{
    /// <summary>
    /// サイドバーに表示するグラフィックを定義する
    /// </summary>
    class GridEditNode : MyTreeNode
    {
        #region public プロパティー
        /// <summary>
        /// ノードに対応させたパラメータのリスト
        /// </summary>
        public List<GraphEditerMakeer> Parameters
        {
            get;
            set;
        }
        /// <summary>
        /// ノードに対応させた機器データ
        /// </summary>
        public AxisNode AxisNode
        {
           get;
           private set;
        }
        #endregion public プロパティー

        #region コンストラクタ

        public GridEditNode(AxisNode an):base()
        {
            this.AxisNode = an;
        }
        #endregion コンストラクタ
    }
}
