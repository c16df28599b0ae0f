// Stand-in for the tax authority's (ZATCA) e-invoice SDK command `fatoora`, a Windows program, as ubl_xml starts it:
//   fatoora -sign -invoice <invoice.xml> -signedinvoice <signed.xml>
//     writes the invoice signed: the signature template sample_ext.xml filled with the invoice hash, its ECDSA
//     signature, the certificate and the signed properties, put first into the invoice as its ext:UBLExtensions.
//   fatoora -invoiceRequest -invoice <signed.xml> -apiRequest <request.json>
//     writes {"invoiceHash", "uuid", "invoice"} of a signed invoice: the hash of the invoice without its
//     signature, its UUID and the whole file in base64.
// The invoice hash is SHA-256 of the canonical (C14N) invoice without ext:UBLExtensions and cac:Signature.
// The SDK's folder is the working directory: cert.pem (the certificate), key.pem (the secp256k1 key, base64 DER
// without header lines) and sample_ext.xml.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

class fatoora
{
    static int Main(string[] a)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(a[Array.IndexOf(a, "-invoice") + 1]);
        foreach (XmlNode n in doc.DocumentElement.SelectNodes("*[local-name()='UBLExtensions' or local-name()='Signature']"))
            doc.DocumentElement.RemoveChild(n);
        byte[] hash = Hash(doc);
        if (a[0] == "-invoiceRequest")
        {
            string uuid = doc.DocumentElement.SelectSingleNode("*[local-name()='UUID']").InnerText;
            string invoice = Convert.ToBase64String(File.ReadAllBytes(a[Array.IndexOf(a, "-invoice") + 1]));
            File.WriteAllText(a[Array.IndexOf(a, "-apiRequest") + 1], string.Format(
                "{{\"invoiceHash\":\"{0}\",\"uuid\":\"{1}\",\"invoice\":\"{2}\"}}", Convert.ToBase64String(hash), uuid, invoice));
            return 0;
        }
        var key = ECPrivateKeyStructure.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(File.ReadAllText("key.pem"))));
        X9ECParameters curve = SecNamedCurves.GetByName("secp256k1");
        var signer = SignerUtilities.GetSigner("SHA-256withECDSA");
        signer.Init(true, new ECPrivateKeyParameters(key.GetKey(), new ECDomainParameters(curve)));
        signer.BlockUpdate(hash, 0, hash.Length);
        string cert = string.Join("", Array.FindAll(File.ReadAllLines("cert.pem"), l => !l.StartsWith("-----")));
        string props = "<xades:QualifyingProperties xmlns:xades=\"http://uri.etsi.org/01903/v1.3.2#\" Target=\"signature\"><xades:SignedProperties Id=\"xadesSignedProperties\"><xades:SignedSignatureProperties><xades:SigningTime>"
            + DateTime.UtcNow.ToString("s") + "</xades:SigningTime></xades:SignedSignatureProperties></xades:SignedProperties></xades:QualifyingProperties>";
        var propsDoc = new XmlDocument();
        propsDoc.LoadXml(props);
        string ext = File.ReadAllText("sample_ext.xml")
            .Replace("<ds:DigestValue>xxxxxx</ds:DigestValue>", "<ds:DigestValue>" + Convert.ToBase64String(hash) + "</ds:DigestValue>")
            .Replace("<ds:DigestValue>yyyyyy</ds:DigestValue>", "<ds:DigestValue>" + Convert.ToBase64String(Hash(propsDoc)) + "</ds:DigestValue>")
            .Replace("<ds:SignatureValue>xxxxxx</ds:SignatureValue>", "<ds:SignatureValue>" + Convert.ToBase64String(signer.GenerateSignature()) + "</ds:SignatureValue>")
            .Replace("<ds:X509Certificate>xxxxxx</ds:X509Certificate>", "<ds:X509Certificate>" + cert + "</ds:X509Certificate>")
            .Replace("<ds:Object>XXXXX</ds:Object>", "<ds:Object>" + props + "</ds:Object>");
        var extDoc = new XmlDocument { PreserveWhitespace = true };
        extDoc.LoadXml(ext);
        doc.DocumentElement.PrependChild(doc.ImportNode(extDoc.DocumentElement, true));
        doc.Save(a[Array.IndexOf(a, "-signedinvoice") + 1]);
        return 0;
    }

    static byte[] Hash(XmlDocument doc)
    {
        var c14n = new XmlDsigC14NTransform();
        c14n.LoadInput(doc);
        return SHA256.Create().ComputeHash((Stream)c14n.GetOutput(typeof(Stream)));
    }
}
