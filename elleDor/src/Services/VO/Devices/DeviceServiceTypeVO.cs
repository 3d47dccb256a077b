/*
 * Carries a device service type: its ID, default interval in days or other units as set, and
 * description text.
 */
namespace elleDor.Services.VO.Devices
{
	public class DeviceServiceTypeVO : BaseVO
	{

		public int DeviceServiceTypeID { get; set; }

		public int DefaultInterval { get; set; }

		public string ServiceTypeDesc { get; set; }

		public DeviceServiceTypeVO ( )
		{
		}
	}
}
