using System;
using System.Linq;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.Controls.Components.Base
{
    /// <summary>
    /// A code field filled by the scanner (the button) or typed; a field tagged "ocr" reads the
    /// code from text.
    /// </summary>
    public class ScannerComponent : EntryComponent
    {
        public ScannerComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            var button = CreateCommandButton("ScanCodeCommand");
            button.Text = AppResources.ScanCode;
            _layout.Children.Insert(2, button);
        }

        public bool AllowManualInput { get; set; } = true;

        public ScannerType ScannerType => DataPropertyType?.Tags?.Contains("ocr", StringComparer.OrdinalIgnoreCase) == true ? ScannerType.OCR : ScannerType.Barcode;
    }
}
