/*
 * Holds one graph layer's GraphType and an ordered list of string settings, reported under the
 * code "gl"; each constructor creates an empty list, and the uint one sets ID first.
 */
using System.Collections.ObjectModel;

namespace StepGo
{
    public class GraphLayerData : ValueAttribute
    {
        public GraphLayerData(uint i)
        {
            ID = i;
            Init();
        }

        public GraphLayerData()
        {
            Init();
        }

        protected void Init()
        {
            Parameter = new ObservableCollection<string>();
        }

        public GraphType GraphType { get; set; }

        public ObservableCollection<string> Parameter { get; set; }

        internal override string Code
        {
            get
            {
                return "gl";
            }
        }
    }
}
