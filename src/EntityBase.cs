namespace Fiskal {
    using System.IO;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Base of the schema classes: Serialize writes the object as XML with the prefix tns bound to
    /// the CIS namespace.
    /// </summary>
    [System.SerializableAttribute()]
    public abstract class EntityBase<T> {
        
        public virtual string Serialize() {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("tns", "http://www.apis-it.hr/fin/2012/types/f73");
            using (StringWriter sw = new StringWriter()) {
                new XmlSerializer(typeof(T)).Serialize(sw, this, ns);
                return sw.ToString();
            }
        }
    }
}
