/*
 * App root contract exposing the service container and the settings.
 */
using Infrastructure;

namespace elleDor.Interfaces
{
    public interface IApp
    {
        IContainer Services { get; }
		IAppSettings Settings { get; }		
	}
}
