namespace Fiskal {
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IsNullable=true)]
    public class RacunType : EntityBase<RacunType> {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Oib { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool USustPdv { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string DatVrijeme { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public OznakaSlijednostiType OznSlijed { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public BrojRacunaType BrRac { get; set; }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=5)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Porez", IsNullable=false)]
        public List<PorezType> Pdv { get; set; }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=6)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Porez", IsNullable=false)]
        public List<PorezType> Pnp { get; set; }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=7)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Porez", IsNullable=false)]
        public List<PorezOstaloType> OstaliPor { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string IznosOslobPdv { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string IznosMarza { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string IznosNePodlOpor { get; set; }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=11)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Naknada", IsNullable=false)]
        public List<NaknadaType> Naknade { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string IznosUkupno { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public NacinPlacanjaType NacinPlac { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string OibOper { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string ZastKod { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public bool NakDost { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string ParagonBrRac { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string SpecNamj { get; set; }
    }
}
