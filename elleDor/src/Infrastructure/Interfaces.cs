/*
 * Declares service contracts used across the app. They cover a container that registers and
 * returns instances by interface type, device and app identification, a full-screen switch, file
 * locations, and page dialogs and navigation. Also defines a three-state popup result and a hook
 * for tab items being activated.
 */
namespace Infrastructure {
    public interface IContainer {
        /// <summary>
        /// Returns an IContainer, so registrations can be chained.
        /// </summary>
        IContainer ConfigureService<TServiceInterface>(TServiceInterface serviceInstance);
        TServiceInterface GetService<TServiceInterface>();
    }

    public interface IDeviceIdentifier {
        string GetUniqueDeviceIdentfier();
        string GetDeviceModel();
        string GetOsVersion();
        string GetOsBuild();
        string GetSdk();
        string GetAppVersion();
        string GetAppVersionName();
        string GetDeviceName();
    }
    public interface IPlatformSpecific {
        void SetFullScreenMode(bool enabled);
    }

    public interface IFileService {
        /// <summary>
        /// SignatureManager calls this with the Signatures folder name and true, then combines the
        /// returned path with its file names.
        /// </summary>
        string GetPhotosFilePath(string directory, bool isPhoto);
        string GetDataFilePath(string directory);
    }

    public interface IPageInteractionContext {
        System.Threading.Tasks.Task DisplayAlert(string message);
        System.Threading.Tasks.Task DisplayAlert(string title, string message);
        System.Threading.Tasks.Task DisplayAlert(string title, string message, string cancel);
        /// <summary>
        /// Only this overload and the confirmation alert return the user's choice as a bool.
        /// </summary>
        System.Threading.Tasks.Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        System.Threading.Tasks.Task<bool> DisplayConfirmationAlert(string message);
        System.Threading.Tasks.Task<string> DisplayActionSheet(string title, string cancel,
                string destruction, params string[] buttons);

        /// <summary>
        /// Unlike DisplayActionSheet, returns nothing and takes item objects instead of button
        /// strings.
        /// </summary>
        void DisplayActionSheetItems(string title, CancelActionSheetItem cancel,
            DestructionActionSheetItem destuction, params ActionSheetItem[] buttons);

        Xamarin.Forms.INavigation Navigation { get; }

        BaseContentPage CurrentPage { get; }
    }


    public enum PopupResult { None, Cancel, OK }

    public interface ITabItemContext {
        void OnActivated();
    }

}
