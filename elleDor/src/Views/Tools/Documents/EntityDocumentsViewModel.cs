/*
 * Shows the documents attached to one entity, identified by EntityName and EntityDataID, as a
 * paged list that can be searched, sorted, opened and extended by uploading a file. LoadSearchData
 * starts over from page one with an empty list, and LoadMoreData asks for the next page. Both go
 * through LoadData, which appends the server's page to Documents. IsProgressActive is a busy flag
 * shared by every operation, so a load requested while another runs is dropped unless it is
 * forced. After an upload the list is rebuilt from page one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Resources;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Generic;
using elleDor.Interfaces;
using System.IO;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Tools;
using elleDor.Services.Results;

namespace elleDor.Views.Tools.Documents
{
    public class EntityDocumentsViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Backing field for Documents; a fresh search or an upload replaces it through SetValue
        /// instead of clearing it.
        /// </summary>
        private DocumentsList _documents;

        public DocumentsList Documents
        {
            get => _documents;
            set => SetValue(ref _documents, value);
        }

        /// <summary>
        /// The document OpenDocument acts on; while it is null, OpenDocument does nothing.
        /// </summary>
        public DocumentVO _doc { get; set; }
        public int CurrDocumentID { get; set; }

        public string EntityName { get; set; }
        public int EntityDataID { get; set; }

        #endregion

        #region Commands

        public ICommand OpenDocumentCommand { get; }
        public ICommand AddDocumentCommand { get; }

        #endregion

        #region Constructor

        public EntityDocumentsViewModel(IApp app, IPageInteractionContext context, string entityname, int entitydataid) : base(app, context)
        {
            EntityName = entityname;
            EntityDataID = entitydataid;

            this.SearchCommand = new AsyncCommand(LoadSearchData);
            this.OpenDocumentCommand = new AsyncCommand(OpenDocument);
            this.AddDocumentCommand = new AsyncCommand(AddDocument);

            this.Initialize(context.CurrentPage);

            sortTarget = "Documents";

            // Each localized label maps to the sort expression string used for this list.
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.DocumentsSortDesc, "d.DocumentDesc" },
                { jalmerexRES.DocumentsSortCreationDate, "d.CreationDate" },
                { jalmerexRES.DocumentsSortType, "dt.TypeDescription" }
            };
        }

        #endregion

        #region Methods

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Loads only on the first appearance, because LoadData sets loadOnce even after an
            // error or with no connection, so returning to the page does not reload.
            if (loadOnce == false)
                await LoadSearchData();
        }

        public async override Task OnViewModelSortedChanged(string propertyName = null)
        {
            await this.LoadSearchData();
        }

        public async Task LoadData(bool forceReload = false)
        {
            // forceReload lets a caller that has already set IsProgressActive still load, as
            // AddDocument does; every other call made during a running load returns at once.
            if (IsProgressActive && !forceReload) return;
            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected() == true)
                {
                    var result = await WebServiceClient.ExecuteRequestForResult<DocumentsList>(elleDor.Services.WebServiceRequest.GetEntityDocuments(EntityName, EntityDataID, SearchText, currentPage));
                    // A nonzero ResultCode aborts before anything is appended, and the catch below
                    // shows the message.
                    if (result.ResultCode != 0) throw new Exception(result.ErrorMessage);

                    // A list with RecordCount 0 is swapped for one carrying the server's total;
                    // otherwise this page's items are appended after the pages already loaded,
                    // e.g. page 2 after page 1.
                    if (this.Documents.RecordCount == 0)
                        this.Documents = new DocumentsList { RecordCount = result.RecordCount };

                    foreach (var item in result.ServiceMessage)
                    {
                        this.Documents.Add(item);
                    }

                    // Hands SetFilterSortColor the filter and order the server reports as applied.
                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            // Both flags are reset whether the load succeeded, failed or was skipped for lack of a
            // connection.
            loadOnce = true;
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;
            int loaded = Documents.Count;
            currentPage += 1;
            await LoadData(false);
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Documents.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            // Ignored while a load runs, so a search does not discard a list that is still being
            // filled.
            if (IsProgressActive) return;

            currentPage = 1;
            this.Documents = new DocumentsList();

            await this.LoadData(false);
        }

        public async Task OpenDocument()
        {
            if (_doc == null) return;

            IsProgressActive = true;
            var doc = new DocumentFunctions(WebServiceClient);
            await doc.OpenDocument(_doc.DocumentID, "ESB");
            IsProgressActive = false;
        }

        public async Task AddDocument()
        {
            // PickAsync returns null when the picker is cancelled, and then nothing happens.
            var result = await FilePicker.PickAsync();
            if (result != null)
            {
                // The progress text names the picked file, followed by the please-wait text.
                ProgressNotificationText = jalmerexRES.DocumentsDocumentBeingSaved.gsReplace("$1", result.FileName) + " " + jalmerexRES.PleaseWait;
                IsProgressActive = true;
                try
                {
                    if (CommonFunctions.IsInternetConnected() == true)
                    {
                        DocumentFunctions oDoc = new DocumentFunctions(WebServiceClient);
                        var stream = await result.OpenReadAsync();

                        // The whole file is copied into memory so that SaveDocument receives it as
                        // one byte array.
                        using (var memoryStream = new MemoryStream())
                        {
                            stream.CopyTo(memoryStream);

                            // After the upload, the list is loaded again from page one.
                            await oDoc.SaveDocument(EntityName, EntityDataID, "", 0, result.FileName, memoryStream.ToArray());
                            currentPage = 1;
                            Documents = new DocumentsList();
                            // Forced because IsProgressActive was set above, and an unforced call
                            // would return without loading.
                            await LoadData(true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await _CommonFunctions.ShowErrorMessage(ex.Message);
                }
                // LoadData already clears the flag; this line also clears it when there is no
                // connection or the upload throws.
                IsProgressActive = false;
            }
        }

        #endregion
    }
}
