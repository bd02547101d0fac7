namespace Fiskal {
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class NaknadeType : EntityBase<NaknadeType> {
        
        [System.Xml.Serialization.XmlElementAttribute("Naknada", Order=0)]
        public System.Collections.Generic.List<NaknadaType> Naknada {
            get {
                return this.naknadaField;
            }
            set {
                this.naknadaField = value;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<NaknadaType> naknadaField;
        
        public NaknadeType() {
            this.naknadaField = new System.Collections.Generic.List<NaknadaType>();
        }
    }
}
