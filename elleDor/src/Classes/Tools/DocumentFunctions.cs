/*
 * Opens and uploads documents attached to entity records, using a web-service client and a
 * platform file viewer. Documents fetched by id go down through the DocumentVO overload to the
 * byte-array overload, which passes them to the IFileViewer obtained from DependencyService.
 * Saving Base64-encodes the bytes and sends them with SetEntityDocument. The async methods catch
 * their failures and show them to the user instead of throwing, so callers of SaveDocument learn
 * about a failure only from the false result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using Xamarin.Forms;

// ReSharper disable InconsistentNaming

namespace elleDor.Classes.Tools
{
    public class DocumentFunctions
    {
        /// <summary>
        /// Set only in the constructor, so the guards in the async methods pass for every
        /// constructed instance.
        /// </summary>
        private readonly bool _init;

        private readonly IWebServiceClient _wsc;
        public DocumentFunctions(IWebServiceClient webservice)
        {
            _wsc = webservice;
           
            _init = true;
        }


        /// <summary>
        /// directory defaults to "ESB" and is passed to the viewer unchanged.
        /// </summary>
        public void OpenDocument(string FileName, byte[] FileData, string directory  = "ESB")
        {
            DependencyService.Get<IFileViewer>().ShowFile(FileName, FileData, directory);
        }

        public void OpenDocument(DocumentVO doc, string directory = "ESB")
        {
            // DocumentPath serves as the file name for the viewer.
            this.OpenDocument(doc.DocumentPath, doc.DocumentData, directory);
        }

        /// <summary>
        /// Fetches the documents of one entity record and opens each in turn. A non-zero ResultCode
        /// or a document without data becomes an exception, which is shown through ShowErrorMessage
        /// with the caption "Dokumente".
        /// </summary>
        public async Task OpenDocument(int DocumentID, string directory =  "ESB")
        {
            var oComm = new CommonFunctions();
            try
            {
                if (!_init) return;

                var oResult = await _wsc.ExecuteRequestForResult<DocumentsList>(WebServiceRequest.GetEntityDocument(DocumentID));

                if (oResult.ResultCode != 0) throw new System.Exception(oResult.ErrorMessage);

                // Copies the service message into a DocumentsList while keeping the server's
                // RecordCount.
                var olDocs = new DocumentsList { RecordCount = oResult.RecordCount };
                foreach (var oDoc in oResult.ServiceMessage) olDocs.Add(oDoc);

                if (olDocs.Count > 0)
                {
                    foreach (var doc in olDocs)
                    {
                        // Because this check runs per document, documents earlier in the list are
                        // already open when a later one without data stops the loop.
                        if (doc.DocumentData == null) throw new System.Exception("Dateiinformationen konnten nicht gelesen werden!");

                        this.OpenDocument(doc, directory);
                    }
                }
            }
            catch (System.Exception ex)
            {
                await oComm.ShowErrorMessage(ex.Message, "Dokumente", 2000);
            }
        }

        public async Task<bool> SaveDocument(string EntityName, int EntityDataID, string ReferenceEntityName, int ReferenceEntityDataID, string FileName, byte[] data)
        {
            // Base64-encodes the bytes and delegates to the string overload, so both overloads
            // share the same error handling.
            return await this.SaveDocument(EntityName, EntityDataID, ReferenceEntityName, ReferenceEntityDataID, FileName, System.Convert.ToBase64String(data));
        }

        public async Task<bool> SaveDocument(string EntityName, int EntityDataID, string ReferenceEntityName, int ReferenceEntityDataID, string FileName, string base64Data)
        {
            var oComm = new CommonFunctions();
            try
            {
                if (!this._init) return false;

                // A zero ResultCode is the only success signal; the StringResult payload itself is
                // not read.
                var oResult = await _wsc.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetEntityDocument(EntityName, EntityDataID, ReferenceEntityName, ReferenceEntityDataID, FileName, base64Data));

                if (oResult.ResultCode != 0) throw new System.Exception(oResult.ErrorMessage);

                return true;
            }
            catch (System.Exception ex)
            {
                await oComm.ShowErrorMessage(ex.Message);
                return false;
            }
        }
    }
}
