/*
 * Carries a service interval as a day count plus its display text.
 */
namespace elleDor.Services.VO.Devices
{
	public class DeviceServiceIntervalDayVO : BaseVO
	{
		public int ServiceIntervalDays { get; set; }
		public string ServiceIntervalDesc { get; set; }
	}
}
