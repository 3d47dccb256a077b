/*
 * Wraps camera, picture upload and printing actions for an entity record, and reports each outcome
 * to the user through CommonFunctions messages. TakePhoto checks and requests camera and storage
 * permissions before handing the capture to PhotoManager. SendPictures reads the entity's stored
 * photos from PhotoManager, uploads them one by one through the web service client and deletes
 * each local file once its upload succeeds. The Print and PrintLabel pairs share one shape: the
 * short overloads look up the count and form in application properties, then pass them to the full
 * overloads, which build the request and check its ResultCode.
 */
using elleDor.Common;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.UX;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Permission = Plugin.Permissions.Abstractions.Permission;

namespace elleDor.Classes.Tools
{
    /// <summary>
    /// Klasse für Zusatzfunktionen an Documenten
    /// </summary>
    public class MediaFunctions
    {
        /// <summary>
        /// Initialize must finish before the availability flags are read. A device counts as having
        /// a camera only when a camera is present and photo taking is supported.
        /// </summary>
        public async Task<bool> DeviceHasCamera()
        {
            await CrossMedia.Current.Initialize();
            return CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        }
        public async Task TakePhoto(string Entityname, string EntityDataID, string referenceEntityName = "", string referenceEntityDataID = "")
        {
            CommonFunctions oComm = new CommonFunctions();
            try
            {
                await CrossMedia.Current.Initialize();
                CommonFunctions.Vibrate();
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                await this.DeviceHasCamera();
                // If either permission is missing, both are requested together, and the answers
                // replace the earlier statuses for the check below.
                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                    cameraStatus = results[Permission.Camera];
                    storageStatus = results[Permission.Storage];
                }
                // Without a usable camera the method returns silently, with no message.
                if (!await this.DeviceHasCamera()) return;
                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {

                    Plugin.Media.Abstractions.MediaFile photo = await PhotoManager.TakeEntityPhoto(Entityname, EntityDataID, referenceEntityName, referenceEntityDataID);
                    // A null photo ends the method without a message.
                    if (photo == null) return;

                    // The saved-picture text has its $1 filled with the photo's album path through
                    // gsReplace.
                    await oComm.ShowInfoMessage(jalmerexRES.MediaFunctionsPictureSaved.gsReplace("$1", photo.AlbumPath), jalmerexRES.MediaFunctionsSuccess, 500);
                }
                else
                {
                    await oComm.ShowErrorMessage(jalmerexRES.MediaFunctionsNotPossibleTakingPhotos);
                }
            }
            catch (Exception ex)
            {
                await oComm.ShowErrorMessage(jalmerexRES.MediaFunctionsError + ": " + ex.Message);
                // After the error message the exception is rethrown, so callers still see it; the
                // other methods here only show the message.
                throw;
            }
        }
        public async Task SendPictures(IWebServiceClient webservice, Infrastructure.BaseContentPage currentpage, string EntityName, int entityDataID = 0, bool silent = false)
        {
            CommonFunctions oComm = new CommonFunctions();
            // Created before the try so the catch block can test IsShown, even when the failure
            // happens before the real popup is shown.
            Infrastructure.ProgressPopup oProg = new Infrastructure.ProgressPopup();
            try
            {
                List<PhotoFile> lPhoto = PhotoManager.GetEntityPhotos(EntityName, true, entityDataID);
                // With no photos and silent false, the thrown message reaches the catch and is
                // shown as an error. With silent true, the popup opens and closes with nothing
                // sent.
                if (!lPhoto.Any() && !silent)
                {
                    throw new Exception(jalmerexRES.MediaFunctionsNoPicturesForSync);
                }
                int iToDo = lPhoto.Count;
                oProg = new Infrastructure.ProgressPopup
                {
                    Title = jalmerexRES.MediaFunctionsSyncingPictures
                };
                oProg.Show(currentpage);
                foreach (PhotoFile photo in lPhoto)
                {
                    WebServiceRequest request = WebServiceRequest.SetEntityDocument(photo.Name, Convert.ToBase64String(photo.Bytes));
                    ServiceResult<StringResult> result = await webservice.ExecuteRequestForResult<StringResult>(request);
                    // A failed upload stops the loop. Photos already sent have been deleted; the
                    // rest stay on the device for the next call.
                    if (result.ResultCode != 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }
                    iToDo--;
                    oProg.Message = photo.Name;
                    // Fraction of photos done: with 4 photos, after the first upload iToDo is 3
                    // and Progress is (4 - 3) / 4 = 0.25, reaching 1.0 after the last.
                    oProg.Progress = (((lPhoto.Count - iToDo) * 1.0 / lPhoto.Count) * 1.0);
                    // The local file is deleted only after the server returned ResultCode 0 for
                    // it.
                    System.IO.File.Delete(photo.PhotoPath);
                }
                await oProg.Close();
                if (!silent)
                {
                    await oComm.ShowInfoMessage(jalmerexRES.MediaFunctionsSyncingSuccess, jalmerexRES.MediaFunctionsPictureSync, 1000);
                }
            }
            catch (Exception ex)
            {

                // Closes the popup only if it is open, since the error may come before Show.
                if (oProg.IsShown) await oProg.Close();
                await oComm.ShowErrorMessage(ex.Message, jalmerexRES.MediaFunctionsPictureSync, 2000);
            }

            return;
        }

