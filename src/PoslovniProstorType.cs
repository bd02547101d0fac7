namespace Fiskal {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class PoslovniProstorType : EntityBase<PoslovniProstorType> {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Oib { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string OznPoslProstora { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public AdresniPodatakType AdresniPodatak { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string RadnoVrijeme { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string DatumPocetkaPrimjene { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public OznakaZatvaranjaType OznakaZatvaranja { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OznakaZatvaranjaSpecified { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string SpecNamj { get; set; }
    }
}
