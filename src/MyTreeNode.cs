/*
 * Base node for a bound tree: Nodes, IsSelected and Header raise PropertyChanged when set so a
 * bound view updates. Subclasses override Image, OnSelecting and OnDoubleClick to supply an icon
 * and react to the user. Every property here is XmlIgnore, so XmlSerializer skips them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
namespace StepGo{
	public  class MyTreeNode : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String info) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private bool isSelected = false;
		private ObservableCollection<MyTreeNode> nodes = new ObservableCollection<MyTreeNode> ();
		private string header = "";

		public MyTreeNode() {
		}
		/// <summary>
		/// Both overrides defer to object, so nodes compare by reference identity.
		/// </summary>
		public override bool Equals (object obj){
			return base.Equals (obj);
		}
		public override int GetHashCode (){
			return base.GetHashCode ();
		}
		[XmlIgnore]
		public virtual BitmapImage Image {
			get { 
				// Builds a new image from a relative resource path on every get.
				return new BitmapImage(new Uri("Images/327_Options_16x16_72.png",UriKind.Relative));
			}
		}
		/// <summary>
		/// Nodes.
		/// </summary>
		/// <value>The nodes.</value>
		[XmlIgnore]
		public ObservableCollection<MyTreeNode> Nodes {
			get { return nodes; }
			set {
				nodes = value;
				NotifyPropertyChanged ("Nodes");
			}
		}

		/// <summary>
		/// Is Selected
		/// </summary>
		/// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
		[XmlIgnore]
		public bool IsSelected {
			get { return isSelected; }
			set {
				isSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		/// <summary>
		/// Only subclasses can set it; ToString returns it, or an empty string when it is null.
		/// </summary>
		[XmlIgnore]
		public string Header {
			get { return header; }
			protected set {
				header = value;
				NotifyPropertyChanged ("Header");
			}
		}

		public virtual void OnSelecting(SelectionArgs sa){
			
		}
		public virtual void OnDoubleClick(SelectionArgs sa){
			
		}
		public override string ToString ()
		{
			
			return string.Format ("{0}", Header);
		}
	}
}
