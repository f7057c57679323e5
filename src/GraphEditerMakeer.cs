/*
 * Definition of one graph screen in a device profile: its layers plus an OptionMoniter string,
 * with localization handled the same way as in ParameterAttribute.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace StepGo
{
    /// <summary>
    /// 画面構成を定義する
    /// </summary>
    public class GraphEditerMakeer : ValueAttribute
    {
        public GraphEditerMakeer()
            : base()
        {
            this.Init();
        }
        public GraphEditerMakeer(uint id)
            : base()
        {
            this.ID = id;
            this.Init();
        }

        private void Init()
        {
            // Both constructors create the layer list so the localization loops never meet null.
            // Unlike in ParameterAttribute, layers get no parent link here.
            this.Layer = new ObservableCollection<GraphLayerData>();
        }
        public ObservableCollection<GraphLayerData> Layer
        {
            get;
            set;
        }
        public string OptionMoniter
        {
            get;
            set;
        }

        internal override string Code
        {
            // "g" is not among the prefixes AxisNode.GetData(string) accepts, so graph codes
            // cannot be looked up there.
            get { return "g"; }
        }
        public override List<ValueAttributeLocalization> GetLocalizationNameList()
        {
            // Base entries come first, then each layer's entries in order.
            List<ValueAttributeLocalization> baseLst = base.GetLocalizationNameList();

            foreach (GraphLayerData glr in this.Layer)
            {
                baseLst.AddRange(glr.GetLocalizationNameList());
            }

            return baseLst;
        }
        public override void FitLocalizationNameList(List<ValueAttributeLocalization> lst)
        {
            base.FitLocalizationNameList(lst);

            foreach (GraphLayerData glr in this.Layer)
            {
                glr.FitLocalizationNameList(lst);
            }

        }
    }
}
