/*
 * Device identity and location as strings, with an asynchronous Refresh.
 */
using System.Threading.Tasks;

namespace elleDor.Interfaces
{
	public interface IAppEnvironment
	{
		string DeviceSerial { get; }
		string DeviceModel { get; }
		string OsVersion { get; }
		string OsBuild { get; }
		string Latitude { get; }
		string Longitude { get; }
		Task Refresh();
	}
}
