namespace Fiskal {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class ZaglavljeType : EntityBase<ZaglavljeType> {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IdPoruke { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DatumVrijeme { get; set; }
    }
}
