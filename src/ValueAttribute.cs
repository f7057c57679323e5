using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace StepGo
{
	/// <summary>
	/// Value Property
	/// </summary>
	public class ValueAttribute{
		public ValueAttribute(){
			ViewLevel = ViewLevel.User;
			SignedType = SignedType.Unsigned;
		}
		public uint ID {get;set;}
		public string Name{get;set;}
		public ViewLevel ViewLevel{ get; set;}
		public SignedType SignedType { get; set;}
		public int Size {get;set;}
		public string Unit {get;set;}
		public string Help {get;set;}

		/// <summary>
		/// Localizations the name.
		/// </summary>
		/// <value>The name of the localization.</value>
		[XmlIgnore]
		public string LocalizationName { get; set;}

		/// <summary>
		/// Localizations the help.
		/// </summary>
		[XmlIgnore]
		public string LocalizationHelp { get; set;}

		/// <summary>
		/// Gets the code.
		/// </summary>
		/// <value>The code.</value>
		[XmlIgnore]
		virtual internal string Code{
			get{ return "";}
		}


		/// <summary>
		/// Gets the I d path.
		/// </summary>
		/// <value>The I d path.</value>
		[XmlIgnore]
		public string IDPath {
			get {
				string path = "";
				if (Parent != null) {
					path = Parent.IDPath;
				}
				path += ID.ToString ();
				return path;
			}
		}
		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>The parent.</value>
		[XmlIgnore]
		public ValueAttribute Parent {get;set;}

		/// <summary>
		/// Gets the localization name list.
		/// </summary>
		/// <returns>The localization name list.</returns>
		virtual public List<ValueAttributeLocalization> GetLocalizationNameList(){
			List<ValueAttributeLocalization> lst = new List<ValueAttributeLocalization> ();

			ValueAttributeLocalization loc = new ValueAttributeLocalization ();
			loc.Code = Code;
			loc.IDPath = IDPath;
			loc.Name = Name;
			lst.Add (loc);
			return lst;
		}

		/// <summary>
		/// Fits the localization name list.
		/// </summary>
		/// <param name="lst">List.</param>
		virtual public void FitLocalizationNameList(List<ValueAttributeLocalization> lst){
			IEnumerable<ValueAttributeLocalization> cho = lst.Where (l => l.Code == Code && l.IDPath == IDPath);

			LocalizationName = Name;
			LocalizationHelp = Help;

			foreach (ValueAttributeLocalization loc in cho) {
				if (!string.IsNullOrEmpty (loc.LocalizaName)) {
					LocalizationName = loc.LocalizaName;
				}
				if (!string.IsNullOrEmpty (loc.LocalizaHelp)) {
					LocalizationHelp = loc.LocalizaHelp;
				}
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="StepGo.ValueAttribute"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="StepGo.ValueAttribute"/>.</returns>
		public override string ToString ()
		{
			return Name +" : " + LocalizationName;
		}
	}
}
