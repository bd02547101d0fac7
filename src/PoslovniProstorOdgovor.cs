namespace Fiskal {
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.450")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=false)]
    public class PoslovniProstorOdgovor : EntityBase<PoslovniProstorOdgovor> {

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ZaglavljeOdgovorType Zaglavlje
        {
            get
            {
                return this.zaglavljeField;
            }
            set
            {
                this.zaglavljeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Greska", IsNullable=false)]
        public List<GreskaType> Greske
        {
            get
            {
                return this.greskeField;
            }
            set
            {
                this.greskeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private ZaglavljeOdgovorType zaglavljeField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<GreskaType> greskeField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string idField;
        
        public PoslovniProstorOdgovor() {
            this.greskeField = new System.Collections.Generic.List<GreskaType>();
            this.zaglavljeField = new ZaglavljeOdgovorType();
        }
    }
}
