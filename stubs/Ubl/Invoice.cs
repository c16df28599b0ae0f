// Stand-in for the UBL 2.1 invoice classes (xsd.exe-style, from the OASIS UBL 2.1 schemas) that ubl_xml uses:
// only the types and members it touches, in the element order of the UBL 2.1 schema, serialised by
// XmlSerializer into the Invoice-2 root with the cbc, cac and ext namespaces.
using System;
using System.Xml;
using System.Xml.Serialization;

static class Ubl
{
    public const string inv = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
    public const string cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
    public const string cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    public const string ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
}

// basic components (cbc): a text, code, amount, date... with its attributes
public class TextBase { [XmlText] public string Value; }
public class IDType : TextBase { [XmlAttribute] public string schemeID; [XmlAttribute] public string schemeAgencyID; }
public class AmountBase { [XmlAttribute] public string currencyID; [XmlText] public decimal Value; }
public class DateBase { [XmlText(DataType = "date")] public DateTime Value; }
public class ProfileIDType : TextBase { }
public class UUIDType : TextBase { }
public class IssueDateType : DateBase { }
/// <summary>
/// IssueTime is a plain string here, so the caller's text is written unchanged. The UBL schema
/// types it as xsd:time, which xsd.exe maps to a DateTime serialised with DataType time.
/// </summary>
public class IssueTimeType : TextBase { }
public class InvoiceTypeCodeType : TextBase { [XmlAttribute] public string name; }
public class DocumentCurrencyCodeType : TextBase { }
public class TaxCurrencyCodeType : TextBase { }
public class EmbeddedDocumentBinaryObjectType { [XmlAttribute] public string mimeCode; [XmlText(DataType = "base64Binary")] public byte[] Value; }
public class SignatureMethodType : TextBase { }
public class ExtensionURIType : TextBase { }
public class StreetNameType : TextBase { }
public class BuildingNumberType : TextBase { }
public class PlotIdentificationType : TextBase { }
public class CitySubdivisionNameType : TextBase { }
public class CityNameType : TextBase { }
public class PostalZoneType : TextBase { }
public class CountrySubentityType : TextBase { }
public class IdentificationCodeType : TextBase { }
public class CompanyIDType : TextBase { }
public class RegistrationNameType : TextBase { }
public class ActualDeliveryDateType : DateBase { }
public class LatestDeliveryDateType : DateBase { }
public class PaymentMeansCodeType : TextBase { }
public class PercentType1 { [XmlText] public decimal Value; }
public class ChargeIndicatorType { [XmlText] public bool Value; }
public class AllowanceChargeReasonType : TextBase { }
public class NameType1 : TextBase { }
public class InvoicedQuantityType { [XmlAttribute] public string unitCode; [XmlText] public decimal Value; }
public class AmountType2 : AmountBase { }
public class TaxAmountType : AmountBase { }
public class TaxableAmountType : AmountBase { }
public class LineExtensionAmountType : AmountBase { }
public class TaxExclusiveAmountType : AmountBase { }
public class TaxInclusiveAmountType : AmountBase { }
public class AllowanceTotalAmountType : AmountBase { }
public class ChargeTotalAmountType : AmountBase { }
public class PrepaidAmountType : AmountBase { }
public class PayableAmountType : AmountBase { }
public class RoundingAmountType : AmountBase { }
public class PriceAmountType : AmountBase { }

