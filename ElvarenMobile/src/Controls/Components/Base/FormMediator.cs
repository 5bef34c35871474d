/*
 * The constructor turns each data property type into a component through CreateComponent and keeps
 * the non-null results in VisibleComponents. Components call NotifyAsync when their value changes,
 * and Validate asks each component in turn. GetValuesAsync and GetFilesAsync walk
 * VisibleComponents in order and descend into each group container's own form, so nested fields
 * land in the same flat lists at the container's place. Stored values are matched to fields by
 * type id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Prism.Mvvm;

namespace Elvaren.Mobile.Controls.Components.Base
{
    /// <summary>
    /// The form of a data object type: one component per data property type, in the type's
    /// order, filled with the stored values. A group becomes a container with a form of its own;
    /// user fields are filled by the server and get no component. Build it on the main thread.
    /// </summary>
    public class FormMediator : BindableBase, IFormMediator
    {
        private bool _isInitialized;

        /// <summary>
        /// A null list of types gives an empty form; dataProperties may be null, which leaves every
        /// field empty.
        /// </summary>
        public FormMediator(IAppServicesFacade appServicesFacade, IEnumerable<DataPropertyTypeModel> dataPropertyTypes, IEnumerable<DataPropertyModel> dataProperties = null)
        {
            AppServiceFacade = appServicesFacade;
            // VisibleComponents is assigned only after every component has been built, so it is
            // still null while the components' constructors run.
            VisibleComponents = new ObservableCollection<BaseComponent>((dataPropertyTypes ?? Enumerable.Empty<DataPropertyTypeModel>())
                .Select(type => CreateComponent(type, dataProperties))
                .Where(component => component != null));
        }

        public IAppServicesFacade AppServiceFacade { get; }

        public ObservableCollection<BaseComponent> VisibleComponents { get; }

        public bool IsInitialized
        {
            get => _isInitialized;
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref _isInitialized, value);
        }

        public Task NotifyAsync(BaseComponent component, bool validate)
        {
            // With validate false the call does nothing; components pass their HasErrors here.
            if (validate)
            {
                component.Validate();
            }

            return Task.CompletedTask;
        }

        public void Clear()
        {
            foreach (var component in VisibleComponents)
            {
                component.Clear();
            }
        }

        /// <summary>
        /// Checks every component and shows its message; returns those with errors, in form order
        /// (a group stands for its fields). Empty when the form can be sent.
        /// </summary>
        public IList<BaseComponent> Validate()
        {
            // ToList runs Validate on every component without stopping at the first failure, so
            // all messages appear at once; with two bad fields out of five the list holds those
            // two.
            return VisibleComponents.Where(component => component.Validate().Errors.Any()).ToList();
        }

        /// <summary>
        /// One value per field but signatures, groups' fields included; a position field reads
        /// the current position now.
        /// </summary>
        public async Task<IEnumerable<DataPropertyModel>> GetValuesAsync()
        {
            // Fields are read one at a time in form order, each position or nested form awaited
            // before the next.
            var values = new List<DataPropertyModel>();
            foreach (var component in VisibleComponents)
            {
                if (component is DynamicContainerComponent container)
                {
                    values.AddRange(await container.Form.GetValuesAsync());
                    continue;
                }

                // A drawn signature is sent as a file; a blank pad keeps the stored one.
                if (component is SignatureComponent)
                {
                    continue;
                }

                // A field without a type gives a value with a null type id.
                values.Add(new DataPropertyModel
                {
                    DataPropertyTypeId = component.DataPropertyType?.Id,
                    DataPropertyType = component.DataPropertyType,
                    Value = component is PositionComponent position ? await position.GetCurrentPositionAsync() : component.GetComponentValue()
                });
            }

            return values;
        }

        /// <summary>
        /// The files picked in this form and the drawn signatures, each under its field's id.
        /// </summary>
        public async Task<IEnumerable<FileModel>> GetFilesAsync()
        {
            var files = new List<FileModel>();
            foreach (var component in VisibleComponents)
            {
                if (component is DynamicContainerComponent container)
                {
                    files.AddRange(await container.Form.GetFilesAsync());
                }
                else if (component is FileComponent file && file.FileBase64 != null)
                {
                    files.Add(new FileModel { DataPropertyTypeId = file.DataPropertyType?.Id, FileName = file.FileName, FileBase64 = file.FileBase64 });
                }
                else if (component is SignatureComponent signature && await signature.GetSignatureAsync() is string signatureBase64)
                {
                    // A pad that yields no string, including null, adds nothing; every signature
                    // has the name signature.png and is told apart by its type id.
                    files.Add(new FileModel { DataPropertyTypeId = signature.DataPropertyType?.Id, FileName = "signature.png", FileBase64 = signatureBase64 });
                }
            }

            return files;
        }

        private BaseComponent CreateComponent(DataPropertyTypeModel type, IEnumerable<DataPropertyModel> dataProperties)
        {
            // If several stored values share this type id, the first one wins; with none the value
            // is null.
            var dataProperty = new DataPropertyModel
            {
                DataPropertyTypeId = type.Id,
                DataPropertyType = type,
                Value = dataProperties?.FirstOrDefault(p => p.DataPropertyTypeId == type.Id)?.Value
            };

            BaseComponent component;
            switch (type.FieldType)
            {
                case UiPresentation.CurrentUser:
                case UiPresentation.PreviousUser:
                    // User fields return before the shared tail of the switch, so they get neither
                    // a component nor a value.
                    return null;
                case UiPresentation.Group:
                case UiPresentation.StatusGroup:
                case UiPresentation.Collection:
                    // A container is returned directly and never gets SetComponentValue; it
                    // receives the whole stored list so its own form can match its fields.
                    return new DynamicContainerComponent(this, dataProperty, dataProperties);
                case UiPresentation.Checkbox:
                    component = new CheckboxComponent(this, dataProperty);
                    break;
                case UiPresentation.Switch:
                    component = new SwitchComponent(this, dataProperty);
                    break;
                case UiPresentation.Image:
                case UiPresentation.File:
                    component = new FileComponent(this, dataProperty);
                    break;
                case UiPresentation.MultiSelect:
                    component = new MultiSelectComponent(this, dataProperty);
                    break;
                case UiPresentation.Select:
                case UiPresentation.Segmented:
                    // Select and Segmented both become a picker titled with the localized
                    // ChooseAnItem text.
                    component = new PickerComponent(this, dataProperty) { Title = AppResources.ChooseAnItem };
                    break;
                case UiPresentation.Radio:
                    // Each radio field takes its type id as group name, so two radio fields get
                    // different names.
                    component = new RadioComponent(this, dataProperty) { GroupName = type.Id };
                    break;
                case UiPresentation.Signature:
                    component = new SignatureComponent(this, dataProperty);
                    break;
                case UiPresentation.Date:
                    component = new DatePickerComponent(this, dataProperty);
                    break;
                case UiPresentation.Time:
                    component = new TimePickerComponent(this, dataProperty);
                    break;
                case UiPresentation.DateTime:
                    component = new DateTimePickerComponent(this, dataProperty);
                    break;
                case UiPresentation.Integer:
                case UiPresentation.Decimal:
                    component = new NumericEntryComponent(this, dataProperty);
                    break;
                case UiPresentation.Position:
                    component = new PositionComponent(this, dataProperty);
                    break;
                case UiPresentation.Scanner:
                    component = new ScannerComponent(this, dataProperty);
                    break;
                default:
                    // Every presentation without a case of its own, including any undefined value,
                    // becomes a plain entry.
                    component = new EntryComponent(this, dataProperty);
                    break;
            }

            // The stored value is pushed in last, after initializers such as Title or GroupName
            // have run, so a subclass can use them when it shows the value.
            component.SetComponentValue(dataProperty.Value);
            return component;
        }
    }
}
