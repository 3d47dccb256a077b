/*
 * Links a product to a device service type with the time that service takes, plus product and
 * service-type display text.
 */
namespace elleDor.Services.VO.Devices
{
	public class DeviceServiceProductVO : BaseVO
	{
		public int DeviceServiceProductID { get; set; }

		public int DeviceServiceTypeID { get; set; }
		public int ProductID { get; set; }
		public int ServiceTypeID { get; set; }

		/// <summary>
		/// ServiceTime is decimal, so fractional amounts fit.
		/// </summary>
		public decimal ServiceTime { get; set; }

		public string ServiceTypeDesc { get; set; }
		public string ProductNumber { get; set; }
		public string ProductMatchCode { get; set; }
		public string ProductStateText { get; set; }
		public string Description { get; set; }
		public string MemoText { get; set; }
	}
}