[XmlRoot("Invoice", Namespace = Ubl.inv)]
public class InvoiceType
{
    [XmlArray(Namespace = Ubl.ext), XmlArrayItem("UBLExtension", Namespace = Ubl.ext)] public UBLExtensionType[] UBLExtensions;
    [XmlElement(Namespace = Ubl.cbc)] public ProfileIDType ProfileID;
    [XmlElement(Namespace = Ubl.cbc)] public IDType ID;
    [XmlElement(Namespace = Ubl.cbc)] public UUIDType UUID;
    [XmlElement(Namespace = Ubl.cbc)] public IssueDateType IssueDate;
    [XmlElement(Namespace = Ubl.cbc)] public IssueTimeType IssueTime;
    [XmlElement(Namespace = Ubl.cbc)] public InvoiceTypeCodeType InvoiceTypeCode;
    [XmlElement(Namespace = Ubl.cbc)] public DocumentCurrencyCodeType DocumentCurrencyCode;
    [XmlElement(Namespace = Ubl.cbc)] public TaxCurrencyCodeType TaxCurrencyCode;
    [XmlElement(Namespace = Ubl.cac)] public DocumentReferenceType[] AdditionalDocumentReference;
    [XmlElement(Namespace = Ubl.cac)] public SignatureType[] Signature;
    [XmlElement(Namespace = Ubl.cac)] public SupplierPartyType AccountingSupplierParty;
    [XmlElement(Namespace = Ubl.cac)] public CustomerPartyType AccountingCustomerParty;
    [XmlElement(Namespace = Ubl.cac)] public DeliveryType[] Delivery;
    [XmlElement(Namespace = Ubl.cac)] public PaymentMeansType[] PaymentMeans;
    [XmlElement(Namespace = Ubl.cac)] public AllowanceChargeType[] AllowanceCharge;
    [XmlElement(Namespace = Ubl.cac)] public TaxTotalType[] TaxTotal;
    [XmlElement(Namespace = Ubl.cac)] public MonetaryTotalType LegalMonetaryTotal;
    [XmlElement(Namespace = Ubl.cac)] public InvoiceLineType[] InvoiceLine;
}

public class UBLExtensionType
{
    [XmlElement(Namespace = Ubl.ext)] public ExtensionURIType ExtensionURI;
    [XmlElement(Namespace = Ubl.ext)] public XmlElement ExtensionContent;
}

public class DocumentReferenceType
{
    [XmlElement(Namespace = Ubl.cbc)] public IDType ID;
    [XmlElement(Namespace = Ubl.cbc)] public UUIDType UUID;
    [XmlElement(Namespace = Ubl.cac)] public AttachmentType Attachment;
}

public class AttachmentType { [XmlElement(Namespace = Ubl.cbc)] public EmbeddedDocumentBinaryObjectType EmbeddedDocumentBinaryObject; }

public class SignatureType
{
    [XmlElement(Namespace = Ubl.cbc)] public IDType ID;
    [XmlElement(Namespace = Ubl.cbc)] public SignatureMethodType SignatureMethod;
}

public class SupplierPartyType { [XmlElement(Namespace = Ubl.cac)] public PartyType Party; }
public class CustomerPartyType { [XmlElement(Namespace = Ubl.cac)] public PartyType Party; }

public class PartyType
{
    [XmlElement(Namespace = Ubl.cac)] public PartyIdentificationType[] PartyIdentification;
    [XmlElement(Namespace = Ubl.cac)] public AddressType PostalAddress;
    [XmlElement(Namespace = Ubl.cac)] public PartyTaxSchemeType[] PartyTaxScheme;
    [XmlElement(Namespace = Ubl.cac)] public PartyLegalEntityType[] PartyLegalEntity;
}

public class PartyIdentificationType { [XmlElement(Namespace = Ubl.cbc)] public IDType ID; }

public class AddressType
{
    [XmlElement(Namespace = Ubl.cbc)] public StreetNameType StreetName;
    [XmlElement(Namespace = Ubl.cbc)] public BuildingNumberType BuildingNumber;
    [XmlElement(Namespace = Ubl.cbc)] public PlotIdentificationType PlotIdentification;
    [XmlElement(Namespace = Ubl.cbc)] public CitySubdivisionNameType CitySubdivisionName;
    [XmlElement(Namespace = Ubl.cbc)] public CityNameType CityName;
    [XmlElement(Namespace = Ubl.cbc)] public PostalZoneType PostalZone;
    [XmlElement(Namespace = Ubl.cbc)] public CountrySubentityType CountrySubentity;
    [XmlElement(Namespace = Ubl.cac)] public CountryType Country;
}

public class CountryType { [XmlElement(Namespace = Ubl.cbc)] public IdentificationCodeType IdentificationCode; }

