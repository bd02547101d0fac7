namespace Fiskal {
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class PdvType : EntityBase<PdvType>  {
        [System.Xml.Serialization.XmlElementAttribute("Porez", Order=0)]
        public System.Collections.Generic.List<PorezType> Porez {
            get {
                return this.porezField;
            }
            set {
                this.porezField = value;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<PorezType> porezField;
        
        public PdvType() {
            this.porezField = new System.Collections.Generic.List<PorezType>();
        }
    }
}
