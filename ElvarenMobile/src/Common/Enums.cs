/*
 * Enums shared by forms, transactions and controls; several drive a switch elsewhere, so a new
 * value lands in that switch's default branch unless a case is added for it.
 */
namespace Elvaren.Mobile.Common
{
    public enum LoadingType
    {
        None,
        PageBusy,
        ContentLoading
    }

    /// <summary>
    /// FormMediator picks a component by this value; CurrentUser and PreviousUser get none, and
    /// Text, TextArea, Html, Url, LinkedImage, Email and PhoneNo all become a plain entry.
    /// </summary>
    public enum UiPresentation
    {
        Text,
        TextArea,
        Integer,
        Decimal,
        Checkbox,
        Switch,
        Image,
        File,
        Select,
        Radio,
        Signature,
        Date,
        Time,
        DateTime,
        CurrentUser,
        PreviousUser,
        Position,
        Html,
        Url,
        LinkedImage,
        Email,
        PhoneNo,
        Group,
        StatusGroup,
        MultiSelect,
        Segmented,
        Scanner,
        Collection
    }

    public enum DisplayFieldType
    {
        Text,
        LocalizedText,
        Number,
        Toggle,
        Date,
        Time,
        DateTime
    }

    public enum TransactionMode
    {
        Default,
        Loan,
        Service,
        Inspection
    }

    public enum OperationMode
    {
        Start,
        Update,
        Cancel,
        Complete
    }

    public enum TransactionStatus
    {
        Started,
        Cancelled,
        Completed
    }

    public enum MainButtonLayoutType
    {
        Grid,
        Row
    }

    public enum CodeLookupType
    {
        None,
        QR,
        Manual,
        NFC,
        OCR
    }

    public enum BadgePositionType
    {
        Start,
        Center,
        End
    }

    /// <summary>
    /// ScannerComponent picks OCR when its field is tagged "ocr", in any letter case, and Barcode
    /// otherwise.
    /// </summary>
    public enum ScannerType
    {
        Barcode,
        OCR
    }
}
