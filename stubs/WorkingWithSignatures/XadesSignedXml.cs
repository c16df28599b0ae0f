// Stand-in for XadesSignedXml of the XAdES signing sample (namespace WorkingWithSignatures): a SignedXml
// whose references of the form "#id" also find an element with that Id inside the signature's own objects
// (the xades:SignedProperties), which SignedXml alone looks for only in the signed document.
using System.Security.Cryptography.Xml;
using System.Xml;

namespace WorkingWithSignatures
{
    public class XadesSignedXml : SignedXml
    {
        public XadesSignedXml(XmlDocument document) : base(document) { }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            XmlElement found = base.GetIdElement(document, idValue);
            if (found != null)
                return found;
            foreach (DataObject o in Signature.ObjectList)
                foreach (XmlNode n in o.Data)
                {
                    XmlElement e = n as XmlElement;
                    XmlElement hit = e == null ? null : e.SelectSingleNode("descendant-or-self::*[@Id='" + idValue + "']") as XmlElement;
                    if (hit != null)
                        return hit;
                }
            return null;
        }
    }
}
