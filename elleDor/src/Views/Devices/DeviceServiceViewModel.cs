/*
 * Edits and saves one device service record for a device. When the page appears, LoadData fetches
 * the service types and interval days from the web service and binds them to two pickers. It then
 * selects the entries that match the record. SaveDeviceService reads the description, picker
 * selections and checkbox from the page by control name, validates them and sends the record. It
 * then pops the page unless noWindowClose is set. The support path asks for confirmation, saves
 * without closing the page, then pushes the support case list.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Devices;
using elleDor.Services.VO.Devices;
using elleDor.UX.Support;
using Infrastructure;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace elleDor.Views.Devices
{
    #region DeviceServiceViewModel
    /// <summary>
    /// Klasse für die Gerätewartung
    /// </summary>
	public class DeviceServiceViewModel : BaseViewModel
	{
		#region data fields
		/// <summary>
		/// Das Gerät
		/// </summary>
        public DeviceVO _dev { get; } = null!;
		/// <summary>
		/// Die Gerätewartung
		/// </summary>
        public DeviceServiceVO _devserv { get; set; } = null!;

		/// <summary>
		/// Rebuilt by each successful LoadData and bound to the type picker; null until the first
		/// load.
		/// </summary>
		public DeviceServiceTypeList? _devservtype = null;
		/// <summary>
		/// Interval choices, rebuilt by LoadData in the same way and bound to the interval picker.
		/// </summary>
		public DeviceServiceIntervalDaysList? _devservdays = null;
		#endregion
		#region Constructor
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="app">Die App</param>
		/// <param name="context">Kontext</param>
		/// <param name="dev">Gerät</param>
		/// <param name="service">Gerätewartung</param>
		public DeviceServiceViewModel(elleDor.Interfaces.IApp app, IPageInteractionContext context, DeviceVO dev, DeviceServiceVO service) : base(app, context)
		{
			_dev = dev;
			_devserv = service;

			// The same client serves both the two list requests in LoadData and the save request.
			this.WebServiceClient = App.Services.GetService<IWebServiceClient>();
            this.SaveCommand = new AsyncCommand(SaveDeviceService);
            this.SaveWithSupportCommand = new AsyncCommand(SaveDeviceServiceWithSupport);
            this.EditMemoTextCommand = new AsyncCommand(EditMemoText);
            this.OpenSupportCaseCommand = new AsyncCommand(OpenSupportCase);

            Initialize(context.CurrentPage);
        }
        #endregion

		#region Properties
		/// <summary>
		/// Befehl zum Übernehmen der Eingaben
		/// </summary>
		public ICommand SaveCommand { get; }
		/// <summary>
		/// Befehl zum Übernehmen der Eingaben und Support-Fall erstellen / öffnen
		/// </summary>
		public ICommand SaveWithSupportCommand { get; }
		/// <summary>
		/// Befehl zum Aufruf der Supportfälle
		/// </summary>
		public ICommand OpenSupportCaseCommand { get; }
		#endregion
		#region Command für die View

		#region public async Task<bool> SaveDeviceService()
		/// <summary>
		/// (Command) Gerätwartung speichern
		/// </summary>
		/// <returns>Erfolg</returns>
		public async Task<bool> SaveDeviceService()
		{
			try
			{
				// Values are taken from the named controls at save time, not from bindings. If a
				// name does not match a control on the page, the cast or the property access fails
				// and the catch shows the error.
				_devserv.Description = ((Entry)Context.CurrentPage.FindByName("txtDescription")).Text;
				// An empty description is accepted only when the user holds that permission.
				if (string.IsNullOrEmpty(_devserv.Description) && !elleDor.App.Current.Settings.HasPermission("esbDevManag_AppAllowDeviceServiceWithoutDesc"))
				{
					throw new Exception(jalmerexRES.PleaseEnterDescription);
				}
				// DateTime.MinValue counts as no date. A record created by LoadData already
				// carries the current time.
				if (_devserv.ServiceDate == DateTime.MinValue)
				{
					throw new Exception(jalmerexRES.PleaseEnterDate);
				}

				// No selection, for example when the type list came back empty, stops the save
				// with a message.
				var obj = ((Picker)Context.CurrentPage.FindByName("cboServiceType")).SelectedItem;
				if (obj == null)
					throw new Exception(jalmerexRES.PleaseEnterType);
				else
				{
					_devserv.ServiceTypeID = ((DeviceServiceTypeVO)obj).DeviceServiceTypeID;
				}

				obj = ((Picker)Context.CurrentPage.FindByName("cboServiceInterval")).SelectedItem;
				if (obj == null)
					throw new Exception(jalmerexRES.PleaseEnterInterval);
				else
				{
					_devserv.ServiceIntervalDays = ((DeviceServiceIntervalDayVO)obj).ServiceIntervalDays;
				}

				_devserv.Completed = ((CheckBox)Context.CurrentPage.FindByName("chkCompleted")).IsChecked;

				// Speichern
				this.IsProgressActive = true;

				// The record is sent serialized together with the device ID. A non-empty
				// ErrorMessage is turned into an exception so that the catch below handles it like
				// any other failure.
				var x = await this.WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetDeviceService(_dev.DeviceID, _devserv.ToString(true)));
				if (!string.IsNullOrEmpty(x.ErrorMessage))
				{
					throw new Exception(x.ErrorMessage);
				}

				this.IsProgressActive = false;
				
				// OpenOrCreateSupportCase sets this flag so the page stays open and the support
				// list is pushed on top of it.
				if (!noWindowClose)
					await Context.CurrentPage.Navigation.PopAsync();

				return true;
			}
			catch (Exception ex)
			{
				// Needed here as well, because a throw skips the reset after the request.
				this.IsProgressActive = false;
				await _CommonFunctions.ShowErrorMessage(ex.Message, jalmerexRES.DeviceServiceSaveService);
				// False tells OpenOrCreateSupportCase not to open the support list.
				return false;
			}
		}
		#endregion
		#region public async Task SaveDeviceServiceWithSupport()
		/// <summary>
		/// (Command) Gerätwartung mit Support-Fall speichern
		/// </summary>
		/// <returns>Task</returns>
		public async Task SaveDeviceServiceWithSupport()
		{
            // "$1" in the text is replaced by the case number. With SupportCaseID 0 there is no
            // case yet, so the new-case text is used instead.
            string sDescr = DataTypeExtensions.gsReplace(jalmerexRES.DeviceServiceOpenSupportCase, "$1", _devserv.SupportCaseNumber);
			if (_devserv.SupportCaseID == 0)
				sDescr = jalmerexRES.DeviceServiceCreateNewSupportCase;
			// OpenOrCreateSupportCase is handed over as the command to run once the user confirms.
			await _CommonFunctions.ShowConfirmMessage(sDescr, jalmerexRES.SupportCase, 0, new AsyncCommand(OpenOrCreateSupportCase));
		}
		#endregion
		#region public async Task OpenOrCreateSupportCase()
		/// <summary>
		/// Öffnet die Liste der Support-Fälle (wird erst ausgeführt, wenn man bestätigt hat)
		/// </summary>
		/// <returns></returns>
		public async Task OpenOrCreateSupportCase()
		{
			// The change is made before saving so the marker goes out in the serialized record.
			if (_devserv.SupportCaseID == 0)
				_devserv.SupportCaseID = -1; // -1 --> Neuen Fall anlegen

			// Set around the save so the page is not popped before the support list is pushed. It
			// is reset afterwards whether the save succeeded or not.
			noWindowClose = true;
			if (await SaveDeviceService())
			{
				await Context.Navigation.PushAsync(new SupportCasesPage("esbDevices", _devserv.DeviceID), false);
			}
			noWindowClose = false;
		}
		private bool noWindowClose = false;

		#endregion
		#region public async Task OpenSupportCase()
		/// <summary>
		/// (Command) Öffnet die Supportfall-Liste
		/// </summary>
		/// <returns>Task</returns>
		public async Task OpenSupportCase()
		{
			// Opens the list directly, without saving any edits first.
			await Context.Navigation.PushAsync(new SupportCasesPage("esbDevices", _devserv.DeviceID), false);
		}
		#endregion

		#region private async Task EditMemoText()
		/// <summary>
		/// (Command) Notiz bearbeiten
		/// </summary>
		private async Task EditMemoText()
		{
			// The edited memo is stored on the record. The button refresh then updates the memo
			// button for the new text.
			_devserv.MemoText = await base.EditMemoText("esbDevices", _devserv.DeviceID, _devserv.MemoText);
			this.RefreshButtonState();
		}
		#endregion

		#endregion

		#region Methoden
		#region public async Task LoadData(bool forceReload = false)
		/// <summary>
		/// Daten laden
		/// </summary>
		/// <param name="forceReload"></param>
		/// <returns></returns>
		public async Task LoadData(bool forceReload = false)
		{
			// The reset at the end runs after the catch, so the progress indicator is cleared on
			// success and on error.
			this.IsProgressActive = true;
			try
			{
				// When offline, nothing is loaded and the buttons keep their previous state.
				if (CommonFunctions.IsInternetConnected())
				{
					// The buttons stay disabled while loading. If a request fails, the re-enable
					// at the end is skipped and they remain disabled.
					this.RefreshButtonState(true);

					var cboServiceType = (Picker)Context.CurrentPage.FindByName("cboServiceType");
					var cboServiceInterval = (Picker)Context.CurrentPage.FindByName("cboServiceInterval");

					// 1.1. Daten vom Server laden
					var sr = await this.WebServiceClient.ExecuteRequestForResult<DeviceServiceTypeList>(WebServiceRequest.GetDeviceServiceTypes());
					// A non-zero ResultCode aborts the load, and the server's message is shown by
					// the catch.
					if (sr.ResultCode != 0)
					{
						throw new Exception(sr.ErrorMessage);
					}
					// The lists are made anew on each load, so a second appearance of the page does
					// not add the same types again.
					_devservtype = new DeviceServiceTypeList { RecordCount = sr.RecordCount };

					// Copies the received types into the freshly created list.
					foreach (var obj in sr.ServiceMessage)
						_devservtype!.Add(obj);

					cboServiceType.ItemsSource = _devservtype;

					// 1.2. Wartungsintervalle laden
					var sr2 = await this.WebServiceClient.ExecuteRequestForResult<DeviceServiceIntervalDaysList>(WebServiceRequest.GetDeviceServiceIntervalDays());
					if (sr2.ResultCode != 0)
					{
						throw new Exception(sr2.ErrorMessage);
					}
					_devservdays = new DeviceServiceIntervalDaysList { RecordCount = sr2.RecordCount };
					foreach (var obj in sr2.ServiceMessage)
						_devservdays!.Add(obj);

					cboServiceInterval.ItemsSource = _devservdays;

					// Default-Werte
					cboServiceType.SelectedItem = _devservtype.FirstOrDefault();
					cboServiceInterval.SelectedItem = _devservdays.FirstOrDefault();

					// 2. Daten anzeigen
					if (_devserv == null)
					{
						// With no record, a new one is created for this device with the current
						// time as service date.
						_devserv = new DeviceServiceVO { DeviceID = _dev.DeviceID, ServiceDate = DateTime.Now };
					}
					if (_devserv != null)
					{
						// Gerätewartung anzeigen
						foreach (var dev in _devservtype)
						{
							// Matching is done by ID. For example, a record with ServiceTypeID 3
							// selects the type whose ID is 3; if no ID matches, the first entry
							// stays selected.
							if (dev.DeviceServiceTypeID == _devserv.ServiceTypeID)
							{
								cboServiceType.SelectedItem = dev;
								break;
							}
						}
						foreach (var iv in _devservdays)
						{
							// Intervals are matched by their day count. With no match, the first
							// interval stays selected.
							if (iv.ServiceIntervalDays == _devserv.ServiceIntervalDays)
							{
								cboServiceInterval.SelectedItem = iv;
								break;
							}
						}
					}


					this.init = true;
					this.RefreshButtonState();
				}
			}
			catch (Exception ex)
			{
				await base._CommonFunctions.ShowErrorMessage(ex.Message);
			}
			this.IsProgressActive = false;
		}
		#endregion
		#region protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
		/// <summary>
		/// OnAppearing-Event
		/// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
		{
			// Runs on every appearance, so coming back from the support list reloads both lists
			// and reapplies the record's values.
			await LoadData(false);
		}

		#endregion
		#region private void RefreshButtonState(bool disable = false)
		/// <summary>
		/// Buttonstatus aktualisieren
		/// </summary>
		private void RefreshButtonState(bool disable = false)
		{
			((Button)Context.CurrentPage.FindByName("cmdSave")).IsEnabled = !disable;
			((Button)Context.CurrentPage.FindByName("cmdMemo")).IsEnabled = !disable;
			((Button)Context.CurrentPage.FindByName("cmdSaveWithSupport")).IsEnabled = !disable;

			((Button)Context.CurrentPage.FindByName("cmdSaveWithSupport")).IsVisible = App.Settings.HasModule("Support");

			// The record can be null here before LoadData has created one, so the memo button is
			// only updated when a record exists.
			if (_devserv != null)
				FrontendFunctions.SetMemoButton((Button)Context.CurrentPage.FindByName("cmdMemo"), _devserv.MemoText);
		}
		#endregion
		#endregion
	}
	#endregion
}
