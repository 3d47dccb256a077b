/*
 * Holds app-wide helpers: a settings object stored as per-profile JSON through local storage,
 * commissioning calls that go through the web service client, a database path, and loose value
 * conversions. The AppSettings string setters parse delimited text into dictionaries, using
 * StringFunctions.Split and the CInt/CBool converters below. The commissioning methods catch every
 * exception, show its message through CommonFunctions and return null. The DataTypeFunctions
 * converters build on each other: CInt and CDec both rely on IsNull, CStr and IsNumeric.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.Results.Commissioning;
using Xamarin.Forms;
using elleDor.Resources;

namespace elleDor.Classes.Tools
{
	public class AppSettings : Interfaces.IAppSettings
	{
		/// <summary>
		/// The profile id is prepended to this name without a separator, so profile 3 uses
		/// "3app_settings.json" and profile 0 uses "app_settings.json".
		/// </summary>
		private const string FILE_NAME = "app_settings.json";

		private string terminalUsers;
		private string editionsString;
		private string addInModulesString;
		private string permissionsString;
		public string ProfileID { get; set; }
		public string ProfileName { get; set; }
		public string ServerName { get; set; }
		public string InstanceName { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string DataBase { get; set; }
		public string TerminalUsers
		{
			get
			{
				return terminalUsers;
			}
			set
			{
				terminalUsers = value;

				// The dictionary is rebuilt only when IsNoE is false; otherwise BDEUsers keeps its
				// previous contents. Pairs are split on ";" and key and value on "#-#", so
				// "a#-#x;b#-#y" gives {a:x, b:y}. A repeated key makes Dictionary.Add throw.
				if (!terminalUsers.IsNoE())
				{
					BDEUsers = new Dictionary<string, string>();
					string[] arrTerminalUserPairs = StringFunctions.Split(terminalUsers, ";");
					if (arrTerminalUserPairs.Length > 0)
					{
						foreach (string terminalUserPair in arrTerminalUserPairs)
						{
							string[] arrTerminalUserPair = StringFunctions.Split(terminalUserPair, "#-#");
							BDEUsers.Add(arrTerminalUserPair[0], arrTerminalUserPair[1]);
						}
					}
				}
			}
		}
		public string EditionsString
		{
			get
			{
				return editionsString;
			}
			set
			{
				editionsString = value;

				// Entries are split on "|" and name and number on ";", with the number converted
				// by CInt. For example, "A;2|B;x" gives {A:2, B:0}.
				if (!editionsString.IsNoE())
				{
					Editions = new Dictionary<string, int>();
					string[] arrEditions = StringFunctions.Split(editionsString, "|");
					if (arrEditions.Length > 0)
					{
						foreach (string editions in arrEditions)
						{
							string[] arrEdition = StringFunctions.Split(editions, ";");
							Editions.Add(arrEdition[0], DataTypeFunctions.CInt(arrEdition[1]));
						}
					}
				}
			}
		}
		public string AddInModulesString
		{
			get
			{
				return addInModulesString;
			}
			set
			{
				addInModulesString = value;

				// Uses ";" between entries and "#=#" inside each entry, with flags converted by
				// CBool, so "m1#=#on;m2#=#0" gives {m1:true, m2:false}.
				if (!addInModulesString.IsNoE())
				{
					AddInModules = new Dictionary<string, bool>();
					string[] arrAddInModules = StringFunctions.Split(addInModulesString, ";");
					if (arrAddInModules.Length > 0)
					{
						foreach (string addInModulePair in arrAddInModules)
						{
							string[] arrAddInModulePair = StringFunctions.Split(addInModulePair, "#=#");
							AddInModules.Add(arrAddInModulePair[0], DataTypeFunctions.CBool(arrAddInModulePair[1]));
						}
					}
				}
			}
		}
		public string PermissionsString
		{
			get
			{
				return permissionsString;
			}
			set
			{
				permissionsString = value;

				// Uses the same format as AddInModulesString. Each flag string goes through CBool,
				// so any unrecognised non-empty value counts as granted.
				if (!permissionsString.IsNoE())
				{
					Permissions = new Dictionary<string, bool>();
					string[] arrPermissions = StringFunctions.Split(permissionsString, ";");
					if (arrPermissions.Length > 0)
					{
						foreach (string addInModulePair in arrPermissions)
						{
							string[] arrPermissionPair = StringFunctions.Split(addInModulePair, "#=#");
							Permissions.Add(arrPermissionPair[0], DataTypeFunctions.CBool(arrPermissionPair[1]));
						}
					}
				}
			}
		}
		public string BackgroundImage { get; set; }
		public Dictionary<string, string> BDEUsers { get; set; }
		public Dictionary<string, int> Editions { get; set; }
		public Dictionary<string, bool> AddInModules { get; set; }
		public Dictionary<string, bool> Permissions { get; set; }
		public string ClientID { get; set; }
		public string AppTheme { get; set; }
		public string AppLanguage { get; set; }
		public int Port { get; set; }
		public int Vibration { get; set; }
		public int Timeout { get; set; }
		public int PhotoQuality { get; set; }
		public bool UseHTTP { get; set; }
		public bool IgnoreSelfSignedCertificates { get; set; }
		public bool FullScreenMode { get; set; }
		public bool HideBarcode { get; set; }

		/// <summary>
		/// A ProfileID of 0 or below selects the unprefixed default file. When Load returns null, a
		/// fresh AppSettings with default values is returned.
		/// </summary>
		public static AppSettings LoadOrCreate(int ProfileID = 0)
		{
			string strProfileFileName = string.Empty;
			if (ProfileID > 0)
			{
				strProfileFileName = ProfileID.ToString();
			}

			return Infrastructure.LocalStorage.Load<AppSettings>(strProfileFileName + FILE_NAME) ?? new AppSettings();
		}
		public void Save()
		{
			// An empty profile name is filled in before saving, so a stored profile always has a
			// name.
			if (string.IsNullOrEmpty(this.ProfileName))
			{
				this.ProfileName = "Profil 1";
			}

			string strProfileFileName = string.Empty;
			// ProfileID is a string here, so it goes through CDec: an empty or non-numeric id
			// yields 0 and saves to the default file, while "2" saves to "2app_settings.json".
			if (DataTypeFunctions.CDec(this.ProfileID) > 0)
			{
				strProfileFileName = this.ProfileID.ToString();
			}

			Infrastructure.LocalStorage.Save<AppSettings>(strProfileFileName + FILE_NAME, this);
		}

		/// <summary>
		/// Reads App.Current.Settings rather than this instance, and a missing key yields false.
		/// AddInModules exists only after AddInModulesString has been set to a non-empty value.
		/// </summary>
		public bool HasModule(string module)
		{
			bool valueport;
			App.Current.Settings.AddInModules.TryGetValue(module,out valueport);
			return valueport;
		}

		/// <summary>
		/// Like HasModule, this reads the global settings and returns false for an unknown
		/// permission. Permissions is created only by the PermissionsString setter.
		/// </summary>
		public bool HasPermission(string permission)
		{
			bool valueport;
			App.Current.Settings.Permissions.TryGetValue(permission, out valueport);
			return valueport;
		}
	}

	public class CommissioningFunctions
	{
		private readonly Interfaces.IWebServiceClient _wsc;
		private readonly Infrastructure.IPageInteractionContext _context;

		private readonly CommonFunctions _comm;

		public CommissioningFunctions(Interfaces.IWebServiceClient webservice, Infrastructure.IPageInteractionContext context)
		{
			this._comm = new CommonFunctions();

			_wsc = webservice;
			_context = context;
		}
		/// <summary>
		/// A null order returns without navigating. The product and movement type are passed to the
		/// page through PageVO and PageIntParameter before it is pushed.
		/// </summary>
		public async Task OpenCommissioningOrder(CommissionOrderVO comm, ProductVO product = null, int movementType = 3)
		{
			try
			{
				if (comm == null)
				{
					return;
				}

				UX.Commissioning.CommissioningOrderPage page = new UX.Commissioning.CommissioningOrderPage(comm);

				page.PageVO = product;
				page.PageIntParameter = movementType;
				await _context.Navigation.PushAsync(page);
			}
			catch (System.Exception ex)
			{
				await _comm.ShowErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// When offline, returns null without showing a message. Otherwise it creates the order,
		/// reads the new id, and fetches that order.
		/// </summary>
		public async Task<CommissionOrderVO> CommissioningOrderCreate(string commOption = "CreteNewCommOrder", int commissionOptionIntegerID = 0)
		{
			try
			{
				if (CommonFunctions.IsInternetConnected() == false)
				{
					return null;
				}

				var resultCreate = await _wsc.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetCommissioningOrderCreate(commOption, commissionOptionIntegerID));
				int commIDResult = resultCreate.ServiceMessage.Value;
				// The create step fails only when both the result code is nonzero and the id is 0,
				// so a positive id is used even alongside a nonzero code.
				if (resultCreate.ResultCode != 0 && commIDResult == 0) { throw new System.Exception(resultCreate.ErrorMessage); }
				if (commIDResult > 0)
				{
					var resultList = await _wsc.ExecuteRequestForResult<CommissionOrderList>(WebServiceRequest.GetCommissioningOrder(commIDResult));
					if (resultList.ResultCode != 0) { throw new System.Exception(resultList.ErrorMessage); }

					// Returns the first order in the list; an empty list falls through to null.
					foreach (var commVO in resultList.ServiceMessage)
					{
						return commVO;
					}
				}

				return null;
			}
			catch (System.Exception ex)
			{
				await _comm.ShowErrorMessage(ex.Message);
				return null;
			}
		}
		public async Task<ProductChargesList> GetCommissioningOrderPosCharges(CommissionOrderPosVO commpos)
		{
			try
			{
				// A null position throws here, and that exception is caught below, so the caller
				// gets null after the message is shown.
				var resultData = await _wsc.ExecuteRequestForResult<ProductChargesList>(WebServiceRequest.GetProductCharges(commpos.ProductID, commpos.VariantID, "", 1, commpos.SourceWarehouseID, true, commpos.OrderUnit, "", 0));
				if (resultData.ResultCode != 0) { throw new System.Exception(resultData.ErrorMessage); }

				// The service rows are copied into a new list that carries over the service's
				// RecordCount.
				var charges = new ProductChargesList() { RecordCount = resultData.RecordCount };
				foreach (var VO in resultData.ServiceMessage)
				{
					charges.Add(VO);
				}
				return charges;
			}
			catch (System.Exception ex)
			{
				await _comm.ShowErrorMessage(ex.Message);
				return null;
			}
		}
	}

	public class DatabaseFunctions
	{
		public DatabaseFunctions()
		{
		}

		/// <summary>
		/// This static field is initialised when the class is first used, so an IFileService must
		/// already be registered with DependencyService by then.
		/// </summary>
		public static string DatabasePath = DependencyService.Get<Infrastructure.IFileService>().GetDataFilePath("Databases");
	}

	public class DataTypeFunctions
	{
		public static bool IsNull(object vntValue)
		{
			// Counts as null: a null reference, DBNull, or any object whose type is named "Field"
			// and whose text is empty.
			if (vntValue == null || vntValue is DBNull || (vntValue.GetType().Name == "Field" && vntValue.ToString() == string.Empty))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Versucht nach den Cultures Invariant, App-Kultur, de-DE, en-US und fr-FR zu parsen.
		/// </summary>
		/// <param name="vntValue"></param>
		/// <returns></returns>
		public static bool IsNumeric(object vntValue)
		{
			if (vntValue == null)
			{ return false; }

			// Variable zum speichern des numerischen Werts
			string strNumber = Convert.ToString(vntValue);

			// Liste der zu prüfenden Kulturen
			CultureInfo[] cultures =
			{
				CultureInfo.InvariantCulture,
				jalmerexRES.Culture,
				new CultureInfo("de-DE"),
				new CultureInfo("en-US"),
				new CultureInfo("fr-FR")
				};

			// Alle Kulturen prüfen
			for (int i = 0; i < cultures.Length; i++)
			{
				// NumberStyles.Any also admits currency symbols, group separators and exponents,
				// so "1.234,5" passes under de-DE.
				if (decimal.TryParse(strNumber, NumberStyles.Any, cultures[i], out decimal result))
				{
					return true;
				}
			}
			return false;

		}

		public static string GetHexString(Color color)
		{
			// Each component in the range 0..1 is scaled to 0..255 and truncated. The output is
			// ordered alpha, red, green, blue, so opaque red gives "#FFFF0000".
			int red = (int)((double)color.R * 255);
			int green = (int)((double)color.G * 255);
			int blue = (int)((double)color.B * 255);
			int alpha = (int)((double)color.A * 255);
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);
		}
		public static bool CBool(string value)
		{
			// A null value throws at ToLower. Any other non-empty text counts as true, for example
			// "yes", while "" is false.
			switch (value.ToLower())
			{
				case "false":
				case "off":
				case "0":
					return false;
				case "true":
				case "on":
				case "-1":
					return true;
				default:
					return !string.IsNullOrEmpty(value);
			}

		}
		public static string CStr(object vntValue)
		{
			if ((vntValue == null) || (DBNull.Value.Equals(vntValue)) == true)
				return "";
			else
			{
				string strType = vntValue.GetType().Name;
				string strTypeFullname = vntValue.GetType().FullName;

				if (strType.Equals("Field", StringComparison.OrdinalIgnoreCase))
				{
					return vntValue.ToString();
				}
				else if (strTypeFullname.Equals("System.Decimal", StringComparison.OrdinalIgnoreCase))
				{
					// Going through double "G" drops trailing zeros, so 1.50m gives "1.5". When
					// that produces exponent notation, such as "1E-05" for 0.00001m, the decimal's
					// own "G" form "0.00001" is used instead.
					string output = Convert.ToDouble(vntValue).ToString("G");
					if (output.Contains("E"))
					{
						output = Convert.ToDecimal(vntValue).ToString("G");
					}
					return output;
				}
				else if (strTypeFullname.Equals("System.Guid", StringComparison.OrdinalIgnoreCase))
				{
					return vntValue.ToString();
				}
				else if (Type.GetTypeCode(vntValue.GetType()) == TypeCode.Boolean)
				{
					// Booleans become "-1" and "0", which CBool maps back to true and false.
					if (((bool)vntValue) == true)
					{
						return "-1";
					}
					else
					{
						return "0";
					}
				}
				else
					return Convert.ToString(vntValue);
			}
		}
		public static int CInt(object vntValue)
		{
			if (vntValue != null && (!(IsNull(RuntimeHelpers.GetObjectValue(vntValue))) && !(CStr(RuntimeHelpers.GetObjectValue(vntValue)) == "")))
			{
				// A boolean is turned into "-1" or "0" first, so true gives -1. Text that does not
				// parse as Int32, such as "2.5" or an out-of-range number, yields 0.
				if (Type.GetTypeCode(vntValue.GetType()) == TypeCode.Boolean)
				{
					return CInt(CStr(vntValue));
				}
				else if (Int32.TryParse(CStr(vntValue), out int result) == true)
				{
					return result;
				}
			}
			return 0;
		}
		public static decimal CDec(object vntValue)
		{
			// Parses with invariant separators: "." marks decimals and "," groups thousands.
			return CDec(vntValue, CultureInfo.InvariantCulture);
		}
		public static decimal CDec(object vntValue, CultureInfo cultureInfo)
		{
			// IsNumeric accepts a value that parses under any of several cultures, while the
			// actual parse below uses only cultureInfo.
			if (vntValue != null && !IsNull(vntValue) && IsNumeric(vntValue))
			{
				if (vntValue.GetType().FullName.Equals("System.Decimal", StringComparison.OrdinalIgnoreCase))
				{
					return Convert.ToDecimal(vntValue);
				}
				string input = CStr(vntValue);
				// trim input and remove whitespace in the string
				input = input?.Trim().Replace(" ", "");
				// Prüfung, ob der String (nach einem optionalen führenden Minuszeichen) ziffern, Kommas oder Punkte enthält.
				if (string.IsNullOrEmpty(input) || !(input[0] == '-' ? input.Substring(1) : input).All(c => char.IsDigit(c) || c == '.' || c == ','))
				{
					return 0M;
				}
				// The group separator is removed before parsing, so under invariant culture
				// "1,234.5" becomes 1234.5 and "1,5" becomes 15.
				char decimalSep = cultureInfo.NumberFormat.NumberDecimalSeparator[0];
				char groupSep = cultureInfo.NumberFormat.NumberGroupSeparator[0];
				input = input.Replace(groupSep.ToString(), "");

				// Versuche den String zu parsen
				if (decimal.TryParse(input, NumberStyles.Any, cultureInfo, out decimal result))
				{
					return result;
				}
			}
			return 0M;
		}
		public static DateTime CDate(object vntValue)
		{
			System.DateTime dtTimeDateValue;
			// A failed parse leaves DateTime.MinValue, and parsing follows the current culture.
			_ = DateTime.TryParse(CStr(vntValue), out dtTimeDateValue);
			return dtTimeDateValue;
		}
		public static Single CFloat(object vntValue)
		{
			return (float)CDec(vntValue);
		}
		public static string gsFormatNumber(decimal value)
		{
			return gsFormatNumber(value, 2);
		}
		public static string gsFormatNumber(decimal value, int decimals)
		{
			// A value of -1 means the default of 2 decimals. Formatting uses the app culture, so
			// 1234.5 under a German culture gives "1.234,50".
			if (decimals == -1) { decimals = 2; }
			return value.ToString("N" + decimals.ToString(), jalmerexRES.Culture);
		}
		public static decimal IncrementNumber(object vntValue, int decimals = 0, Boolean decrease = false)
		{
			decimal myValue = CDec(vntValue);
			decimal mmyValue = 1;
			// Only an exact zero stops a decrease, so 0.05 decreased by 0.1 still gives -0.05.
			if (decrease == true && myValue == 0) { return 0; }

			// Decimals of 1 to 4 select steps from 0.1 to 0.0001; any other value steps by 1. For
			// example, ("2.5", 1, true) gives 2.4.
			switch (decimals)
			{
				case 1:
					mmyValue = 0.1m;
					break;
				case 2:
					mmyValue = 0.01m;
					break;
				case 3:
					mmyValue = 0.001m;
					break;
				case 4:
					mmyValue = 0.0001m;
					break;
				default:
					break;
			}

			if (decrease == true)
			{
				return myValue = myValue - mmyValue;
			}
			else
			{
				return myValue = myValue + mmyValue;
			}
		}
		public static double GetRandomNumber(double min, double max, Random random = null)
		{
			if (random == null)
			{
				random = new Random();
			}

			// Returns a value from min up to, but not including, max.
			return (random.NextDouble() * (max - min) + min);
		}
		public static int GetRandomInt(int min, int max, Random random = null)
		{
			if (random == null)
			{
				random = new Random();
			}

			// The upper bound is exclusive, so (1, 6) yields 1 through 5.
			return random.Next(min, max);
		}
	}
}
