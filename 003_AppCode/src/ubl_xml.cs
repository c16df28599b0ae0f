/*
 * Builds a UBL 2 invoice from a bill's data table and line items, writes it as XML files under a
 * given folder, and produces hashes, an ECDSA signature, a XAdES SignedXml object and a QR
 * attachment for it. Create_ubl_simple drives the whole path. It fills an InvoiceType, writes it
 * to disk, strips empty placeholder elements, canonicalizes and hashes the text with C14N_256Hash,
 * signs the raw hash with ECDSA_Sign2, and wraps the result through SignDocument2 and
 * AddXAdESProperties. It then hands the files to an external command run through cmd.exe and
 * records the results in the database. The ff logger is set only by Create_ubl_simple, and most
 * catch blocks log through it. The other members are hashing, hex, key and formatting helpers.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using System.Numerics;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Generators;
using WorkingWithSignatures;
using Org.BouncyCastle.Asn1.Pkcs;
using System.Diagnostics;
public class ubl_xml
{
    /// <summary>
    /// Id given to the ds:Signature element. AddXAdESProperties also uses it as the
    /// QualifyingProperties Target, so both places always carry the same value.
    /// </summary>
    private const string SignatureId = "signature";
    /// <summary>
    /// Id of the xades:SignedProperties element. The extra reference added in AddXAdESProperties
    /// points to it as '#' plus this value.
    /// </summary>
    private const string SignaturePropertiesId = "xadesSignedProperties";



    /// <summary>
    /// Logger and database helper, assigned only at the start of Create_ubl_simple. Methods that
    /// log in their catch blocks rely on that call having run first.
    /// </summary>
    private DB.fun ff;
    public ubl_xml() {
    }
    /// <summary>
    /// Returns the canonical XML 1.0 form (without comments) of the text after the same clean-up
    /// C14N_256Hash does. If parsing fails, it logs and returns null.
    /// </summary>
    public string CN14(string text)
    {
        try
        {

            // Line endings are made LF before parsing, so the input uses the same line break as
            // files written with get_xml_write_setting.
            text = text.Replace("\r\n", "\n");
            // Removes the empty self-closing elements left by the blank placeholders
            // Create_ubl_simple sets up (an empty document reference, an empty signature and an
            // empty extension list), so they never reach the canonical text.
            text = text.Replace("<cac:AdditionalDocumentReference />", "");
            text = text.Replace("<cac:Signature />", "");
            text = text.Replace("<ext:UBLExtensions />", "");

            var doc = new XmlDocument();
            // PreserveWhitespace keeps the indentation text nodes, which canonical XML retains.
            // Without it, the canonical bytes would differ from the layout of the file on disk.
            doc.PreserveWhitespace = true;
            doc.LoadXml(text); 
            var c14N = new XmlDsigC14NTransform();
            c14N.LoadInput(doc);
            // The transform's Stream output is the canonical byte stream; reading it to the end
            // gives the canonical string.
            var x = (System.IO.Stream)c14N.GetOutput(typeof(System.IO.Stream));
            var sr = new System.IO.StreamReader(x);
            var line = sr.ReadToEnd();



            return line;
        }
        catch (Exception ex)
        {
            ff.insert_log("C14N_error:" + ex.Message + ":" + ex.GetType() + ":" + ex.InnerException);
        }
        return null;
    }
    /// <summary>
    /// Canonicalizes the text as CN14 does, then hashes the UTF-8 bytes of the canonical string
    /// with SHA-256. With type_bytes 1 it returns the 32 raw digest bytes; with any other value it
    /// returns the UTF-8 bytes of the 64-character lowercase hex form. Create_ubl_simple calls it
    /// twice on the same text to get both forms. On failure it logs and returns null.
    /// </summary>
    public byte[] C14N_256Hash(string text,int type_bytes=0)
    {
        try
        {

            text = text.Replace("\r\n", "\n");
            text = text.Replace("<cac:AdditionalDocumentReference />", "");
            text = text.Replace("<cac:Signature />", "");
            text = text.Replace("<ext:UBLExtensions />", "");

            var doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(text);
            var c14N = new XmlDsigC14NTransform();
            c14N.LoadInput(doc);
            var x = (System.IO.Stream)c14N.GetOutput(typeof(System.IO.Stream));
            var sr = new System.IO.StreamReader(x);
            var line = sr.ReadToEnd();

            //get hash of the original text.
            UTF8Encoding uTF8Encoding = new UTF8Encoding(false);
            
            if (String.IsNullOrEmpty(text))
                return null;
 
            using (var sha = new System.Security.Cryptography.SHA256Managed())
            {

                // The canonical string is hashed, not the input text, so the placeholder removal
                // and LF change above affect the digest.
                byte[] bytes = sha.ComputeHash(uTF8Encoding.GetBytes(line));
                string hash = string.Empty;
                // Builds lowercase hex two digits per byte: a digest starting 0x0A 0xFF gives
                // '0aff...', 64 characters for 32 bytes.
                foreach (byte x1 in bytes)
                    hash += String.Format("{0:x2}", x1);


                // The hex string's UTF-8 bytes, so this form is 64 bytes long, twice the size of
                // the raw digest.
                byte[] hex_bytes = System.Text.Encoding.UTF8.GetBytes(hash);
                if (type_bytes == 1)
                    return bytes;
                else
                    return hex_bytes;
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("C14N_256Hash_Base64_error:" + ex.Message);
        }
        return null;
    }
    /// <summary>
    /// Returns the same two forms as C14N_256Hash. The difference is that the text is not cleaned
    /// of placeholders or CRLF first, and the canonical stream is hashed directly rather than
    /// through a string.
    /// </summary>
    public byte[] C14N_256Hash2(string text, int type_bytes = 0)
    {
        try
        {
            //get hash of the original text.
            XmlDsigC14NTransform tr = new XmlDsigC14NTransform();
            var doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(text);
            tr.LoadInput(doc);
 

            if (String.IsNullOrEmpty(text))
                return null;

            using (var sha = new System.Security.Cryptography.SHA256Managed())
            {


                // The canonical bytes are hashed as they come out of the transform, with no
                // decoding to text and re-encoding.
                System.IO.Stream input = (System.IO.Stream)tr.GetOutput(typeof(System.IO.Stream));
                byte[] bytes = sha.ComputeHash(input);
                string hash = string.Empty;
                foreach (byte x in bytes)
                    hash += String.Format("{0:x2}", x);


                byte[] hex_bytes = System.Text.Encoding.UTF8.GetBytes(hash);
                if (type_bytes == 1)
                    return bytes;
                else
                    return hex_bytes;
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("C14N_256Hash_Base64_error:" + ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Returns the UTF-8 bytes of the uppercase hex MD5 of the ASCII-encoded input: 32 bytes for
    /// the 16-byte digest. ASCII encoding turns characters outside its range into '?' before
    /// hashing.
    /// </summary>
    public byte[] CreateMD5(string input)
    {
        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // X2 gives uppercase hex, unlike the lowercase {0:x2} used by the other hash
                // helpers. The same digest therefore yields different text in the two forms.
                sb.Append(hashBytes[i].ToString("X2"));
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sb.ToString());

            return bytes;
        }
    }
    /// <summary>
    /// Turns raw bytes into the UTF-8 bytes of their lowercase hex text, the same encoding the hash
    /// methods return for type_bytes other than 1. For example, {0x01, 0xAB} gives the bytes of
    /// '01ab'. An empty array gives an empty array.
    /// </summary>
    public byte[] x2_bytes(byte[] crypto)
    {
        

        string hex = string.Empty;
        foreach (byte x in crypto)
            hex += String.Format("{0:x2}", x);


        byte[] hex_bytes = System.Text.Encoding.UTF8.GetBytes(hex);
        return hex_bytes;
    }
    /// <summary>
    /// Computes the SHA-256 of the text's UTF-8 bytes and returns it raw (type_bytes 1) or as UTF-8
    /// hex text. Null or empty text returns null without hashing. AddXAdESProperties uses the hex
    /// form, so its certificate digest is the Base64 of 64 hex characters rather than of the 32 raw
    /// bytes.
    /// </summary>
    public byte[] sha_256(string text, int type_bytes = 0)
    {
        try
        {
                if (String.IsNullOrEmpty(text))
                return null;

            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                //converting the hashed string into a byte for input in the invoice structure    
                byte[] textData = System.Text.Encoding.UTF8.GetBytes(text);
                string hash = string.Empty;

                byte[] bytes = sha.ComputeHash(textData);

                foreach (byte x in bytes)
                    hash += String.Format("{0:x2}", x);


                byte[] hex_bytes = System.Text.Encoding.UTF8.GetBytes(hash);
                if (type_bytes == 1)
                    return bytes;
                else
                    return hex_bytes;
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("sha_256_error:" + ex.Message);
        }
        return null;
    }
    /// <summary>
    /// Same as the string overload, for data already in bytes. An empty array returns null. A null
    /// array throws on the Length check, which is caught, logged, and ends in a null return.
    /// </summary>
    public byte[] sha_256(byte[] textData, int type_bytes = 0)
    {
        try
        {
            if (textData.Length==0)
                return null;

            using (var sha = System.Security.Cryptography.SHA256.Create())
            {

                string hash = string.Empty;

                byte[] bytes = sha.ComputeHash(textData);

                foreach (byte x in bytes)
                    hash += String.Format("{0:x2}", x);


                byte[] hex_bytes = System.Text.Encoding.UTF8.GetBytes(hash);
                if (type_bytes == 1)
                    return bytes;
                else
                    return hex_bytes;
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("sha_256_error:" + ex.Message);
        }
        return null;
    }
    /// <summary>
    /// Reads the certificate file and returns its raw DER bytes; no private key is read here. On
    /// failure it logs the message with the path and returns null.
    /// </summary>
    byte[] get_private_key(string cert_path)
    {
        try
        {
            System.Security.Cryptography.X509Certificates.X509Certificate X509Cert = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(cert_path);

            return X509Cert.GetRawCertData();
        }
        catch (Exception ex)
        {
            ff.insert_log(ex.Message + ":" + cert_path +":"+ ex.GetType());
        }
        return null;
    }
    /// <summary>
    /// Loads a CSP key blob from the file into a new RSA provider. ImportCspBlob replaces the key
    /// the constructor set up, so the key comes from the blob. Exceptions from opening or importing
    /// reach the caller.
    /// </summary>
    RSACryptoServiceProvider CreateRSAFromFile(string filename)
    {

        //Obtain RSA key from file if we dont pass it to argument
        byte[] bpub;

        using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            bpub = new byte[fs.Length];
            fs.Read(bpub, 0, bpub.Length);
        }

        //Create cryptoProvider        
        RSACryptoServiceProvider r = new RSACryptoServiceProvider(2048);
        r.ImportCspBlob(bpub);

        return r;
    }
    /// <summary>
    /// Resolves fileName against the web application's root folder, so it can only run while
    /// HttpContext.Current is set, i.e. inside a request.
    /// </summary>
    public X509Certificate2 GetCertificateFromFile(string fileName)
    {
        string app_path = System.Web.HttpContext.Current.Server.MapPath("~");
        System.Security.Cryptography.X509Certificates.X509Certificate X509Cert = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(app_path + "\\" + fileName);

        return new X509Certificate2(X509Cert);
    }
    /// <summary>
    /// Returns the certificate's public key as a hex string. If the file cannot be read, it logs
    /// and returns an empty string rather than null.
    /// </summary>
    string get_public_key(string cert_path)
    {
        string Pm = "";
        try
        {
            System.Security.Cryptography.X509Certificates.X509Certificate X509Cert = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(cert_path);
            

            Pm = X509Cert.GetPublicKeyString();
        }
        catch (Exception ex)
        {
            ff.insert_log(ex.Message + ":" + cert_path + ":" + ex.GetType());
        }
        return Pm;
    }
    /// <summary>
    /// Builds a XadesSignedXml over the whole document plus the signed-properties reference from
    /// AddXAdESProperties, and lets ComputeSignature fill in the structure. It then overwrites the
    /// signature value with sign_hash and the first reference's digest with hash_invoice; the
    /// caller computes both. Create_ubl_simple reads the returned object for the QR code and the
    /// template values. On failure it logs and returns null.
    /// </summary>
    SignedXml SignDocument2(string text, X509Certificate2 certificate, byte[] sign_hash, byte[] hash_invoice)
    {
        try
        {
            var doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(text);
            var signedXml = new XadesSignedXml(doc);
            signedXml.Signature.Id = SignatureId;
            
            // Maps the C14N 1.1 URI to the C14N 1.0 transform class. CryptoConfig registration
            // applies to the whole process, not only to this document.
            CryptoConfig.AddAlgorithm(typeof(XmlDsigC14NTransform), "http://www.w3.org/2006/12/xml-c14n11");

            RSA rsa = RSA.Create();
            RSAParameters keyParams = new RSAParameters();
            
            
            keyParams = rsa.ExportParameters(false);
            keyParams.Modulus = certificate.GetPublicKey();
            // Uses the certificate's private key when it has one, otherwise the freshly created
            // RSA key. Either way, the value ComputeSignature produces is replaced by sign_hash
            // further down.
            signedXml.SigningKey = certificate.HasPrivateKey ? certificate.PrivateKey : rsa;
            
            var keyInfo = new KeyInfo();
            // An empty Uri refers to the whole containing document; the Id names this reference.
            var reference = new Reference { Uri = "" , Id= "invoiceSignedData" };
            // The enveloped-signature transform makes the digest exclude the Signature element
            // itself, so inserting the signature does not change what was digested.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
           
            signedXml.KeyInfo = keyInfo;

            // Must run before ComputeSignature, because it adds the second reference and the
            // Object that reference points to. After this call, References[0] is the document and
            // References[1] the signed properties, an order Create_ubl_simple relies on.
            AddXAdESProperties(doc, signedXml, certificate);
            signedXml.ComputeSignature();
            
            // The value ComputeSignature produced is replaced by the ECDSA signature the caller
            // made with ECDSA_Sign2.
            signedXml.Signature.SignatureValue = sign_hash;
            
            (signedXml.Signature.SignedInfo.References[0] as Reference).DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            (signedXml.Signature.SignedInfo.References[0] as Reference).DigestValue = hash_invoice;

            return signedXml;
        }
        catch (Exception ex)
        {
            ff.insert_log("SignDocument2_error="+ex.Message + "\n" + ex.GetType()+ "\n" + ex.InnerException);
        }
        return null;
    }
    /// <summary>
    /// Adds to xadesSignedXml a reference to '#' plus SignaturePropertiesId, and a DataObject
    /// holding xades:QualifyingProperties. Its SignedProperties carries the current UTC signing
    /// time, a certificate digest, and the issuer name with the decimal serial. The elements are
    /// created by document so they share its owner, but they are attached only to the DataObject,
    /// not to the document tree.
    /// </summary>
    void AddXAdESProperties(XmlDocument document, XadesSignedXml xadesSignedXml, X509Certificate2 signingCertificate)
    {
        var reference = new Reference();
        reference.Uri = "#" + SignaturePropertiesId;
        reference.Type = "http://uri.etsi.org/01903#SignedProperties";
        xadesSignedXml.AddReference(reference);

        var root = document.CreateElement("Object", "http://www.w3.org/2000/09/xmldsig#");
        var qualifyingProperties = document.CreateElement("xades", "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
        // Target is set to the bare SignatureId, with no '#' in front.
        qualifyingProperties.SetAttribute("Target", SignatureId);
        root.AppendChild(qualifyingProperties);

        var signedProperties = document.CreateElement("xades", "SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
        signedProperties.SetAttribute("Id", SignaturePropertiesId);
        qualifyingProperties.AppendChild(signedProperties);

        var signedSignatureProperties = document.CreateElement("xades", "SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
        signedProperties.AppendChild(signedSignatureProperties);

        var signingTime = document.CreateElement("xades", "SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
        // The 's' format gives yyyy-MM-ddTHH:mm:ss with no zone, so the literal Z is appended to
        // mark the UTC time.
        signingTime.InnerText = DateTime.UtcNow.ToString("s") + "Z"; // zulu
        signedSignatureProperties.AppendChild(signingTime);

        var signingCertificateElement = document.CreateElement("xades", "SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
        signedSignatureProperties.AppendChild(signingCertificateElement);

        var cert = document.CreateElement("xades", "Cert", "http://uri.etsi.org/01903/v1.3.2#");
        signingCertificateElement.AppendChild(cert);

        var certDigest = document.CreateElement("xades", "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
        cert.AppendChild(certDigest);
        var xmldsig_ns = "http://www.w3.org/2000/09/xmldsig#";
        var digestMethod = document.CreateElement("ds", "DigestMethod", xmldsig_ns);
        var xa = document.CreateAttribute("Algorithm");
        xa.InnerText = "http://www.w3.org/2001/04/xmlenc#sha256";
        digestMethod.Attributes.Append(xa);
        certDigest.AppendChild(digestMethod);

        var digestValueElement = document.CreateElement("ds", "DigestValue", xmldsig_ns);
        // The digest is SHA-256 over the Base64 text of the DER certificate, taken in sha_256's
        // default hex form and then Base64-encoded. The result is the Base64 of 64 hex characters,
        // 88 characters long.
        digestValueElement.InnerText = Convert.ToBase64String(sha_256(Convert.ToBase64String(signingCertificate.RawData)));
        certDigest.AppendChild(digestValueElement);

        var issuerSerial = document.CreateElement("xades", "IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
        cert.AppendChild(issuerSerial);

        var issuerName = document.CreateElement("ds", "X509IssuerName", xmldsig_ns);
        issuerName.InnerText = signingCertificate.Issuer;
        issuerSerial.AppendChild(issuerName);

        var serialNumber = document.CreateElement("ds", "X509SerialNumber", xmldsig_ns);
        // X509Certificate2.SerialNumber is hex text; it is written here in decimal through
        // ToDecimalString.
        serialNumber.InnerText = ToDecimalString(signingCertificate.SerialNumber);
        issuerSerial.AppendChild(serialNumber);

        var dataObject = new DataObject();
        // SelectNodes('.') yields a list holding only qualifyingProperties, so the Object wraps
        // exactly that one element.
        dataObject.Data = qualifyingProperties.SelectNodes(".");

        xadesSignedXml.AddObject(dataObject);
    }


    /// <summary>
    /// Parses the hex serial into a BigInteger and prints it in base 10; unparsable input is
    /// returned unchanged. Hex parsing reads a leading digit of 8 to F as a sign bit, so 'FF' gives
    /// -1 while '00FF' gives 255.
    /// </summary>
    private static string ToDecimalString(string serialNumber)
    {
        BigInteger number;
        if (BigInteger.TryParse(serialNumber, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return serialNumber;
    }

    /// <summary>
    /// These factories each wrap an amount and currency code in the specific UBL amount type a
    /// property needs. They differ only in the returned type, so the one used must match the
    /// property being set.
    /// </summary>
    AmountType2 get_amount(decimal amount, string curr_code)
    {
        return new AmountType2 { Value = amount, currencyID = curr_code };
    }
    /// <summary>
    /// Used for the invoice tax total, its subtotal, and each line's tax amount.
    /// </summary>
    TaxAmountType get_amount_tax2(decimal amount, string curr_code)
    {
        return new TaxAmountType { Value = amount, currencyID = curr_code };
    }
    LineExtensionAmountType get_amount2(decimal amount, string curr_code)
    {
        return new LineExtensionAmountType { Value = amount, currencyID = curr_code };
    }
    TaxExclusiveAmountType get_amount3(decimal amount, string curr_code)
    {
        return new TaxExclusiveAmountType { Value = amount, currencyID = curr_code };
    }
    TaxInclusiveAmountType get_amount4(decimal amount, string curr_code)
    {
        return new TaxInclusiveAmountType { Value = amount, currencyID = curr_code };
    }
    AllowanceTotalAmountType get_amount5(decimal amount, string curr_code)
    {
        return new AllowanceTotalAmountType { Value = amount, currencyID = curr_code };
    }
    ChargeTotalAmountType get_amount6(decimal amount, string curr_code)
    {
        return new ChargeTotalAmountType { Value = amount, currencyID = curr_code };
    }
    /// <summary>
    /// Create_ubl_simple passes 0 here, so the prepaid amount is always zero.
    /// </summary>
    PrepaidAmountType get_amount7(decimal amount, string curr_code)
    {
        return new PrepaidAmountType { Value = amount, currencyID = curr_code };
    }
    PayableAmountType get_amount8(decimal amount, string curr_code)
    {
        return new PayableAmountType { Value = amount, currencyID = curr_code };
    }
    /// <summary>
    /// Finds the first 'name=value' entry in vat_conf whose start matches item_name plus '='
    /// ignoring case, and returns the text after the '='. For example, 'PostalZone' with entry
    /// 'postalzone=12345' returns '12345'. A name with no entry gives an empty string; an exception
    /// gives null after logging.
    /// </summary>
    public string get_config(List<string> vat_conf,string item_name)
    {


        try
        {
            // Appending '=' stops a name from matching a longer key that starts with it: 'id' does
            // not match 'id_no=5'.
            item_name = item_name + "=";
            string a = vat_conf.FirstOrDefault(item => item.ToLower().StartsWith(item_name.ToLower()));
            if (a == null)
                return "";

            // The value is cut after the name plus '=' and is not trimmed, which is why some
            // callers call Trim on it.
            return a.Substring(item_name.Length);
        }
        catch (Exception ex)
        {
            ff.insert_log("get_config_err:" + item_name + ":" + ex.InnerException);
        }
        return null;
    }
    /// <summary>
    /// Builds, writes and signs one invoice. dt needs a first row with bill_id and cus_vat_no, and
    /// bill_date must be yyyy-MM-dd. prev_hash_invoice_base64 must be valid Base64. vat_conf
    /// supplies the supplier data and the cert, pem, ext and sdk_path file paths. Any exception is
    /// logged and swallowed, so the caller sees no error and may find no signed file.
    /// </summary>
    public void Create_ubl_simple(DataTable dt,string prev_hash_invoice_base64, 
        string comp_name,string comp_tax_no,string bill_date,string bill_time, string uuid, string curr_doc, string uuid2,List<string> vat_conf,
        string cus_id, string cus_name,decimal disc_amount,decimal tax_amount,decimal tax_per,decimal bill_amount ,invoice_item[] items_, string path_folder,XmlDocument xml_ext,DB.fun f
        )
    {
        // Must come first: every log call in this class, including those in the helpers called
        // below, goes through ff.
        ff = f;

        try
        {
            // Header fields. If bill_date does not exactly match yyyy-MM-dd, ParseExact throws and
            // the whole method ends in the catch.
            InvoiceType invoice = new InvoiceType
            {
                ProfileID = new ProfileIDType
                {
                    Value = "reporting:1.0"
                },
                ID = new IDType
                {
                    Value = dt.Rows[0]["bill_id"].ToString()
                },

                IssueDate = new IssueDateType
                {
                    Value = DateTime.ParseExact(bill_date, "yyyy-MM-dd", null) //新增發票日
                },
                DocumentCurrencyCode = new DocumentCurrencyCodeType
                {
                    Value = curr_doc//文件貨幣
                },
                TaxCurrencyCode = new TaxCurrencyCodeType
                {
                    Value = curr_doc
                },
                UUID = new UUIDType
                {
                    Value = uuid
                },
                 IssueTime = new IssueTimeType
                 {
                     Value = bill_time
                 },

            };

            // Passed to each file Serialize call so the output uses cac, cbc, ext and the other
            // short prefixes, with Invoice-2 as the default namespace. The string replacements
            // further down match these exact prefixes.
            var xmlSerializeNameSpaces = new XmlSerializerNamespaces(
          new XmlQualifiedName[] {
              new XmlQualifiedName("", @"urn:oasis:names:specification:ubl:schema:xsd:Invoice-2") ,
              new XmlQualifiedName("cac", @"urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2") ,
              new XmlQualifiedName("cbc", @"urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2") ,
              new XmlQualifiedName("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2") ,
              new XmlQualifiedName("sig", "urn:oasis:names:specification:ubl:schema:xsd:CommonSignatureComponents-2") ,
              new XmlQualifiedName("sac", "urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2") ,
              new XmlQualifiedName("sbc", "urn:oasis:names:specification:ubl:schema:xsd:SignatureBasicComponents-2") ,
              new XmlQualifiedName("ds", "http://www.w3.org/2000/09/xmldsig#") ,
              new XmlQualifiedName("xades", "http://uri.etsi.org/01903/v1.3.2#")}
          );
            // The subtype name is switched when the bill's customer has a VAT number. Both codes
            // and the type code 388 are written as given.
            string type_code_name = "0211010";
            if (dt.Rows[0]["cus_vat_no"].ToString().Length > 0)
                type_code_name = "0100000";
            InvoiceTypeCodeType invoiceTypeCode = new InvoiceTypeCodeType()
            {   name= type_code_name , Value= "388" };
            invoice.InvoiceTypeCode= invoiceTypeCode;
            DocumentReferenceType documentDeclarationReference = new DocumentReferenceType
            {
                ID = new IDType
                {
                    Value = "ICV"
                },
                UUID = new UUIDType { Value = uuid2 },
            };
            // AdditionalDocumentReference is assigned three times, each time with a longer array;
            // only the final three-element array is kept.
            invoice.AdditionalDocumentReference = new DocumentReferenceType[] { documentDeclarationReference };

            // The previous invoice hash arrives as Base64 and is decoded to bytes, which the
            // serializer writes back as Base64. Invalid Base64 throws a FormatException and aborts
            // the method.
            var previousInvoiceHash_1 = new DocumentReferenceType
            {
                ID = new IDType { Value = "PIH" },
                Attachment = new AttachmentType
                {

                    EmbeddedDocumentBinaryObject = new EmbeddedDocumentBinaryObjectType
                    {
                        mimeCode = "text/plain",
                        Value = Convert.FromBase64String(prev_hash_invoice_base64),
                    }
                }
            };
            invoice.AdditionalDocumentReference = new DocumentReferenceType[] { documentDeclarationReference, previousInvoiceHash_1 };

            // Empty third slot that is replaced by the QR reference once the signature exists.
            // Until then it serializes as an empty element, which the text clean-up removes.
            var otherAdditionalDocumentReference = new DocumentReferenceType
            {
            };
            invoice.AdditionalDocumentReference = new DocumentReferenceType[] { documentDeclarationReference, previousInvoiceHash_1, otherAdditionalDocumentReference }; 
            

            // Empty placeholders. They serialize as empty elements that are stripped before
            // hashing, so the hash covers the invoice without its signature or extensions.
            invoice.Signature = new SignatureType[] { new SignatureType()};
            invoice.UBLExtensions = new UBLExtensionType[] { };


// Supplier details come from vat_conf, with the country fixed to SA. Keys that are absent give
// empty strings, which the Trim calls accept.
invoice.AccountingSupplierParty = new SupplierPartyType
            {
                Party = new PartyType
                {
                    PartyIdentification = new PartyIdentificationType[] {

                   new PartyIdentificationType
                   {

                       // Both the supplier id value and its scheme come from vat_conf, through the
                       // id_no and id_type entries.
                       ID = new IDType { schemeID = get_config(vat_conf, "id_type"), Value = get_config(vat_conf, "id_no") }

                   }},
                    PostalAddress = new AddressType
                    {
                        StreetName = new StreetNameType { Value = get_config(vat_conf, "StreetName") },
                        BuildingNumber = new BuildingNumberType { Value = get_config(vat_conf, "BuildingNumber").Trim() },
                        PlotIdentification = new PlotIdentificationType { Value = get_config(vat_conf, "PlotIdentification").Trim() },
                        

                        CitySubdivisionName = new CitySubdivisionNameType { Value = get_config(vat_conf, "CitySubdivisionName") },
                        CityName = new CityNameType { Value = get_config(vat_conf, "CityName") },
                        PostalZone = new PostalZoneType { Value = get_config(vat_conf, "PostalZone").Trim() },
                        CountrySubentity = new CountrySubentityType { Value = get_config(vat_conf, "CountrySubentity") },
                        Country = new CountryType { IdentificationCode = new IdentificationCodeType { Value = "SA" } }
                    },
                    PartyTaxScheme = new PartyTaxSchemeType[] {new PartyTaxSchemeType
                                                {
                                                    CompanyID=new CompanyIDType{Value=comp_tax_no},
                                                    TaxScheme=new TaxSchemeType{ID=new IDType{Value="VAT"}}
                                                } },
                    PartyLegalEntity = new PartyLegalEntityType[] { new PartyLegalEntityType { RegistrationName = new RegistrationNameType { Value = comp_name } } }
                }
            };


            // The customer always gets an id with scheme NAT and a VAT tax scheme with no company
            // id. A postal address is added further down, and only for customers with a VAT
            // number.
            invoice.AccountingCustomerParty = new CustomerPartyType
            {
                Party = new PartyType
                {
                    PartyIdentification = new PartyIdentificationType[] {

                   new PartyIdentificationType
                   {
                       ID = new IDType { schemeID = "NAT", Value = cus_id }

                   }},
                    PartyTaxScheme = new PartyTaxSchemeType[] { new PartyTaxSchemeType
{
    TaxScheme=new TaxSchemeType{ID=new IDType{Value="VAT"}}
} },
                    PartyLegalEntity = new PartyLegalEntityType[] { new PartyLegalEntityType { RegistrationName = new RegistrationNameType { Value = cus_name } } }
                }
            };
           
            // An address is attached only when the bill has a customer VAT number and cus_id
            // parses as a long that matches a customer row. Otherwise the customer has no postal
            // address.
            if (dt.Rows[0]["cus_vat_no"].ToString().Length > 0)
            {
                long cus_key;
                // cus_id is parsed to a long before it goes into the query text, so a non-numeric
                // id skips the lookup and leaves dtc null.
                DataTable dtc = long.TryParse(cus_id, out cus_key) ? f.Get_Data("select * from customers where id=" + cus_key) : null;
                if (dtc != null && dtc.Rows.Count > 0)
                {
                    // Address parts are taken from the customer row's address, email and gsm
                    // columns as mapped here. The postal zone comes from the supplier's config.
                    AddressType cus_address = new AddressType
                    {
                        StreetName = new StreetNameType { Value = dtc.Rows[0]["address"].ToString() },
                        BuildingNumber = new BuildingNumberType { Value = dtc.Rows[0]["email"].ToString() },
                        PlotIdentification = new PlotIdentificationType { Value = dtc.Rows[0]["address"].ToString() },
                        CityName = new CityNameType { Value = dtc.Rows[0]["gsm"].ToString() },
                        CitySubdivisionName = new CitySubdivisionNameType { Value = dtc.Rows[0]["gsm"].ToString() },
                        PostalZone = new PostalZoneType { Value = get_config(vat_conf, "PostalZone").Trim() },
                        CountrySubentity = new CountrySubentityType { Value = dtc.Rows[0]["gsm"].ToString()  },
                        Country = new CountryType { IdentificationCode = new IdentificationCodeType { Value = "SA" } }
                    };
                    invoice.AccountingCustomerParty.Party.PostalAddress = cus_address;
                }

            }
                

            // Actual and latest delivery dates both equal the bill date.
            invoice.Delivery = new DeliveryType[] {
        new DeliveryType
        {
                ActualDeliveryDate=new ActualDeliveryDateType
                {
                 Value = DateTime.ParseExact(bill_date, "yyyy-MM-dd", null) //實際配送日
                },
                LatestDeliveryDate = new LatestDeliveryDateType
                {
                     Value = DateTime.ParseExact(bill_date, "yyyy-MM-dd", null)
                },
        } };
            invoice.PaymentMeans = new PaymentMeansType[] {
                new PaymentMeansType
                {
                    PaymentMeansCode=new PaymentMeansCodeType{Value="10" }
            } };
            // A single tax category at rate tax_per, reused by the document allowance, the tax
            // subtotal and every line item.
            TaxCategoryType[] TaxCategory = new TaxCategoryType[]{
        new TaxCategoryType{
            ID=new IDType{schemeAgencyID="6",schemeID="UN/ECE 5305",Value="S"},
            Percent=new PercentType1{Value=tax_per},
            TaxScheme=new TaxSchemeType{ID=new IDType{Value="VAT",schemeAgencyID="6",schemeID="UN/ECE 5153"}}
        }};

            // One document-level discount of disc_amount, written even when disc_amount is 0.
            invoice.AllowanceCharge = new AllowanceChargeType[] {new AllowanceChargeType
            {
                ID = new IDType { Value = "1"},
                ChargeIndicator=new ChargeIndicatorType{Value=false},
                AllowanceChargeReason=new AllowanceChargeReasonType[]{new AllowanceChargeReasonType{Value="discount"} },
                
                Amount=get_amount(disc_amount,curr_doc),
                TaxCategory = TaxCategory
            }
        };

            // Two TaxTotal entries, both carrying tax_amount: the first with the subtotal
            // breakdown, the second with only the amount. The taxable amount is bill_amount minus
            // disc_amount, e.g. 100 - 10 = 90.
            invoice.TaxTotal = new TaxTotalType[]{ new TaxTotalType{

        TaxAmount=get_amount_tax2(tax_amount,curr_doc),
        TaxSubtotal=new TaxSubtotalType[]{new TaxSubtotalType{
         TaxAmount=get_amount_tax2(tax_amount,curr_doc),
        TaxableAmount=new TaxableAmountType{Value=bill_amount - disc_amount,currencyID=curr_doc},

            TaxCategory=TaxCategory[0]} },
        }, new TaxTotalType{
            TaxAmount=get_amount_tax2(tax_amount,curr_doc)
        },
    };



            // Totals come from three inputs. With bill 100, discount 10 and tax 13.5: line
            // extension 100, tax exclusive 90, tax inclusive and payable 103.5, allowance 10,
            // prepaid 0. Only the tax-inclusive value is rounded, half to even at 2 places: with
            // tax 13.555 it becomes 103.56 while payable stays 103.555.
            invoice.LegalMonetaryTotal = new MonetaryTotalType
            {
                LineExtensionAmount = get_amount2(bill_amount, curr_doc),
                TaxExclusiveAmount = get_amount3(bill_amount - disc_amount, curr_doc),
                TaxInclusiveAmount = get_amount4(decimal.Round(bill_amount + tax_amount - disc_amount,2), curr_doc),
                AllowanceTotalAmount = get_amount5(disc_amount, curr_doc),
                PrepaidAmount = get_amount7(0, curr_doc),
                PayableAmount = get_amount8(bill_amount + tax_amount - disc_amount, curr_doc),
            };

            // One invoice line per item, in items_ order.
            invoice.InvoiceLine = new InvoiceLineType[items_.Length];//明細



            for (int i = 0; i < items_.Length; i++)
            {
                // Each line's rounding amount is its total plus its tax, e.g. 50 + 7.5 = 57.5. The
                // item's discount goes into the price allowance; LineExtensionAmount is the item
                // total as given.
                InvoiceLineType item = new InvoiceLineType()
                {
                    ID = new IDType
                    {
                        Value = items_[i].id //編號
                    },
                    InvoicedQuantity = new InvoicedQuantityType
                    {
                        Value = items_[i].qty, //數量
                        unitCode = items_[i].unit_code
                    },
                    LineExtensionAmount = get_amount2(items_[i].total, curr_doc),
                    TaxTotal = new TaxTotalType[] {
                                                new TaxTotalType {
                                                    TaxAmount = get_amount_tax2(items_[i].tax, curr_doc),
                                                    RoundingAmount = new RoundingAmountType { Value = items_[i].total+ items_[i].tax, currencyID = curr_doc}
                                                    }
                                                },
                    Item = new ItemType
                    {
                        Name = new NameType1 { Value = items_[i].name },
                        ClassifiedTaxCategory = TaxCategory
                    },
                    Price = new PriceType
                    {
                        PriceAmount = new PriceAmountType { Value = items_[i].unit_price, currencyID = curr_doc },
                        AllowanceCharge = new AllowanceChargeType[]{new AllowanceChargeType
                    {
                        ChargeIndicator=new ChargeIndicatorType{Value=false},
                        AllowanceChargeReason=new AllowanceChargeReasonType[]{new AllowanceChargeReasonType{Value="discount"} },

                        Amount=get_amount(items_[i].disc,curr_doc)
                    } },
                    }
                };


                invoice.InvoiceLine[i] = item;
            }

            // A random suffix sets this run's files apart from earlier runs for the same bill and
            // date. The same suffix is reused for the _invoice, _toSign and _signed names.
            var _rnd = new Random();
            string file_suffix = "_" + _rnd.Next();
            // path_folder is joined by plain concatenation, so it has to end with a directory
            // separator.
            var save_path = path_folder + (dt.Rows[0]["bill_id"]) + "_" + bill_date + file_suffix + "_invoice.xml";
            var xml_setting = get_xml_write_setting();

            // First write: the unsigned invoice with its placeholders, using LF line breaks and
            // four-space indentation.
            var stringwriter = new StreamWriter(save_path);
            var writer = XmlWriter.Create(stringwriter, xml_setting);
            var serializer = new XmlSerializer(typeof(InvoiceType));
            serializer.Serialize(writer, invoice, xmlSerializeNameSpaces);

            // Disposing the writer flushes it before the StreamWriter is closed and the file is
            // read back.
            writer.Dispose();
            stringwriter.Close();
            string invoice_text = System.IO.File.ReadAllText(save_path);

            // The placeholders are also stripped from the saved file, so _invoice.xml matches the
            // text that is hashed. This file is the one the external sign command reads later.
            invoice_text = invoice_text.Replace("<cac:AdditionalDocumentReference />", "");
            invoice_text = invoice_text.Replace("<cac:Signature />", "");
            invoice_text = invoice_text.Replace("<ext:UBLExtensions />", "");
            System.IO.File.WriteAllText(save_path, invoice_text);
            invoice_text = invoice_text.Replace("\r\n", "\n");
            // The hex form, Base64-encoded, is what gets stored in sys_conf at the end. The raw
            // 32-byte form is what is signed, set as the reference digest, and passed to the QR
            // code.
            var hash_invoice = C14N_256Hash(invoice_text, 0);
            var hash_invoice2 = C14N_256Hash(invoice_text, 1);
            // The certificate path comes from the cert entry. The next line decodes the pem file's
            // whole text as Base64, which throws if the file holds anything else.
            var certificate = new X509Certificate2(X509Certificate.CreateFromCertFile(get_config(vat_conf, "cert")));
            var pem = Convert.FromBase64String(System.IO.File.ReadAllText(get_config(vat_conf, "pem")));


            // Fills the signature placeholder with the UBL signature id and method. It appears in
            // the _toSign output but not in the hash already taken.
            var signatureObject = new SignatureType
            {

                ID = new IDType
                {
                    Value = "urn:oasis:names:specification:ubl:signature:Invoice"
                },
                SignatureMethod = new SignatureMethodType
                {
                    Value = "urn:oasis:names:specification:ubl:dsig:enveloped:xades",
                }
            };

            invoice.Signature = new SignatureType[]{signatureObject   };




            // document is loaded from a plain serialization of the invoice only to create the
            // extension elements; it is never written out.
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            var m = SerializeToXml(invoice);
            document.LoadXml(m);


            // Builds sig:UBLDocumentSignatures containing sac:SignatureInformation with a
            // signature id and a referenced signature id equal to the ID set on signatureObject.
            XmlElement ext = document.CreateElement("sig", "UBLDocumentSignatures", "urn:oasis:names:specification:ubl:schema:xsd:CommonSignatureComponents-2");
            XmlElement sac = document.CreateElement("sac", "SignatureInformation", "urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2");
            XmlElement cbc = document.CreateElement("cbc", "ID", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            cbc.InnerText = "urn:oasis:names:specification:ubl:signature:1";
            sac.AppendChild(cbc);
            XmlElement sbc = document.CreateElement("sbc", "ReferencedSignatureID", "urn:oasis:names:specification:ubl:schema:xsd:SignatureBasicComponents-2");
            sbc.InnerText = "urn:oasis:names:specification:ubl:signature:Invoice";
            sac.AppendChild(sbc);
            ext.AppendChild(sac);

            // ext2 and ext3 hold the same single extension; the array assigned last is the one
            // serialized.
            var ext2 = new[]
{
    new UBLExtensionType
    {
        ExtensionURI = new ExtensionURIType
        {
            Value="urn:oasis:names:specification:ubl:dsig:enveloped:xades"
        },
        ExtensionContent =ext
    }
};



            var ext3 = new UBLExtensionType
            {
                ExtensionURI = new ExtensionURIType
                {
                    Value = "urn:oasis:names:specification:ubl:dsig:enveloped:xades"
                },
                ExtensionContent = ext
            };


            invoice.UBLExtensions = new UBLExtensionType[1];

            invoice.UBLExtensions[0] = ext3;
            invoice.UBLExtensions = ext2;
            // Second write, now with the signature and extension but still with the empty third
            // reference.
            var save_path_to_sign = path_folder + (dt.Rows[0]["bill_id"]) + "_" + bill_date + file_suffix + "_toSign.xml";
            stringwriter = new StreamWriter(save_path_to_sign);
            xml_setting = get_xml_write_setting();
            writer = XmlWriter.Create(stringwriter, xml_setting);

            serializer.Serialize(writer, invoice, xmlSerializeNameSpaces);
            writer.Dispose();
            stringwriter.Close();

            // Read back as the text SignDocument2 parses.
            string to_sign_text = System.IO.File.ReadAllText(save_path_to_sign);

            // Signs the raw 32-byte canonical hash with secp256k1 ECDSA using the key in the pem
            // file. The signer hashes its input again with SHA-256, so the signature covers the
            // hash of that hash.
            byte[] signature_value= ECDSA_Sign2(hash_invoice2, get_config(vat_conf, "pem"));


            // A null result here makes the later signedXml reads throw, which ends the method in
            // its catch.
            var signedXml = SignDocument2(to_sign_text, certificate, signature_value, hash_invoice2);






            // BouncyCastle re-parses the certificate to get the certificate's own signature bytes
            // for the QR code.
            var parser2 = new Org.BouncyCastle.X509.X509CertificateParser();
            var cert2 = parser2.ReadCertificate(certificate.GetRawCertData());
            var sig_bytes = cert2.GetSignature();

            // A fixed dash-separated hex header is joined with the certificate's public key bytes.
            // BitConverter.ToString uses the same dash format, and the header's trailing dash
            // keeps the two parts split, so to_bytes can parse the whole string.
            string public_key_hex = "30-56-30-10-06-07-2A-86-48-CE-3D-02-01-06-05-2B-81-04-00-0A-03-42-00-";
            public_key_hex += System.BitConverter.ToString(certificate.GetPublicKey());

            // Encoded to Base64 here and decoded straight back in the call below, so generate_qr2
            // receives the header followed by the key bytes.
            var p_key = System.Convert.ToBase64String(to_bytes(public_key_hex));

            // generate_qr2 gets the row data, the Base64 invoice hash, the Base64 signature value,
            // the public key bytes and the certificate signature. It returns the bytes to embed.
            byte[] qr  = f.generate_qr2(dt, System.Convert.ToBase64String(hash_invoice2),
                System.Convert.ToBase64String(signedXml.Signature.SignatureValue),
                System.Convert.FromBase64String(p_key), sig_bytes);

            var qrcode = new DocumentReferenceType
            {
                ID = new IDType
                {
                    Value = "QR"
                },


                Attachment = new AttachmentType
                {
                    EmbeddedDocumentBinaryObject = new EmbeddedDocumentBinaryObjectType
                    {
                        mimeCode = "text/plain",
                        Value = qr
                    }
                }
            };
            // Fills the reserved third slot, so the QR reference follows the ICV and PIH
            // references.
            invoice.AdditionalDocumentReference[2] = (qrcode);

            // Third write to the same _toSign path, replacing its content with the invoice that
            // now carries the QR reference.
            stringwriter = new StreamWriter(save_path_to_sign);
            xml_setting = get_xml_write_setting();
            writer = XmlWriter.Create(stringwriter, xml_setting);

            serializer.Serialize(writer, invoice, xmlSerializeNameSpaces);
            writer.Dispose();
            stringwriter.Close();

            // Continues only when SignDocument2 produced both references and the signed-properties
            // object. Otherwise no signed file is made and the database is not updated.
            if (signedXml.Signature.SignedInfo.References.Count>1 &&
                signedXml.Signature.ObjectList.Count > 0)
            {
                string SignedPropertyBase64Hash = Convert.ToBase64String(hash_invoice2);
                // Reads the digest of References[1], the signed-properties reference, from its XML
                // form.
                string InvoiceDigestValue = (signedXml.Signature.SignedInfo.References[1] as Reference).GetXml().GetElementsByTagName("DigestValue")[0].InnerText;

                string CipheredValue = Convert.ToBase64String(signature_value);

                // X509Data holds a single certificate element, so its InnerText is the Base64
                // certificate.
                string X509 = signedXml.Signature.KeyInfo.GetXml().GetElementsByTagName("X509Data")[0].InnerText;

                string signed_props_text = "";

                if (signedXml.Signature.ObjectList.Count > 0)
                {
                    XmlDocument signxml = new XmlDocument();
                    signxml.PreserveWhitespace = true;
                    signxml.LoadXml(signedXml.GetXml().OuterXml);
                    // On the ds:Signature element, child 3 is expected to be the Object after
                    // SignedInfo, SignatureValue and KeyInfo; its inner XML is the qualifying
                    // properties.
                    if (signxml.DocumentElement.ChildNodes.Count>3)
                    signed_props_text = signxml.DocumentElement.ChildNodes[3].InnerXml;

                }

                // Loads the template named by the ext entry and replaces its placeholder digests,
                // signature value, certificate and object with the values computed above.
                var sign_ext = System.IO.File.ReadAllText(get_config(vat_conf, "ext"));
                sign_ext = sign_ext.Replace("<ds:DigestValue>yyyyyy</ds:DigestValue>", "<ds:DigestValue>" + SignedPropertyBase64Hash + "</ds:DigestValue>");
                sign_ext = sign_ext.Replace("<ds:DigestValue>xxxxxx</ds:DigestValue>", "<ds:DigestValue>" + InvoiceDigestValue + "</ds:DigestValue>");
                sign_ext = sign_ext.Replace("<ds:SignatureValue>xxxxxx</ds:SignatureValue>", "<ds:SignatureValue>" + CipheredValue + "</ds:SignatureValue>");
                sign_ext = sign_ext.Replace("<ds:X509Certificate>xxxxxx</ds:X509Certificate>", "<ds:X509Certificate>" + X509 + "</ds:X509Certificate>");
                sign_ext = sign_ext.Replace("<ds:Object>XXXXX</ds:Object>", "<ds:Object>" + signed_props_text + "</ds:Object>");
                // The signed file shares the run's suffix; the request JSON uses the same name
                // with .json.
                var save_path_signed = path_folder + (dt.Rows[0]["bill_id"]) + "_" + bill_date + file_suffix + "_signed.xml";
                var sour_folder = get_config(vat_conf, "sdk_path");
                // The external command signs the stripped _invoice.xml, not the _toSign file, and
                // writes _signed.xml. It is waited for before the request step.
                fatoora_sign(save_path, save_path_signed, sour_folder);
                // Started without waiting, so the JSON file may not exist yet when this method
                // returns.
                fatoora_request_json(save_path_signed, save_path_signed.Replace(".xml", ".json"), sour_folder);
                // The intermediate _toSign file is deleted after the external steps have been
                // started.
                if (System.IO.File.Exists(save_path_to_sign))
                    System.IO.File.Delete(save_path_to_sign);

                // Only when the signed file exists are two updates made: the Base64 of the hex
                // invoice hash is stored in sys_conf row 20, and the file name is stored on the
                // bill. The name is taken relative to path_folder, with quotes doubled.
                if (System.IO.File.Exists(save_path_signed))
                {
                    f.excute_query_update_del("update sys_conf set value_='" + Convert.ToBase64String(hash_invoice) + "' where id=20");
                    f.excute_query_update_del("update bills set xml_file='" + save_path_signed.Replace(path_folder, "").Replace("'", "''") + "' where id=" + dt.Rows[0]["bill_id"].ToString());
                }
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("create_ubl_err=" + ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException + "\n" + ex.GetType());
        }
    }
    /// <summary>
    /// Prefixes str with c4 groups of four spaces, so c4 2 gives 8 spaces. Zero or a negative c4
    /// returns str unchanged.
    /// </summary>
    public string append_spaces(string str, int c4)
    {
        string ss = str;
        for (int i = 1; i <= c4; i++)
        {
            ss = "    " + ss;
        }
        return ss;
    }
    /// <summary>
    /// Re-indents serialized signed-properties XML to fixed depths. It collapses the DigestMethod
    /// element to self-closing form, removes every run of four spaces (including any inside text),
    /// and then puts count+n groups of four spaces before each known tag. With count 8,
    /// SignedProperties opens at 36 spaces and SigningTime at 40.
    /// </summary>
    public string reformat_signed_props(string str_xa)
    {
        int count=8;

        // Exact text match only: the namespace declaration, the attribute order and the empty end
        // tag must appear just as written for the collapse to happen.
        str_xa = str_xa.Replace("<ds:DigestMethod xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"></ds:DigestMethod>",
           "<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/>");

        // No newlines are added, so the indentation lands on separate lines only if the input
        // already has a line break before each tag.
        str_xa = str_xa.Replace("    ", "");
        str_xa = str_xa.TrimStart();
        str_xa = str_xa.Replace("<xades:SignedProperties", append_spaces("<xades:SignedProperties", (count+1)));
        str_xa = str_xa.Replace("</xades:SignedProperties", append_spaces("</xades:SignedProperties", (count + 0)));
        str_xa = str_xa.Replace("<xades:SignedSignatureProperties", append_spaces("<xades:SignedSignatureProperties", (count + 1)));
        str_xa = str_xa.Replace("</xades:SignedSignatureProperties", append_spaces("</xades:SignedSignatureProperties", (count + 1)));
        str_xa = str_xa.Replace("<xades:SigningTime>", append_spaces("<xades:SigningTime>", (count + 2)));
        str_xa = str_xa.Replace("<xades:SigningCertificate", append_spaces("<xades:SigningCertificate", (count + 2)));
        str_xa = str_xa.Replace("</xades:SigningCertificate", append_spaces("</xades:SigningCertificate", (count + 2)));
        str_xa = str_xa.Replace("<xades:Cert>", append_spaces("<xades:Cert>", (count + 3)));
        str_xa = str_xa.Replace("</xades:Cert>", append_spaces("</xades:Cert>", (count + 3)));
        str_xa = str_xa.Replace("<xades:CertDigest>", append_spaces("<xades:CertDigest>", (count + 4)));
        str_xa = str_xa.Replace("</xades:CertDigest>", append_spaces("</xades:CertDigest>", (count + 4)));
        str_xa = str_xa.Replace("<ds:DigestMethod", append_spaces("<ds:DigestMethod", (count + 5)));
        str_xa = str_xa.Replace("<ds:DigestValue", append_spaces("<ds:DigestValue", (count + 5)));
        str_xa = str_xa.Replace("<xades:IssuerSerial", append_spaces("<xades:IssuerSerial", (count + 4)));
        str_xa = str_xa.Replace("</xades:IssuerSerial", append_spaces("</xades:IssuerSerial", (count + 4)));
        str_xa = str_xa.Replace("<ds:X509IssuerName", append_spaces("<ds:X509IssuerName", (count + 5)));
        str_xa = str_xa.Replace("<ds:X509SerialNumber", append_spaces("<ds:X509SerialNumber", (count + 5)));
        str_xa = str_xa.TrimEnd();
        return str_xa;

    }
    /// <summary>
    /// Parses dash-separated hex pairs, such as BitConverter.ToString output: '0A-FF' gives {0x0A,
    /// 0xFF}. An empty string or a doubled or trailing dash produces an empty piece, and
    /// Convert.ToByte throws on it.
    /// </summary>
    public byte[] to_bytes(string s)
    {
        string[] split_hex = s.Split('-');
        return split_hex.Select(b => Convert.ToByte(b, 16)).ToArray();
    }
    /// <summary>
    /// Sets two process-wide environment variables from app_path, then runs the sign command
    /// through cmd.exe in app_path to turn file_path into out_path. Quotes are stripped from both
    /// paths so they stay inside the quoted arguments. The exit code and output are not read, so
    /// the caller judges success by whether out_path exists; errors starting the process are
    /// logged.
    /// </summary>
    public void fatoora_sign(string file_path,string out_path,string app_path)
    {
        try
        {
            Environment.SetEnvironmentVariable("FATOORA_HOME", app_path);
            // SDK_CONFIG is app_path with its \Apps\ segment replaced by the config file path,
            // e.g. C:\sdk\Apps\ becomes C:\sdk\Configuration/config.json. Without that segment,
            // app_path is passed unchanged.
            Environment.SetEnvironmentVariable("SDK_CONFIG", app_path.Replace("\\Apps\\","\\Configuration/config.json"));
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "cmd.exe";
                var app = "fatoora";
                process.StartInfo.WorkingDirectory = app_path;
                process.StartInfo.Arguments = String.Format("/c {2} -sign -invoice \"{0}\" -signedinvoice \"{1}\"",
                    (file_path ?? "").Replace("\"", ""), (out_path ?? "").Replace("\"", ""), app);

                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // Blocks until the command exits, so the signed file, if one is produced, exists
                // before Create_ubl_simple checks for it.
                process.WaitForExit();
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("fatoora_sign_err=" + ex.Message + ":" + ex.GetType() + ":" + ex.InnerException + ":" + app_path);
            
        }

    }
    void ProcessEXE_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {

        try
        {
            StringBuilder stringBuilder = new StringBuilder(string.Empty);
            if (e == null)
                return;
            string l = e.Data;
            if (stringBuilder.ToString().ToUpper().IndexOf("ERROR") > 0)
            {
                ff.insert_log("fatoora_error=" + stringBuilder.ToString());
            }
        }
        catch (Exception)
        {

        }


    }
    /// <summary>
    /// Sets up the same environment as fatoora_sign, then starts the command that builds a request
    /// JSON at out_path from the signed invoice. It does not wait, and disposing the Process object
    /// does not stop the child process.
    /// </summary>
    public void fatoora_request_json(string file_path,string out_path,string app_path)
    {
        try
        {
            Environment.SetEnvironmentVariable("FATOORA_HOME", app_path);
            Environment.SetEnvironmentVariable("SDK_CONFIG", app_path.Replace("\\Apps\\", "\\Configuration/config.json"));
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "cmd.exe";
                var app = "fatoora";
                process.StartInfo.Arguments = String.Format("/c {2} -invoiceRequest -invoice \"{0}\" -apiRequest \"{1}\"",
                    (file_path ?? "").Replace("\"", ""), (out_path ?? "").Replace("\"", ""), app);

                process.StartInfo.WorkingDirectory = app_path;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
            }
        }
        catch (Exception ex)
        {
            ff.insert_log("fatoora_request_json_err=" + ex.Message + ":" + ex.GetType() + ":" + ex.InnerException + ":" + app_path);

        }

    }
    /// <summary>
    /// Serializes with XmlSerializer's default settings and namespaces, unlike the file writes,
    /// which pass the prefix list and LF settings. This text is only used as the owner document for
    /// creating elements.
    /// </summary>
    public  string SerializeToXml(object input)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(input.GetType());
        string str = string.Empty;
        using (var memoryStream = new MemoryStream())
        {
            xmlSerializer.Serialize(memoryStream, input);
            // Rewinds so the reader starts at the first serialized byte.
            memoryStream.Position = 0;
            str = new StreamReader(memoryStream).ReadToEnd();
        }
        return str;
    }
    /// <summary>
    /// Sets node's prefix to ds, then gives every child without a prefix the prefix ns and recurses
    /// into it. Children that already have a prefix are neither changed nor descended into. A null
    /// node returns at once.
    /// </summary>
    private void SetPrefix(XmlNode node)
    {
        if (node == null)
        {
            return;
        }

        node.Prefix = "ds";

        foreach (XmlNode n in node.ChildNodes)
        {
            if(n.Prefix.Length<=0)
            {
                n.Prefix = "ns";
                this.SetPrefix(n);
            }
            
        }
    }
    /// <summary>
    /// Reloads the XML and writes it back with this class's writer settings (LF, four-space
    /// indent). Input that is not well-formed yields an empty string.
    /// </summary>
    public string PrintXML(string xml)
    {
        string result = "";

        MemoryStream mStream = new MemoryStream();
        XmlWriterSettings xW = get_xml_write_setting();
        XmlWriter w = XmlWriter.Create(mStream, xW);
        XmlDocument invoice = new XmlDocument();
        try
        {
            // Load the XmlDocument with the XML.
            invoice.LoadXml(xml);

            // The document was loaded without PreserveWhitespace, so the old insignificant
            // whitespace is dropped and replaced by the writer's indentation.
            invoice.WriteContentTo(w);
            w.Flush();
            mStream.Flush();

            // Have to rewind the MemoryStream in order to read
            // its contents.
            mStream.Position = 0;

            // Read MemoryStream contents into a StreamReader.
            StreamReader sReader = new StreamReader(mStream);

            // Extract the text from the StreamReader.
            
            string FormattedXML = sReader.ReadToEnd();

            result = FormattedXML;
        }
        catch (XmlException)
        {
        }

        mStream.Close();
        return result;
    }
    /// <summary>
    /// Writer settings shared by every invoice file write: LF line breaks and four-space
    /// indentation. Canonical hashing keeps whitespace, so changing these changes every invoice
    /// hash.
    /// </summary>
    public XmlWriterSettings get_xml_write_setting()
    {
        return new XmlWriterSettings
        {
            NewLineChars = "\n",
            Indent = true,
            IndentChars = "    "
        };
    }
    /// <summary>
    /// Tries to open the file for read/write with no sharing. Any IOException, including a missing
    /// file, counts as locked; other exceptions, such as UnauthorizedAccessException, reach the
    /// caller.
    /// </summary>
    public bool IsFileLocked(FileInfo file)
    {
        FileStream stream = null;

        try
        {
            stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException)
        {
            //the file is unavailable because it is:
            //still being written to
            //or being processed by another thread
            //or does not exist (has already been processed)
            return true;
        }
        finally
        {
            if (stream != null)
                stream.Close();
        }

        //file is not locked
        return false;
    }

    /// <summary>
    /// Hex-encodes the bytes, Base64-encodes that hex text, and returns the UTF-8 bytes of the
    /// Base64. For example, {0xAB} becomes 'ab', then 'YWI=', then 4 bytes.
    /// </summary>
    public byte[] base64_bytes(byte[] crypto)
    {


        string hex = string.Empty;
        foreach (byte x in crypto)
            hex += String.Format("{0:x2}", x);


        byte[] hex_bytes = System.Text.Encoding.UTF8.GetBytes(hex);
         string base64= Convert.ToBase64String(hex_bytes);
        return System.Text.Encoding.UTF8.GetBytes(base64);
    }


    /// <summary>
    /// Generates a new CNG key for each call and signs data with SHA-256. The key is neither
    /// returned nor kept, only the signature.
    /// </summary>
    public byte[] sign_ECDsa(byte[] data)
    {

        using (System.Security.Cryptography.ECDsaCng ecdsa = new System.Security.Cryptography.ECDsaCng())
        {
            ecdsa.HashAlgorithm = System.Security.Cryptography.CngAlgorithm.Sha256;



            // signature1 can be placed into an XML document
            return ecdsa.SignData(data);


        }
    }
    /// <summary>
    /// Loads a secp256k1 private key from the Base64 text in pem_path, signs the data decoded as
    /// UTF-8 text through the EllipticCurve library, and returns the DER signature.
    /// </summary>
    public byte[] sign_ECDsa(byte[] data,string pem_path)
    {
        EllipticCurve.PrivateKey privateKey = EllipticCurve.PrivateKey.fromString(Convert.FromBase64String(System.IO.File.ReadAllText(pem_path)), "secp256k1");
        

        EllipticCurve.Signature cSignature = EllipticCurve.Ecdsa.sign(System.Text.Encoding.UTF8.GetString(data), privateKey);
        return cSignature.toDer();
    }
    /// <summary>
    /// Reads privateKey as a base-10 integer, as BouncyCastle's string BigInteger constructor does,
    /// and multiplies the secp256k1 generator by it. The encoded point is passed to
    /// Base58Encoding.Encode. Bad input is logged and gives null.
    /// </summary>
    public string GetPublicKeyFromPrivateKeyEx(string privateKey)
    {
        try
        {
            X9ECParameters curve = Org.BouncyCastle.Asn1.Sec.SecNamedCurves.GetByName("secp256k1");
            ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
            Org.BouncyCastle.Math.BigInteger P = new Org.BouncyCastle.Math.BigInteger(privateKey);
            Org.BouncyCastle.Math.EC.ECPoint Q = domain.G.Multiply(P);
            ECPublicKeyParameters PublicKey = new ECPublicKeyParameters(Q, domain);

            return Base58Encoding.Encode(PublicKey.Q.GetEncoded());
        }
        catch (Exception ex)
        {
            ff.insert_log("pk_error:" + ex.Message);
        }
        return null;
    }
    /// <summary>
    /// Signs the ASCII bytes of message with SHA-256 ECDSA on secp256k1, using a base-10 private
    /// key, and returns Base58Encoding.Encode of the DER signature. Exceptions reach the caller.
    /// </summary>
    public string GetSignature(string privateKey, string message)
    {
        X9ECParameters curve = Org.BouncyCastle.Asn1.Sec.SecNamedCurves.GetByName("secp256k1");
        ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
        var _private = new Org.BouncyCastle.Math.BigInteger(privateKey);
        var keyParameters = new ECPrivateKeyParameters(_private, domain);

        ISigner signer = SignerUtilities.GetSigner("SHA-256withECDSA");
        signer.Init(true, keyParameters);

        var messageBytes = System.Text.Encoding.ASCII.GetBytes(message);
        // message.Length counts characters, which equals the byte count here because ASCII gives
        // one byte per character.
        signer.BlockUpdate(messageBytes, 0, message.Length);

        var signatureBytes = signer.GenerateSignature();
        return Base58Encoding.Encode(signatureBytes);
    }


    /// <summary>
    /// Signs message with an existing CNG key using SHA-256, and stores the key's public blob in
    /// key_ along the way. On failure it logs and returns null.
    /// </summary>
    public byte[] ECDSA_Sign( CngKey privateKey, byte[] message)
    {
        try
        {

            ECDsaCng ecdsaCng = new ECDsaCng(privateKey);
            ecdsaCng.HashAlgorithm = CngAlgorithm.Sha256;
            ecdsaCng.KeySize = 256;
            key_ = ecdsaCng.Key.Export(CngKeyBlobFormat.EccPublicBlob);
            var signature = ecdsaCng.SignData(message);

            return signature;
        }
        catch (Exception ex)
        {
            ff.insert_log("ECDSA_Sign_error:" + ex.Message);
        }
        return null;
    }
    /// <summary>
    /// Public-key blob written by each ECDSA_Sign call that gets as far as the key export.
    /// </summary>
    byte[] key_;
    /// <summary>
    /// Reads a DER private key stored as Base64 text in pem_path, rebuilds it as a BouncyCastle
    /// secp256k1 key, and signs message with SHA-256 ECDSA, returning the DER signature. The signer
    /// hashes message itself. ECDSA uses a random nonce, so two calls give different bytes for the
    /// same input. On failure it logs and returns null.
    /// </summary>
    public byte[] ECDSA_Sign2(byte[] message,string pem_path)
    {
        try
        {
            var key = EllipticCurve.PrivateKey.fromDer(Convert.FromBase64String(EllipticCurve.Utils.File.read(pem_path)));

            X9ECParameters curve = Org.BouncyCastle.Asn1.Sec.SecNamedCurves.GetByName("secp256k1");
            ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
            var _private = new Org.BouncyCastle.Math.BigInteger(1, key.toString());
            var keyParameters = new ECPrivateKeyParameters(_private, domain);

            ISigner signer = SignerUtilities.GetSigner("SHA-256withECDSA");
            signer.Init(true, keyParameters);

            signer.BlockUpdate(message, 0, message.Length);

            var signatureBytes = signer.GenerateSignature();
            return signatureBytes;
        }
        catch (Exception ex)
        {
            ff.insert_log("ECDSA_Sign_error:" + ex.Message);
        }
        return null;
    }
}
