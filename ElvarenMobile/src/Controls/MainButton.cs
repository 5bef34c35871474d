/*
 * Data types for the main buttons: a name, an icon string and a layout. Each subclass fills these
 * from a transaction type or from a tenant's client resource settings. Wherever the tenant, its
 * resource configuration, its client resources or the specific name is null, the null-conditional
 * chains fall through to a localized AppResources string.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using System.Collections.Generic;

namespace Elvaren.Mobile.Controls
{
    public class MainButton
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Type { get; set; }
        public MainButtonLayoutType LayoutType { get; set; }

        /// <summary>
        /// LayoutType stays at the enum's default value here.
        /// </summary>
        public MainButton()
        { }

        public MainButton(MainButtonLayoutType layoutType)
        {
            LayoutType = layoutType;
        }
    }

    public class MainTransactionTypeButton : MainButton
    {
        public TransactionTypeModel TransactionType { get; set; }

        /// <summary>
        /// transactionType is dereferenced directly, so it must be non-null. The icon comes from
        /// the transaction mode's GetIcon.
        /// </summary>
        public MainTransactionTypeButton(TransactionTypeModel transactionType, MainButtonLayoutType layoutType = MainButtonLayoutType.Grid) : base(layoutType)
        {
            Name = transactionType.Name;
            Icon = transactionType.Mode.GetIcon();
            TransactionType = transactionType;
        }
    }

    public class MainActiveTransactionsButton : MainButton
    {
        public MainActiveTransactionsButton(TenantModel tenant, MainButtonLayoutType layoutType = MainButtonLayoutType.Grid) : base(layoutType)
        {
            // For example, with a null tenant or a null OngoingName, Name becomes
            // AppResources.ActiveTransactions.
            Name = tenant?.ResourceConfiguration?.ClientResources?.OngoingName ?? Resources.AppResources.ActiveTransactions;
            Icon = "\uf6af";
        }
    }

    public class MainScanButton : MainButton
    {
        public MainScanButton(TenantModel tenant, MainButtonLayoutType layoutType = MainButtonLayoutType.Grid) : base(layoutType)
        {
            // A configured ScanName overrides the default text in every branch below.
            var scanName = tenant?.ResourceConfiguration?.ClientResources?.ScanName;

            // Each listed mode except None returns early. None, a null tenant chain (a null
            // nullable enum matches no case) and any unlisted value all fall through to the
            // default name and icon after the switch.
            switch (tenant?.ResourceConfiguration?.ClientResources?.CodeLookupType)
            {
                case CodeLookupType.None:
                    break;
                case CodeLookupType.QR:
                    Name = scanName ?? Resources.AppResources.ScanCode;
                    Icon = "\uf433"; // FaQrcode
                    return;
                case CodeLookupType.Manual:
                    Name = scanName ?? Resources.AppResources.EnterCode;
                    Icon = "\uf349"; // FaKeyboard
                    return;
                case CodeLookupType.NFC:
                    Name = scanName ?? Resources.AppResources.ScanCode;
                    Icon = "\uf396"; // FaPortableWifi
                    return;
                case CodeLookupType.OCR:
                    Name = scanName ?? Resources.AppResources.EnterCode;
                    Icon = "\u722b";
                    return;
            }


            // This is the fallback for the None, null and unlisted lookup types.
            Name = scanName ?? Resources.AppResources.ScanCode;
            Icon = "\uf2f1";
        }

    }

    public class MainListsButton : MainButton
    {
        public ListDrawerCollection DrawerActionCollection { get; set; }

        public MainListsButton(
            TenantModel tenant,
            IEnumerable<TransactionTypeModel> transactionTypes,
            bool includeObjectList,
            MainButtonLayoutType layoutType = MainButtonLayoutType.Grid) : base(layoutType)
        {
            Name = tenant?.ResourceConfiguration?.ClientResources?.ListName ?? Resources.AppResources.Lists;
            Icon = "\uf279"; // FaList
            // The drawer collection is built from the supplied transaction types, with
            // includeObjectList passed through.
            DrawerActionCollection = new ListDrawerCollection(transactionTypes, includeObjectList);
        }
    }
}
