using System;

namespace Fiskal
{
	/// <remarks/>
	[System.Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
	public enum OznakaZatvaranjaType {

		/// <remarks/>
		Z,
	}

	/// <remarks/>
	[System.Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
	public enum OznakaSlijednostiType {

		/// <remarks/>
		N,

		/// <remarks/>
		P,
	}

	/// <remarks/>
	[System.Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
	public enum NacinPlacanjaType {

		/// <remarks/>
		G,

		/// <remarks/>
		K,

		/// <remarks/>
		C,

		/// <remarks/>
		T,

		/// <remarks/>
		O,
	}
}
