// page ids checked by VerifyPermission (page_privilege.page_id)
public static class TransType
{
    /// <summary>
    /// Some names share a value: OPENING equals TRANSACTIONS_OPENING (4) and PRINT_ITEMS_INVENTORY
    /// equals ADD_INVENTORY_REV (8), so each pair reads the same page_privilege rows.
    /// </summary>
    public const int ACCOUNT_TREE = 1;
    public const int COST_INVOICE = 2;
    public const int ACCOUNTANT_DAILY_REPORT = 3;
    public const int TRANSACTIONS_OPENING = 4;
    public const int OPENING = 4;
    public const int MODIFIED_BALANCE = 7;
    public const int ADD_INVENTORY_REV = 8;
    public const int PRINT_ITEMS_INVENTORY = 8;
    public const int ITEM_PRICE = 10;
    public const int CURRENCY = 14;
    public const int VERIFY_DOC = 15;
    public const int CUSTOMER_DETAIL = 17;
    public const int REPORT_OTHERS = 24;
}

/// <summary>
/// Some values repeat those of TransType: 8, 15 and 24.
/// </summary>
public static class class_permision
{
    public const int r_qaemat = 8;
    public const int offers = 13;
    public const int bill_s = 15;
    public const int bill_p = 16;
    public const int users = 22;
    public const int public_cost = 24;
    public const int chart = 27;
}

public class GlobalValues
{
    public enum permissions_eum { edit1 = 2, settings_edit = 23 }
}
