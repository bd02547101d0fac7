namespace Fiskal {
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class GreskeType : EntityBase<GreskeType> {
        
        [System.Xml.Serialization.XmlElementAttribute("Greska", Order=0)]
        public System.Collections.Generic.List<GreskaType> Greska {
            get {
                return this.greskaField;
            }
            set {
                this.greskaField = value;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<GreskaType> greskaField;
        
        public GreskeType() {
            this.greskaField = new System.Collections.Generic.List<GreskaType>();
        }
    }
}
