namespace Fiskal {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=false)]
    public class RacunZahtjev : EntityBase<RacunZahtjev> {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ZaglavljeType Zaglavlje { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public RacunType Racun { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id { get; set; }
    }
}
