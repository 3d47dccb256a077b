/*
 * Holds one support case with its IDs, texts, address, contact and product details, dates with
 * display text, and state flags. Signature data, image and presence are not stored; each read asks
 * SignatureManager with the key "SupportCases" and CaseID. Load fetches a case by ID through a web
 * service client and returns a separate object, leaving the instance it was called on unchanged.
 */
using System;
using System.Threading.Tasks;
using elleDor.Common;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.Results.Support;


namespace elleDor.Services.VO.Support
{
    /// <summary>
    /// Value object for a support case
    /// </summary>
    public class SupportCaseVO : BaseVO
	{
		public int CaseID { get; set; }
		public int AddressID { get; set; }
		public int ReferenceAddressID { get; set; }
		public int CustomerID { get; set; }
		public int ContactID { get; set; }
		public int ProductID { get; set; }
		public int DeviceID { get; set; }
		public int CaseState { get; set; }
		public int CategoryID1 { get; set; }
		public int CategoryID2 { get; set; }
		public int CategoryID3 { get; set; }
		public int CasePriority { get; set; }
		public int DepartmentID { get; set; }
		public int CaseStateID { get; set; }
		public int InvoiceType { get; set; }

		public string CaseNumber { get; set; }
		public string CaseDesc { get; set; }
		public string Category1 { get; set; }
		public string Category2 { get; set; }
		public string Category3 { get; set; }
		public string Categories { get; set; }
		public string SupportQuestion { get; set; }
		public string SupportReply { get; set; }
		public string PriorityDesc { get; set; }
		public string PriorityColor { get; set; }
		public string DepartmentDesc { get; set; }
		public string UserName { get; set; }
		public string CreatorUser { get; set; }
		public string HandlingUser { get; set; }
		public string SourceDesc { get; set; }
		public string CaseStateDesc { get; set; }
		public string StatusColor { get; set; }
		public string CompletedTextColor { get; set; }
		public string InvoiceTypeDesc { get; set; }
		public string ServiceLevelAgreement { get; set; }
		public string MemoText { get; set; }
		public string CheckedInvoicePositions { get; set; }

		public string ProductNumber { get; set; }
		public string ProductMatchcode { get; set; }
		public string ProductName1 { get; set; }
		public string ProductName2 { get; set; }
		public string SerialNumber { get; set; }
		public string CustomerNumber { get; set; }
		public string AddressNumber { get; set; }
		public string AddressMatchCode { get; set; }
		public string AddressName1 { get; set; }
		public string AddressName2 { get; set; }
		public string AddressStreet1 { get; set; }
        public string AddressStreet2 { get; set; }
        public string AddressPostalCode { get; set; }
		public string AddressCity { get; set; }
		public string AddressLine { get; set; }
		public string AddressPhoneNr { get; set; }
		public String PhoneNr { get; set; }
        public String ReferencePhoneNr { get; set; }
		public string ContactMatchCode { get; set; }
		public string ContactPhoneNr { get; set; }
		public string ContactMobilePhoneNr { get; set; }
		public string ContactEMail { get; set; }
		public string ReferenceAddressNumber { get; set; }
		public string ReferenceAddressMatchCode { get; set; }
		public string ReferenceAddressName1 { get; set; }
		public string ReferenceAddressName2 { get; set; }
		public string ReferenceAddressStreet1 { get; set; }
		public string ReferenceAddressStreet2 { get; set; }
		public string ReferenceAddressPostalCode { get; set; }
		public string ReferenceAddressCity { get; set; }
		public string ReferenceAddressLine { get; set; }

		public decimal AddressMapLat { get; set; }
		public decimal AddressMapLng { get; set; }

		public DateTime CreationDate { get; set; }
		/// <summary>
		/// The four FD texts are computed on each read from their DateTime fields with
		/// gs2FullDateString.
		/// </summary>
		public string CreationDateFD { get { return CreationDate.gs2FullDateString(); } }

		public DateTime ChangeDate { get; set; }
		public string ChangeDateFD { get { return ChangeDate.gs2FullDateString(); } }

		public DateTime DueDate { get; set; }
		public string DueDateFD { get { return DueDate.gs2FullDateString(); } }

		public DateTime CompletedDate { get; set; }
		public string CompletedDateFD { get { return CompletedDate.gs2FullDateString(); } }

		/// <summary>
		/// These three signature members hit SignatureManager on every read and cache nothing; they
		/// depend only on CaseID, so CaseID must be set before reading them.
		/// </summary>
		public string CustomerSignatureData { get { return SignatureManager.GetSignatureData("SupportCases", CaseID, true); } }
		public string CustomerSignatureImage { get { return SignatureManager.GetSignatureImage("SupportCases", CaseID); } }
		public string CustomerSignatureName { get; set; }

		public bool IsActive { get; set; }
		public bool IsPublic { get; set; }
		public bool IsCompleted { get; set; }
		public bool IsObligingness { get; set; }
		public bool ShowOnlyCheckedInvoicePositions { get; set; }
        public bool ShowBookingPrices { get; set; }
        public bool HasCustomerSignature { get { return SignatureManager.HasSignatureData("SupportCases", CaseID); } }
        public bool esbSupportFreeze { get; set; }

        /// <summary>
        /// Returns a new object, not this one, so the caller must use the result. Only caseID is
        /// passed into the request; the other arguments are empty strings and zeros. Any failure
        /// ends in a default SupportCaseVO: a non-success result code throws, and the catch below
        /// turns that, and any other exception, into an empty object.
        /// </summary>
        public async Task<SupportCaseVO> Load(IWebServiceClient WebServiceClient, int caseID)
        {
            try
            {
                var q = WebServiceRequest.GetSupportCases("", "", 0, 0, caseID);
                var r = await WebServiceClient.ExecuteRequestForResult<SupportCaseList>(q);

                if (r.ResultCode != WebServiceResult.Success)
                {
                    throw new Exception(r.ErrorMessage);
                }
                else
                {
                    // The loop returns on its first item, so only the first case in ServiceMessage
                    // is used and any further ones are ignored.
                    foreach (var v in r.ServiceMessage)
                    {
                        return v;
                    }
                }
                // Reached when the result was a success but ServiceMessage held no case, which
                // looks the same to the caller as a failure.
                return new SupportCaseVO();
            }
            catch (Exception)
            {
                return new SupportCaseVO();
            }
        }
    }
}