public class PartyTaxSchemeType
{
    [XmlElement(Namespace = Ubl.cbc)] public CompanyIDType CompanyID;
    [XmlElement(Namespace = Ubl.cac)] public TaxSchemeType TaxScheme;
}

public class TaxSchemeType { [XmlElement(Namespace = Ubl.cbc)] public IDType ID; }
public class PartyLegalEntityType { [XmlElement(Namespace = Ubl.cbc)] public RegistrationNameType RegistrationName; }

public class DeliveryType
{
    [XmlElement(Namespace = Ubl.cbc)] public ActualDeliveryDateType ActualDeliveryDate;
    [XmlElement(Namespace = Ubl.cbc)] public LatestDeliveryDateType LatestDeliveryDate;
}

public class PaymentMeansType { [XmlElement(Namespace = Ubl.cbc)] public PaymentMeansCodeType PaymentMeansCode; }

public class TaxCategoryType
{
    [XmlElement(Namespace = Ubl.cbc)] public IDType ID;
    [XmlElement(Namespace = Ubl.cbc)] public PercentType1 Percent;
    [XmlElement(Namespace = Ubl.cac)] public TaxSchemeType TaxScheme;
}

public class AllowanceChargeType
{
    [XmlElement(Namespace = Ubl.cbc)] public IDType ID;
    [XmlElement(Namespace = Ubl.cbc)] public ChargeIndicatorType ChargeIndicator;
    [XmlElement(Namespace = Ubl.cbc)] public AllowanceChargeReasonType[] AllowanceChargeReason;
    [XmlElement(Namespace = Ubl.cbc)] public AmountType2 Amount;
    [XmlElement(Namespace = Ubl.cac)] public TaxCategoryType[] TaxCategory;
}

public class TaxTotalType
{
    [XmlElement(Namespace = Ubl.cbc)] public TaxAmountType TaxAmount;
    [XmlElement(Namespace = Ubl.cbc)] public RoundingAmountType RoundingAmount;
    [XmlElement(Namespace = Ubl.cac)] public TaxSubtotalType[] TaxSubtotal;
}

public class TaxSubtotalType
{
    [XmlElement(Namespace = Ubl.cbc)] public TaxableAmountType TaxableAmount;
    [XmlElement(Namespace = Ubl.cbc)] public TaxAmountType TaxAmount;
    [XmlElement(Namespace = Ubl.cac)] public TaxCategoryType TaxCategory;
}

public class MonetaryTotalType
{
    [XmlElement(Namespace = Ubl.cbc)] public LineExtensionAmountType LineExtensionAmount;
    [XmlElement(Namespace = Ubl.cbc)] public TaxExclusiveAmountType TaxExclusiveAmount;
    [XmlElement(Namespace = Ubl.cbc)] public TaxInclusiveAmountType TaxInclusiveAmount;
    [XmlElement(Namespace = Ubl.cbc)] public AllowanceTotalAmountType AllowanceTotalAmount;
    [XmlElement(Namespace = Ubl.cbc)] public PrepaidAmountType PrepaidAmount;
    [XmlElement(Namespace = Ubl.cbc)] public PayableAmountType PayableAmount;
}

public class InvoiceLineType
{
    [XmlElement(Namespace = Ubl.cbc)] public IDType ID;
    [XmlElement(Namespace = Ubl.cbc)] public InvoicedQuantityType InvoicedQuantity;
    [XmlElement(Namespace = Ubl.cbc)] public LineExtensionAmountType LineExtensionAmount;
    [XmlElement(Namespace = Ubl.cac)] public TaxTotalType[] TaxTotal;
    [XmlElement(Namespace = Ubl.cac)] public ItemType Item;
    [XmlElement(Namespace = Ubl.cac)] public PriceType Price;
}

public class ItemType
{
    [XmlElement(Namespace = Ubl.cbc)] public NameType1 Name;
    [XmlElement(Namespace = Ubl.cac)] public TaxCategoryType[] ClassifiedTaxCategory;
}

public class PriceType
{
    [XmlElement(Namespace = Ubl.cbc)] public PriceAmountType PriceAmount;
    [XmlElement(Namespace = Ubl.cac)] public AllowanceChargeType[] AllowanceCharge;
}
