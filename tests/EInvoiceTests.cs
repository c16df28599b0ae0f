/*
 * Checks the e-invoice of one bill by running, outside the web server, a C# script that calls the
 * program's own libraries to build and sign the UBL invoice and write the QR image. The test seeds
 * a company, an item and bill 9201 with e-invoicing on, then runs the script against this run's
 * database through its ODBC settings. It decodes the QR's TLV fields, reads the invoice XML named
 * in bills.xml_file, verifies its ECDSA signature with the test certificate and checks the hash
 * kept for the next invoice. Last, it fetches the file through the link in the bills list.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using StbImageSharp;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

// issue 8: the Saudi e-invoice of a bill (sys_conf 18 on): its QR image and its signed UBL invoice
[Collection("app")]
public class EInvoiceTests
{
    readonly App app;
    public EInvoiceTests(App app) { this.app = app; }

    /// <summary>
    /// XML namespaces of the UBL basic and aggregate components and of XML digital signatures, used
    /// to find elements in the invoice.
    /// </summary>
    static readonly XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2",
        cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2", ds = "http://www.w3.org/2000/09/xmldsig#";

    // what bill_edit does once its save is past the licence check: the signed invoice, then on printing the QR image
    const string after_save = @"using System.Drawing;
using System.IO;
using System.Xml;
var db = new DB.fun { conn_string = ""Dsn=acc"" };
var up = Path.GetFullPath(""002_Webroot/UploadFiles"") + ""/"";
var configs = File.ReadAllLines(""002_Webroot/conf/vat_config.txt"").ToList();
var doc2 = new XmlDocument();
doc2.Load(""002_Webroot/conf/sample_ext.xml"");
var dt = db.get_bill_info_qr(""1"", ""9201"", ""1"");
var r = dt.Rows[0];
new ubl_xml().Create_ubl_simple(dt, db.get_sys_conf(""20""), r[""comp_name""].ToString(), r[""tax_no""].ToString(), ""2024-05-01"", r[""time_""].ToString(),
    Guid.NewGuid().ToString(), ""SAR"", ""1"", configs, ""1"", ""cus1"", decimal.Parse(r[""d_amount""].ToString()), decimal.Parse(r[""tax_amount""].ToString()),
    decimal.Parse(r[""tax_per""].ToString()), decimal.Parse(r[""tot_amount""].ToString()) - decimal.Parse(r[""tax_amount""].ToString()) + decimal.Parse(r[""d_amount""].ToString()),
    db.get_bill_info_items(""1"", ""9201"", ""1""), up, doc2, db);
var qr = new QRCoder.QRCode(new QRCoder.QRCodeGenerator().CreateQrCode(Convert.ToBase64String(db.generate_qr(""1"", ""9201"", ""1"")), QRCoder.QRCodeGenerator.ECCLevel.Q)).GetGraphic(20);
new Bitmap(qr, new Size(qr.Width / 2, qr.Height / 2)).Save(up + ""9201_1_bill.png"");
";

    [Fact]
    public void A_bill_gets_its_qr_and_a_signed_invoice()
    {
        // Bill 9201: 2 × 50 = 100, 10 off leaves 90, tax 13.5 (15% of 90), amount 103.5.
        app.Scalar(@"update companies set name='مؤسسة الاختبار',tax_no='300000000000003' where id=1;
insert into items(name,unit_id,comp_id) values('صنف الفاتورة الضريبية',0,1);
insert into bills(id,tr_type,date_,amount,d_amount,tax_amount,bill_type,cash_id,bill_no2,curr_id,br_id,is_back,comp_id,user_id,r_user_id,time_)
values(9201,1,'2024-05-01',103.5,10,13.5,1,-3,1,0,0,0,1,0,0,'10:20:30');
insert into bill_transactions(bill_id,item_id,qty,cost_price,sls_u_price,unit_id,u_val,tax_id,t_val,tax_type_id,d_val)
select 9201,id,2,0,50,0,1,1,13.5,1,10 from items where name='صنف الفاتورة الضريبية';
update sys_conf set value_='1' where id=18");
        string up = Path.Combine(App.Root, "002_Webroot/UploadFiles/"), script = Path.GetTempFileName();
        // The old image is removed so the QR read below must be the one this run writes;
        // File.Delete does not throw when the file is missing.
        File.Delete(up + "9201_1_bill.png");
        File.WriteAllText(script, after_save);
        // The script is run by the csharp interpreter with the web, Ubl and QRCoder assemblies,
        // from the project root so its relative paths resolve.
        var p = new ProcessStartInfo("csharp", $"-r:002_Webroot/bin/web.dll -r:002_Webroot/bin/Ubl.dll -r:002_Webroot/bin/QRCoder.dll -r:System.Data -r:System.Xml -r:System.Drawing {script}")
        { WorkingDirectory = App.Root, RedirectStandardOutput = true };
        // ODBCINI makes the script's "Dsn=acc" resolve through this run's odbc.ini.
        p.Environment["ODBCINI"] = Path.Combine(app.Run, "odbc.ini");
        // The stubs folder comes first on PATH, so any program the script runs by name is looked
        // up there first.
        p.Environment["PATH"] = Path.Combine(App.Root, "stubs/fatoora") + ":" + p.Environment["PATH"];
        using (var pr = Process.Start(p)) { pr.StandardOutput.ReadToEnd(); pr.WaitForExit(); }

        // the QR image: TLV of seller, VAT number, time, total and tax
        var png = ImageResult.FromMemory(File.ReadAllBytes(up + "9201_1_bill.png"), ColorComponents.RedGreenBlueAlpha);
        // The PNG is decoded to RGBA bytes and read by ZXing; the QR text is base64.
        var text = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(png.Data, png.Width, png.Height, RGBLuminanceSource.BitmapFormat.RGBA32)))).Text;
        byte[] tlv = Convert.FromBase64String(text);
        var values = new List<string>();
        // Each field is a tag byte, a length byte and that many UTF-8 bytes, so the next field
        // starts 2 + length further on.
        for (int i = 0; i < tlv.Length; i += 2 + tlv[i + 1])
        {
            // The tags must run 1, 2, 3… in order.
            Assert.Equal(values.Count + 1, tlv[i]);
            values.Add(Encoding.UTF8.GetString(tlv, i + 2, tlv[i + 1]));
        }
        Assert.Equal(new[] { "مؤسسة الاختبار", "300000000000003", "2024-05-01T10:20:30Z", "103.50", "13.50" }, values);

        // the signed invoice, named in bills.xml_file: its line, totals (tax on the amount after the discount), and a signature of the invoice's hash by the test certificate
        string file = (string)app.Scalar("select xml_file from bills where id=9201");
        var inv = XDocument.Load(up + file).Root;
        Assert.Equal("صنف الفاتورة الضريبية", (string)inv.Element(cac + "InvoiceLine").Element(cac + "Item").Element(cbc + "Name"));
        var total = inv.Element(cac + "LegalMonetaryTotal");
        // 90 before tax, 90 + 13.5 = 103.5 with tax, and 103.5 payable.
        Assert.Equal("90,103.5,103.5", $"{(decimal)total.Element(cbc + "TaxExclusiveAmount"):0.##},{(decimal)total.Element(cbc + "TaxInclusiveAmount"):0.##},{(decimal)total.Element(cbc + "PayableAmount"):0.##}");
        var tax = inv.Element(cac + "TaxTotal").Element(cac + "TaxSubtotal");
        Assert.Equal("90,13.5", $"{(decimal)tax.Element(cbc + "TaxableAmount"):0.##},{(decimal)tax.Element(cbc + "TaxAmount"):0.##}");
        var sig = inv.Descendants(ds + "Signature").Single();
        var cert = X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(App.Root, "002_Webroot/conf/cert.pem")));
        // The signature must embed the test certificate's DER bytes, base64-encoded.
        Assert.Equal(Convert.ToBase64String(cert.RawData), (string)sig.Descendants(ds + "X509Certificate").Single());
        byte[] hash = Convert.FromBase64String((string)sig.Descendants(ds + "Reference").First(e => (string)e.Attribute("Id") == "invoiceSignedData").Element(ds + "DigestValue"));
        // VerifyData hashes its input with SHA-256, so the signature covers the SHA-256 of the
        // digest bytes, in DER form.
        Assert.True(cert.GetECDsaPublicKey().VerifyData(hash, Convert.FromBase64String((string)sig.Element(ds + "SignatureValue")), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
        // the hash signed is the one the program took of the invoice (kept as the next invoice's previous hash)
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToHexString(hash).ToLower())), app.Scalar("select value_ from sys_conf where id=20"));

        // the bills list links the file, the link gives it, and nothing comes for another bill id or file name
        var web = new Web(app);
        web.SignIn();
        // The list's link carries the bill id and the file name; &amp; is the HTML escaping of &.
        Assert.Contains($"download_.aspx?name=xml&amp;fid={file}&amp;&amp;id=9201", web.Get("/pages/report_bills.aspx?t=1"));
        Assert.Equal(File.ReadAllText(up + file), web.Get($"/pages/download_.aspx?id=9201&fid={file}&name=xml"));
        // A wrong bill id or a changed file name each give an empty body, so the two concatenated
        // stay empty.
        Assert.Equal("", web.Get($"/pages/download_.aspx?id=9202&fid={file}&name=xml") + web.Get($"/pages/download_.aspx?id=9201&fid=x{file}&name=xml"));
    }
}
