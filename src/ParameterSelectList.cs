/*
 * Describes one parameter's selector: a bit field taken from a raw value picks an entry in a list
 * of nodes, each with its own value and localized names. MakeAreaValue does the extraction. Adding
 * nodes to the list sets the list as their parent, and both localization methods cover the list
 * and then each node in turn.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace StepGo
{
    public class ParameterSelectList : ValueAttribute, INotifyPropertyChanged
    {
        public ParameterSelectList()
        {
            Init();
        }

        public ParameterSelectList(uint i)
        {
            ID = i;
            Init();
        }

        private void Init()
        {
            Nodes = new ObservableCollection<ParameterSelectNode>();
            Nodes.CollectionChanged += Child_CollectionChanged;

            // With shift 0 and a mask of Int32.MaxValue, a non-negative value maps to itself, and
            // a negative one loses only its sign bit.
            BitShift = 0;
            BitMask = Int32.MaxValue;
        }


        /// <summary>
        /// Parent is set only on Add, so nodes that come in through a Replace are not re-parented,
        /// and removed nodes keep their old parent.
        /// </summary>
        void Child_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add) return;
            foreach (ValueAttribute c in e.NewItems) c.Parent = this;
        }


        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        #endregion


        [XmlIgnore]
        internal override string Code { get => "pl"; }

        public ObservableCollection<ParameterSelectNode> Nodes { get; set; }

        public int BitShift { get; set; }
        public int BitMask { get; set; }

        /// <summary>
        /// Masks first, then shifts. With mask 0x30, shift 4 and v 0x25, 0x25 &amp; 0x30 is 0x20,
        /// and shifting by 4 gives index 2.
        /// </summary>
        public int MakeAreaValue(int v)
        {
            return (v & BitMask) >> BitShift;
        }


        /// <summary>
        /// The list's own entries come first, followed by the entries of each node in collection
        /// order.
        /// </summary>
        public override List<ValueAttributeLocalization> GetLocalizationNameList()
        {
            var loc = base.GetLocalizationNameList();
            foreach (var node in Nodes)
                loc.AddRange(node.GetLocalizationNameList());
            return loc;
        }

        public override void FitLocalizationNameList(List<ValueAttributeLocalization> lst)
        {
            base.FitLocalizationNameList(lst);
            foreach (var node in Nodes)
                node.FitLocalizationNameList(lst);
        }
    }


    public class ParameterSelectNode : ValueAttribute, INotifyPropertyChanged
    {
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        #endregion


        public ParameterSelectNode()
        { }


        public ParameterSelectNode(uint i)
        {
            ID = i;
        }

        private int value_;



        /// <summary>
        /// Every set raises PropertyChanged, even when the new value equals the old one.
        /// </summary>
        public int Value
        {
            get => value_;
            set { value_ = value; NotifyPropertyChanged("Value"); }
        }


        [XmlIgnore]
        internal override string Code { get => "psn"; }
    }
}
