namespace Fiskal {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class AdresaType : EntityBase<AdresaType> {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Ulica { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string KucniBroj { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string KucniBrojDodatak { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string BrojPoste { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Naselje { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Opcina { get; set; }
    }
}
