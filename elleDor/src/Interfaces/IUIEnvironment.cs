/*
 * Asks the platform asynchronously which UI theme it uses.
 */
using System.Threading.Tasks;

namespace elleDor.Interfaces
{
	public interface IUIEnvironment
	{
		Task<UITheme> GetOperatingSystemTheme();
	}
	public enum UITheme
	{
		Light,
		Dark,
		DarkHighContrast,
		LightHighContrast,
		Nature
	}
}
