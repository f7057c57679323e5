/*
 * Holds the stored definition of one drive parameter: its default, its limits, how it is edited,
 * and the select lists that give names to its values. Select lists added to the collection are
 * linked back to this definition as their parent. Localization requests are handled by the base
 * first and then passed down to every select list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace StepGo
{
    /// <summary>
    /// コントロールパネルデータを記録
    /// </summary>
    
    public class ParameterAttribute :ValueAttribute 
    {
        public ParameterAttribute()
        {
            SelectList = new ObservableCollection<ParameterSelectList>();
            // The handler is wired at construction; assigning a new collection through the public
            // setter replaces the instance without the handler.
            SelectList.CollectionChanged += new NotifyCollectionChangedEventHandler(Child_CollectionChanged);
        }
        public ParameterAttribute(uint p)
        {
            ID = p;
            SelectList = new ObservableCollection<ParameterSelectList>();
            SelectList.CollectionChanged += new NotifyCollectionChangedEventHandler(Child_CollectionChanged);
        }

        #region  public プロパティー
        /// <summary>
        /// 初期値
        /// </summary>
        public int Default { get; set; }
        /// <summary>
        /// 最大値
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// 最小値
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// 個別かグループか
        /// </summary>
        public ParameterSelectBond Bond { get; set; }
        /// <summary>
        /// 値の設定方法
        /// </summary>
        public ParameterViewType ViewType { get; set; }
        public ObservableCollection<ParameterSelectList> SelectList { get; set; }
        #endregion public プロパティー

        #region private メソッド

        private void Child_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions set Parent. Each new item must be a ValueAttribute or the cast
            // throws, and removed or replaced items are left as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object o in e.NewItems)
                {
                    ((ValueAttribute)o).Parent = this;
                }
            }
        }

        #endregion

        #region  public プロパティー

        internal override string Code
        {
            get
            {
                // The "p" prefix is what AxisNode.GetData(string) reads to search the Parameters
                // list.
                return "p";
            }
        }


        #endregion public プロパティー

        #region public メソッド

        public override List<ValueAttributeLocalization> GetLocalizationNameList()
        {
            // Returns the base entries followed by every select list's entries, in collection
            // order.
            List<ValueAttributeLocalization> baseLst = base.GetLocalizationNameList();

            foreach (ParameterSelectList psl in this.SelectList)
            {
                baseLst.AddRange(psl.GetLocalizationNameList());
            }

            return baseLst;
        }
        public override void FitLocalizationNameList(List<ValueAttributeLocalization> lst)
        {
            // Passes the same full list to the base and then to each select list in order.
            base.FitLocalizationNameList(lst);

            foreach (ParameterSelectList psl in this.SelectList)
            {
                psl.FitLocalizationNameList(lst);
            }

        }
        #endregion public メソッド

    }
}