        public async Task Print(IWebServiceClient webservice, string EntityName, int entityDataID, bool download = false)
        {
            // The print count comes from the InfoViewEntry application property. A result of 0 is
            // raised to 1, so at least one copy is requested.
            int printCount = DataTypeFunctions.CInt(CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"));
            if (printCount == 0) { printCount = 1; }
            PrintFormVO printForm = (PrintFormVO)CommonFunctions.GetApplicationCurrentProperty(EntityName + "PrintForms");
            // A missing PrintForms property for the entity ends the call without printing or a
            // message, and so does a FormID of 0.
            if (printForm != null)
            {
                if (printForm.FormID == 0) return;
                await Print(webservice, EntityName, entityDataID, printForm.FormID, printCount, download);
            }
        }
        public async Task Print(IWebServiceClient webservice, string EntityName, int entityDataID, int formID, int printCount = 1, bool download = false)
        {
            CommonFunctions oComm = new CommonFunctions();

            try
            {
                // With download set, the server answers with a DocumentsList whose entries are
                // opened on the device. Otherwise only a plain result code comes back.
                if (download)
                {
                    DocumentFunctions oDoc = new DocumentFunctions(webservice);
                    var request = WebServiceRequest.SetEntityPrint(EntityName, entityDataID, formID, printCount, download);
                    var result = await webservice.ExecuteRequestForResult<DocumentsList>(request);

                    if (result.ResultCode != 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }

                    // Copies the returned entries into a new DocumentsList that keeps the server's
                    // RecordCount.
                    var list = new DocumentsList() { RecordCount = result.RecordCount };
                    foreach (var vo in result.ServiceMessage)
                    {
                        list.Add(vo);
                    }

                    if (list.Count > 0)
                    {
                        foreach (DocumentVO obj in list)
                        {
                            // A document without data stops the loop with an error, and any
                            // document before it has already been opened.
                            if (obj.DocumentData == null)
                            {
                                throw new Exception(jalmerexRES.MediaFunctionsErrorReadingFile);
                            }
                            oDoc.OpenDocument(obj, "ESB");
                        }
                    }
                }
                else
                {
                    var request = WebServiceRequest.SetEntityPrint(EntityName, entityDataID, formID, printCount, download);
                    // A non-zero ResultCode of a plain print raises the server's error message.
                    var result = await webservice.ExecuteRequestForResult<StringResult>(request);
                    if (result.ResultCode != 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }
                }
                // Reached by both branches when no exception occurred. Any failure is shown in the
                // catch and is not rethrown.
                await oComm.ShowInfoMessage(jalmerexRES.MediaFunctionsPrintSuccess, jalmerexRES.MediaFunctionsPrint, 1000);
            }
            catch (Exception ex)
            {
                await oComm.ShowErrorMessage(ex.Message, jalmerexRES.MediaFunctionsPrint, 2000);
            }
        }

        public async Task PrintLabel(IWebServiceClient webservice, string EntityName, int entityDataID, string referenceEntityName = "", int referenceEntityDataID = 0)
        {
            // Reads the count and form like the first Print overload, with two differences: a
            // count of 0 is passed on unchanged, and the form comes from the entity's LabelForms
            // property.
            int printCount = DataTypeFunctions.CInt(CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"));
            EntityLabelVO labelForm = (EntityLabelVO)CommonFunctions.GetApplicationCurrentProperty(EntityName + "LabelForms");
            if (labelForm != null)
            {
                if (labelForm.FormID == 0) return;
                await PrintLabel(webservice, EntityName, entityDataID, labelForm.FormID, referenceEntityName, referenceEntityDataID, printCount);
            }
        }
        public async Task PrintLabel(IWebServiceClient webservice, string EntityName, int entityDataID, int formID, string referenceEntityName = "", int referenceEntityDataID = 0, int printCount = 1)
        {
            CommonFunctions oComm = new CommonFunctions();

            try
            {
                // The reference entity name and ID go with the request; their defaults are an
                // empty string and 0.
                var request = WebServiceRequest.SetEntityLabelPrint(EntityName, entityDataID, formID, referenceEntityName, referenceEntityDataID, printCount);
                // A non-zero result code raises the server's error message.
                var result = await webservice.ExecuteRequestForResult<StringResult>(request);
                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }
                await oComm.ShowInfoMessage(jalmerexRES.MediaFunctionsPrintSuccess, jalmerexRES.PrintLabel, 1000);
            }
            catch (Exception ex)
            {
                await oComm.ShowErrorMessage(ex.Message, jalmerexRES.PrintLabel, 2000);
            }
        }
    }
}
