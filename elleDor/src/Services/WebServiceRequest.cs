/*
 * Builds the XML parameter fragments that a mobile client sends to a SOAP-style service, and
 * carries each one as a WebServiceRequest together with the SOAP method and the service method it
 * targets. Each static factory joins element strings into a fragment and passes it, with a SOAP
 * method name and a service method name, to the constructor. The SOAP method is the GET or SET
 * constant, or a literal for the connection checks. The fragment can hold search text, paging,
 * Clause filters made of Field entries, or a ProcessType with a record ID and payload. The
 * constructor only stores the fragment, so BuildWithEnvironment must run before ServiceParams is
 * read. It wraps the fragment in a ServiceParams root together with a fixed page size and the
 * device and location values of an IAppEnvironment.
 */
using System;
using System.Security;
using elleDor.Classes.Tools;
using elleDor.Enums;
using elleDor.Interfaces;

namespace elleDor.Services
{
    /// <summary>
    /// Request descriptor created through the static factories. SoapMethod, ServiceMethod and
    /// BookingUser are fixed when the object is built. ServiceParams stays null until
    /// BuildWithEnvironment fills it.
    /// </summary>
    public class WebServiceRequest
    {
        #region Devices
        /// <summary>
        /// Looks up one device by ID: a Clause holding a single DeviceID equality Field, plus a
        /// ReturnValue of *.
        /// </summary>
        public static WebServiceRequest GetDevice(int deviceID)
        {
            // Each Field names a column, its DataType, an Operator and a Value; for deviceID 12
            // the Value element reads <Value>12</Value>, since the int is concatenated as its
            // decimal text.
            var parameters = "<Clause>" +
                             "<Field><Name>DeviceID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + deviceID + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Devices", parameters);
        }

        /// <summary>
        /// Paged device search that can be scoped to another entity through ReferenceEntity and
        /// ReferenceEntityID; ReturnValue is sent empty here, unlike the single-device lookup.
        /// </summary>
        public static WebServiceRequest GetDevices(string searchValue, int currentPage, string refEntity, int refEntityID)
        {
            // The search text goes through XmlText, so "A&B" becomes "A&amp;B" and null becomes an
            // empty element; refEntity, by contrast, is inserted as given.
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReferenceEntity>" + refEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityID>" + refEntityID + "</ReferenceEntityID>" +
                             "<ReturnValue></ReturnValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "Devices", parameters);
        }

        /// <summary>
        /// Queries DeviceService for one device; deviceID is sent twice, once as RecordID and once
        /// as the Value of a DeviceID equality Field in the Clause.
        /// </summary>
        public static WebServiceRequest GetDeviceService(int deviceID, string searchValue, int deviceServiceID = 0, string refEntity = "", int refEntityID = 0)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordID>" + deviceID + "</RecordID>" +
                             "<ReferenceEntity>" + refEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityID>" + refEntityID + "</ReferenceEntityID>" +
                             "<Clause>" +
                             "<Field><Name>DeviceID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + deviceID + "</Value></Field>" +
                             "</Clause>";

            return new WebServiceRequest(GET, "DeviceService", parameters);
        }

        /// <summary>
        /// No filter is needed, so the fragment is empty and after BuildWithEnvironment only the
        /// environment elements are sent.
        /// </summary>
        public static WebServiceRequest GetDeviceServiceTypes()
        {
            return new WebServiceRequest(GET, "DeviceServiceTypes", "");
        }

        /// <summary>
        /// Lists the products of one device service type through a DeviceServiceTypeID equality
        /// Field, asking for ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetDeviceServiceProducts(int deviceServiceTypeID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>DeviceServiceTypeID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + deviceServiceTypeID + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "DeviceServiceProducts", parameters);
        }

        /// <summary>
        /// Fetches the interval-day choices with an empty fragment, like the service-type list
        /// above.
        /// </summary>
        public static WebServiceRequest GetDeviceServiceIntervalDays()
        {
            return new WebServiceRequest(GET, "DeviceServiceIntervalDays", "");
        }

        /// <summary>
        /// Stores a memo on a device through DeviceProcess with ProcessType MemoText; the message
        /// is placed as given inside a CDATA section.
        /// </summary>
        public static WebServiceRequest SetDeviceMemoText(int deviceID, string message)
        {
            var parameters = "<ProcessType>MemoText</ProcessType>" +
                             "<RecordID>" + deviceID + "</RecordID>" +
                             "<MemoText><![CDATA[" + message + "]]></MemoText>";

            return new WebServiceRequest(SET, "DeviceProcess", parameters);
        }

        /// <summary>
        /// Saves a device service through DeviceProcess; data is inserted into ProcessData as
        /// given, so the caller supplies it already in the form the service expects.
        /// </summary>
        public static WebServiceRequest SetDeviceService(int deviceID, string data)
        {
            var parameters = "<ProcessType>SaveDeviceService</ProcessType>" +
                             "<RecordID>" + deviceID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "DeviceProcess", parameters);
        }
        #endregion

        #region Support cases
        /// <summary>
        /// Paged support case search; caseID defaults to 0, and the CaseID element is sent with 0
        /// in that case rather than being left out.
        /// </summary>
        public static WebServiceRequest GetSupportCases(string searchValue, string refEntity, int refEntityID, int currentPage, int caseID = 0)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReferenceEntity>" + refEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityID>" + refEntityID + "</ReferenceEntityID>" +
                             "<CaseID>" + caseID + "</CaseID>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "SupportCases", parameters);
        }

        /// <summary>
        /// Loads one support case by its CaseID element with an empty SearchValue and a ReturnValue
        /// of *, using the same service method as the list search.
        /// </summary>
        public static WebServiceRequest GetSupportCase(int caseID)
        {
            var parameters = "<CaseID>" + caseID + "</CaseID>" +
                             "<SearchValue></SearchValue><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "SupportCases", parameters);
        }

        /// <summary>
        /// Reads the bookings of one case; the ProcessType element is included even on this GET
        /// request.
        /// </summary>
        public static WebServiceRequest GetSupportCaseBookings(int caseID)
        {
            var parameters = "<ProcessType>SupportCaseBookingsProcess</ProcessType>" +
                             "<Clause>" +
                             "<Field><Name>CaseID</Name><DataType>int</DataType><Operator>in</Operator><Value>ISNULL(" + caseID + ",-1),-1</Value></Field>" +
                             "</Clause>";

            return new WebServiceRequest(GET, "SupportCaseBookingsProcess", parameters);
        }

        /// <summary>
        /// Fetches the support case states with an empty fragment.
        /// </summary>
        public static WebServiceRequest GetSupportCaseStates()
        {
            return new WebServiceRequest(GET, "SupportCaseStates", "");
        }

        /// <summary>
        /// Fetches the support departments with an empty fragment.
        /// </summary>
        public static WebServiceRequest GetSupportDepartments()
        {
            return new WebServiceRequest(GET, "SupportDepartments", "");
        }

        /// <summary>
        /// Lists the users of one department through a DepartmentID equality Field.
        /// </summary>
        public static WebServiceRequest GetSupportDepartmentUsers(int departmentID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>DepartmentID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + departmentID + "</Value></Field>" +
                             "</Clause>";

            return new WebServiceRequest(GET, "SupportDepartmentUsers", parameters);
        }

        /// <summary>
        /// Saves bookings of a case. The bool arguments are concatenated, so CreateOrder and
        /// SendMail carry "True" or "False", while bookedOrderID is sent as its decimal text.
        /// </summary>
        public static WebServiceRequest SetSupportCaseBookings(int caseID, string data, bool createOrder, bool sendMail, int bookedOrderID)
        {
            var parameters = "<ProcessType>SupportCaseBookingsProcess</ProcessType>" +
                             "<RecordID>" + caseID + "</RecordID>" +
                             "<CreateOrder>" + createOrder + "</CreateOrder>" +
                             "<BookedOrderID>" + bookedOrderID + "</BookedOrderID>" +
                             "<SendMail>" + sendMail + "</SendMail>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "SupportCaseBookingsProcess", parameters);
        }

        /// <summary>
        /// Saves a support case through SupportCaseProcess, with data inserted into ProcessData as
        /// given.
        /// </summary>
        public static WebServiceRequest SetSupportCase(int caseID, string data)
        {
            var parameters = "<ProcessType>SupportCaseProcess</ProcessType>" +
                             "<RecordID>" + caseID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "SupportCaseProcess", parameters);
        }

        /// <summary>
        /// Sends ProcessType TakeOnMe for one case; apart from the record ID no user is named in
        /// the fragment.
        /// </summary>
        public static WebServiceRequest SetSupportCaseToMe(int caseID)
        {
            var parameters = "<ProcessType>TakeOnMe</ProcessType>" +
                             "<RecordID>" + caseID + "</RecordID>";

            return new WebServiceRequest(SET, "SupportCaseProcess", parameters);
        }

        /// <summary>
        /// Stores a memo on a support case with the message placed as given inside a CDATA section,
        /// through the same SupportCaseProcess method as saving and taking over.
        /// </summary>
        public static WebServiceRequest SetSupportCaseMemoText(int caseID, string message)
        {
            var parameters = "<ProcessType>MemoText</ProcessType>" +
                             "<RecordID>" + caseID + "</RecordID>" +
                             "<MemoText><![CDATA[" + message + "]]></MemoText>";

            return new WebServiceRequest(SET, "SupportCaseProcess", parameters);
        }
        #endregion

        #region Projects
        /// <summary>
        /// Paged project search scoped by reference entity; the escaped search text and an empty
        /// ReturnValue follow the device list layout.
        /// </summary>
        public static WebServiceRequest GetProjects(string searchValue, string refEntity, int refEntityID, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReferenceEntity>" + refEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityID>" + refEntityID + "</ReferenceEntityID>" +
                             "<ReturnValue></ReturnValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "Projects", parameters);
        }

        /// <summary>
        /// Loads one project through a ProjectID equality Field, followed by an empty SearchValue
        /// and a ReturnValue of *.
        /// </summary>
        public static WebServiceRequest GetProject(int projectID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>ProjectID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + projectID + "</Value></Field>" +
                             "</Clause><SearchValue></SearchValue><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Projects", parameters);
        }

        /// <summary>
        /// Lists the activities of one project. The Field uses the in operator with a single ID as
        /// its value, for example &lt;Value&gt;7&lt;/Value&gt; for projectID 7.
        /// </summary>
        public static WebServiceRequest GetProjectActivities(string searchValue, int projectID)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<Clause>" +
                             "<Field><Name>ProjectID</Name><DataType>int</DataType><Operator>in</Operator><Value>" + projectID + "</Value></Field>" +
                             "</Clause>";

            return new WebServiceRequest(GET, "ProjectActivities", parameters);
        }

        /// <summary>
        /// Sends TakeOnMe for a project through ProjectsProcess, mirroring the support case
        /// version.
        /// </summary>
        public static WebServiceRequest SetProjectToMe(int projectID)
        {
            var parameters = "<ProcessType>TakeOnMe</ProcessType>" +
                             "<RecordID>" + projectID + "</RecordID>";

            return new WebServiceRequest(SET, "ProjectsProcess", parameters);
        }

        /// <summary>
        /// Marks a project activity as completed or not; Completed carries "True" or "False" from
        /// bool concatenation.
        /// </summary>
        public static WebServiceRequest SetProjectActivityCompleted(int projectActivityID, bool isCompleted)
        {
            var parameters = "<ProcessType>ActivityCompleted</ProcessType>" +
                             "<RecordID>" + projectActivityID + "</RecordID>" +
                             "<Completed>" + isCompleted + "</Completed>";

            return new WebServiceRequest(SET, "ProjectsProcess", parameters);
        }

        /// <summary>
        /// Creates a support case from a project activity. The activity ID goes in RecordID and the
        /// case data in ProcessData as given.
        /// </summary>
        public static WebServiceRequest SetCreateProjectActivitySupportCase(int activityID, string data)
        {
            var parameters = "<ProcessType>CreateActivitySupportCase</ProcessType>" +
                             "<RecordID>" + activityID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "ProjectsProcess", parameters);
        }
        #endregion

        #region Commissioning
        /// <summary>
        /// Loads one commissioning order by a CommissioningOrderID element rather than a Clause,
        /// asking for ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetCommissioningOrder(int commissioningOrderID)
        {
            var parameters = "<CommissioningOrderID>" + commissioningOrderID + "</CommissioningOrderID><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "CommissioningOrders", parameters);
        }

        /// <summary>
        /// Paged commissioning order search with escaped search text and ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetCommissioningOrders(string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "CommissioningOrders", parameters);
        }

        /// <summary>
        /// Loads one commissioning order position through a CommissioningOrderPosID equality Field.
        /// </summary>
        public static WebServiceRequest GetCommissioningOrderPos(int commorderposid)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>CommissioningOrderPosID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + commorderposid + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "CommissioningOrderPos", parameters);
        }

        /// <summary>
        /// Paged positions of one order. commorderid is a string placed as given in the Value of a
        /// Field typed int, so it is expected to hold digits.
        /// </summary>
        public static WebServiceRequest GetCommissioningOrderPositions(string commorderid, string searchValue, int currentPage)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>CommissioningOrderID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + commorderid + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "CommissioningOrderPos", parameters);
        }

        /// <summary>
        /// Creates a commissioning order. The option name goes in CommissioningOrderOption and its
        /// ID in CommissioningOptionID.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderCreate(string commOption, int commOptionID)
        {
            var parameters = "<ProcessType>CommissioningOrderCreate</ProcessType>" +
                             "<CommissioningOrderOption>" + commOption + "</CommissioningOrderOption>" +
                             "<CommissioningOptionID>" + commOptionID + "</CommissioningOptionID>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Closes an order, identified by a CommissioningOrderID element instead of RecordID.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderClose(int commissioningOrderID)
        {
            var parameters = "<ProcessType>CommissioningOrderClose</ProcessType>" +
                             "<CommissioningOrderID>" + commissioningOrderID + "</CommissioningOrderID>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Sets an order's priority; both values are ints sent as decimal text.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPriority(int commissioningOrderID, int priority)
        {
            var parameters = "<ProcessType>CommissioningOrderPriority</ProcessType>" +
                             "<Priority>" + priority + "</Priority>" +
                             "<CommissioningOrderID>" + commissioningOrderID + "</CommissioningOrderID>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Saves a single field of a position: SaveField names the field and ProcessData holds its
        /// new value, both inserted as given.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPos(int commorderposid, string saveField, string data)
        {
            var parameters = "<ProcessType>OrderPosSave</ProcessType>" +
                             "<RecordID>" + commorderposid + "</RecordID>" +
                             "<SaveField>" + saveField + "</SaveField>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Confirms a position as commissioned through ProcessType OrderPosProcess, with data as
        /// given in ProcessData.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPosCommissioned(int commorderposid, string data)
        {
            var parameters = "<ProcessType>OrderPosProcess</ProcessType>" +
                             "<RecordID>" + commorderposid + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Assigns a warehouse to a position with the same OrderPosProcess type. The warehouse ID
        /// passes through CStr and the targetwarehouse flag through CInt before insertion.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPosWarehouse(string commorderposid, int warehouseid, bool targetwarehouse)
        {
            var parameters = "<ProcessType>OrderPosProcess</ProcessType>" +
                             "<RecordID>" + commorderposid + "</RecordID>" +
                             "<WarehouseID>" + warehouseid.CStr() + "</WarehouseID>" +
                             "<TargetWarehouse>" + targetwarehouse.CInt() + "</TargetWarehouse>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Splits a position: splitType and splitCount are both passed through CInt before they are
        /// written to SplitType and SplitQuantity.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPosSplit(int commorderposid, int splitCount, int splitType)
        {
            var parameters = "<ProcessType>OrderPosSplit</ProcessType>" +
                             "<RecordID>" + commorderposid + "</RecordID>" +
                             "<SplitType>" + splitType.CInt() + "</SplitType>" +
                             "<SplitQuantity>" + splitCount.CInt() + "</SplitQuantity>";
            
            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Replaces the product of a commissioning order with OrderPosSave. SaveField is fixed to
        /// ProductID, ProcessData carries the new product ID, and the variant goes in VariantID.
        /// The order is identified by CommissioningOrderID, not RecordID.
        /// </summary>
        public static WebServiceRequest SetCommissioningPosNewProduct(int commissioningOrderID, int newProductID, int newProductVariantID)
        {
            var parameters = "<ProcessType>OrderPosSave</ProcessType>" +
                             "<CommissioningOrderID>" + commissioningOrderID + "</CommissioningOrderID>" +
                             "<SaveField>ProductID</SaveField>" +
                             "<ProcessData>" + newProductID +"</ProcessData>" +
                             "<VariantID>" + newProductVariantID + "</VariantID>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Asks the service to print an order; the string ID is placed in RecordID as given.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPrint(string commorderid)
        {
            var parameters = "<ProcessType>OrderPrint</ProcessType>" +
                             "<RecordID>" + commorderid + "</RecordID>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Requests the reference print of an order, built the same way as the plain order print.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderReferencePrint(string commorderid)
        {
            var parameters = "<ProcessType>ReferenceOrderPrint</ProcessType>" +
                             "<RecordID>" + commorderid + "</RecordID>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Stores an order memo. The empty BinaryData, MimeType and FileName elements keep the
        /// layout the service's other document-capable process types use.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderMemoText(string commorderid, string message)
        {
            var parameters = "<ProcessType>OrderMemoText</ProcessType>" +
                             "<RecordID>" + commorderid + "</RecordID>" +
                             "<BinaryData></BinaryData>" +
                             "<MimeType></MimeType>" +
                             "<FileName></FileName>" +
                             "<MemoText><![CDATA[" + message + "]]></MemoText>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }

        /// <summary>
        /// Stores a position memo under ProcessType OrderPosProcess rather than a dedicated memo
        /// type, with the same empty file elements as the order memo.
        /// </summary>
        public static WebServiceRequest SetCommissioningOrderPosMemoText(string commposid, string message)
        {
            var parameters = "<ProcessType>OrderPosProcess</ProcessType>" +
                             "<RecordID>" + commposid + "</RecordID>" +
                             "<BinaryData></BinaryData>" +
                             "<MimeType></MimeType>" +
                             "<FileName></FileName>" +
                             "<MemoText><![CDATA[" + message + "]]></MemoText>";

            return new WebServiceRequest(SET, "CommissioningOrderProcess", parameters);
        }
        #endregion

        #region QA orders
        /// <summary>
        /// Paged QA order search with escaped search text.
        /// </summary>
        public static WebServiceRequest GetQAOrders(string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "QAOrders", parameters);
        }

        /// <summary>
        /// Loads one QA order. The string ID is placed in an int-typed QAOrderID Field as given.
        /// </summary>
        public static WebServiceRequest GetQAOrder(string qaorderid)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>QAOrderID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + qaorderid + "</Value></Field>" +
                             "</Clause><SearchValue></SearchValue><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "QAOrders", parameters);
        }
        #endregion

        #region inventory
        /// <summary>
        /// Paged inventory search with escaped search text and ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetInventories(string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Inventories", parameters);
        }

        /// <summary>
        /// Loads one inventory through an InventoryID equality Field.
        /// </summary>
        public static WebServiceRequest GetInventory(int inventoryID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>InventoryID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + inventoryID + "</Value></Field>" +
                             "</Clause><SearchValue></SearchValue><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Inventories", parameters);
        }

        /// <summary>
        /// Paged positions of one inventory, filtered by InventoryID and the escaped search text.
        /// </summary>
        public static WebServiceRequest GetInventoryPos(int inventoryID, string searchValue, int currentPage)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>InventoryID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + inventoryID + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "InventoryPos", parameters);
        }

        /// <summary>
        /// Records a counted balance for an inventory position. balanceCount passes through CStr
        /// and resetCount through CInt. The variant and serial number selections are inserted as
        /// given, as already-formatted strings.
        /// </summary>
        public static WebServiceRequest SetInventoryPosBalanceCount(int posID, decimal balanceCount, bool resetCount, string selectedVariants, string selectedSerialNumbers)
        {
            var parameters = "<ProcessType>InventoryPosProcess</ProcessType>" +
                             "<RecordID>" + posID + "</RecordID>" +
                             "<BalanceCount>" + balanceCount.CStr() + "</BalanceCount>" +
                             "<SelectedVariants>" + selectedVariants + "</SelectedVariants>" +
                             "<SelectedSerialNumbers>" + selectedSerialNumbers + "</SelectedSerialNumbers>" +
                             "<ResetCount>" + resetCount.CInt() + "</ResetCount>";

            return new WebServiceRequest(SET, "InventoryPos", parameters);
        }

        /// <summary>
        /// Opens a new inventory. recordID and inventoryOpenType are sent as ints.
        /// </summary>
        public static WebServiceRequest SetInventoryCreate(int recordID, int inventoryOpenType)
        {
            var parameters = "<ProcessType>InventoryCreate</ProcessType>" +
                             "<RecordID>" + recordID + "</RecordID>" +
                             "<InventoryOpenType>" + inventoryOpenType + "</InventoryOpenType>";

            return new WebServiceRequest(SET, "Inventories", parameters);
        }

        /// <summary>
        /// Cancels an inventory through the Inventories method.
        /// </summary>
        public static WebServiceRequest SetInventoryCancel(int inventoryID)
        {
            var parameters = "<ProcessType>InventoryCancel</ProcessType>" +
                             "<RecordID>" + inventoryID + "</RecordID>";

            return new WebServiceRequest(SET, "Inventories", parameters);
        }

        /// <summary>
        /// Closes an inventory, built like the cancel request apart from the ProcessType.
        /// </summary>
        public static WebServiceRequest SetInventoryClose(int inventoryID)
        {
            var parameters = "<ProcessType>InventoryClose</ProcessType>" +
                             "<RecordID>" + inventoryID + "</RecordID>";

            return new WebServiceRequest(SET, "Inventories", parameters);
        }

        /// <summary>
        /// Adds a product to an inventory; the product ID goes in its own ProductID element next to
        /// RecordID.
        /// </summary>
        public static WebServiceRequest SetInventoryAddProduct(int inventoryID, int productID)
        {
            var parameters = "<ProcessType>InventoryAddProduct</ProcessType>" +
                             "<RecordID>" + inventoryID + "</RecordID>" +
                             "<ProductID>" + productID + "</ProductID>";

            return new WebServiceRequest(SET, "Inventories", parameters);
        }

        /// <summary>
        /// Sets a named option on an inventory. The option string is inserted as given.
        /// </summary>
        public static WebServiceRequest SetInventoryOption(int inventoryID, string option)
        {
            var parameters = "<ProcessType>InventorySetOption</ProcessType>" +
                             "<RecordID>" + inventoryID + "</RecordID>" +
                             "<Option>" + option + "</Option>";

            return new WebServiceRequest(SET, "Inventories", parameters);
        }
        #endregion

        #region stocksession
        /// <summary>
        /// Has no arguments, so the fragment is a compile-time constant: a SpecialClause value
        /// instead of a Clause or search.
        /// </summary>
        public static WebServiceRequest GetUserDailyStockSession()
        {
            const string parameters = "<SpecialClause>GetUserDailySession</SpecialClause>" +
                                      "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "StockSessions", parameters);
        }

        /// <summary>
        /// Paged stock session search with escaped search text.
        /// </summary>
        public static WebServiceRequest GetStockSessions(string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "StockSessions", parameters);
        }

        /// <summary>
        /// Loads one stock session. The Field is named SessionID, not StockSessionID.
        /// </summary>
        public static WebServiceRequest GetStockSession(int stockSessionID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>SessionID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + stockSessionID + "</Value></Field>" +
                             "</Clause><SearchValue></SearchValue><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "StockSessions", parameters);
        }

        /// <summary>
        /// Paged positions of one stock session, filtered through the same SessionID Field name.
        /// </summary>
        public static WebServiceRequest GetStockSessionPos(int stockSessionID, string searchValue, int currentPage)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>SessionID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + stockSessionID + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "StockSessionPos", parameters);
        }

        /// <summary>
        /// Creates a stock session. The description is wrapped as given in CDATA, while the option
        /// and warehouse ID are plain elements.
        /// </summary>
        public static WebServiceRequest SetStockSessionCreate(string stockSessionDesc, string sessionOption, int sessionWarehouseID)
        {
            var parameters = "<ProcessType>StockSessionCreate</ProcessType>" +
                             "<StockSessionDesc><![CDATA[" + stockSessionDesc + "]]></StockSessionDesc>" +
                             "<StockSessionOption>" + sessionOption + "</StockSessionOption>" +
                             "<SessionWarehouseID>" + sessionWarehouseID + "</SessionWarehouseID>";

            return new WebServiceRequest(SET, "StockSessions", parameters);
        }

        /// <summary>
        /// Saves a stock session identified by RecordID.
        /// </summary>
        public static WebServiceRequest SetSaveStockSession(int stockSessionID)
        {
            var parameters = "<ProcessType>StockSessionSave</ProcessType>" +
                             "<RecordID>" + stockSessionID + "</RecordID>";

            return new WebServiceRequest(SET, "StockSessions", parameters);
        }

        /// <summary>
        /// Deletes a stock session through the StockSessions method.
        /// </summary>
        public static WebServiceRequest SetDeleteStockSession(int stockSessionID)
        {
            var parameters = "<ProcessType>StockSessionDelete</ProcessType>" +
                             "<RecordID>" + stockSessionID + "</RecordID>";

            return new WebServiceRequest(SET, "StockSessions", parameters);
        }

        /// <summary>
        /// Deletes a single session position through the StockSessionPos method.
        /// </summary>
        public static WebServiceRequest SetDeleteStockSessionPos(int stockPosID)
        {
            var parameters = "<ProcessType>StockSessionPosDelete</ProcessType>" +
                             "<RecordID>" + stockPosID + "</RecordID>";

            return new WebServiceRequest(SET, "StockSessionPos", parameters);
        }

        /// <summary>
        /// Saves a session position. DoProcess carries "True" or "False" and data goes in
        /// ProcessData as given.
        /// </summary>
        public static WebServiceRequest SetProcessStockSessionPos(int stockPosID, string data, bool doProcess)
        {
            var parameters = "<ProcessType>StockSessionPosSave</ProcessType>" +
                             "<RecordID>" + stockPosID + "</RecordID>" +
                             "<DoProcess>" + doProcess + "</DoProcess>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "StockSessionPos", parameters);
        }
        #endregion

        #region salesorder
        /// <summary>
        /// Loads one sales order by a SalesOrderID element with ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetSalesOrder(int salesOrderID)
        {
            var parameters = "<SalesOrderID>" + salesOrderID + "</SalesOrderID>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "SalesOrders", parameters);
        }

        /// <summary>
        /// Paged sales order search scoped by reference entity; unlike the device and project
        /// lists, it asks for ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetSalesOrders(string searchValue, int currentPage, string refEntity, int refEntityID)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReferenceEntity>" + refEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityID>" + refEntityID + "</ReferenceEntityID>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "SalesOrders", parameters);
        }

        /// <summary>
        /// Paged positions of one sales order, keyed by a SalesOrderID element instead of a Clause.
        /// </summary>
        public static WebServiceRequest GetSalesOrderPositions(int salesOrderID, string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<SalesOrderID>" + salesOrderID + "</SalesOrderID>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "SalesOrderPos", parameters);
        }

        /// <summary>
        /// Lists sales order types. orderTypeIn is sent as an int in the OrderType element.
        /// </summary>
        public static WebServiceRequest GetSalesOrderTypes(int orderTypeIn)
        {
            var parameters = "<OrderType>" + orderTypeIn + "</OrderType><ReturnValue>*</ReturnValue>";
            return new WebServiceRequest(GET, "SalesOrderTypes", parameters);
        }

        /// <summary>
        /// Saves a sales order with ProcessType SalesOrderSave.
        /// </summary>
        public static WebServiceRequest SetSalesOrder(int salesOrderID, string data)
        {
            var parameters = "<ProcessType>SalesOrderSave</ProcessType>" +
                             "<RecordID>" + salesOrderID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "SalesOrderProcess", parameters);
        }

        /// <summary>
        /// Runs SalesOrderProcess on an order; it differs from the save only in ProcessType.
        /// </summary>
        public static WebServiceRequest SetSalesOrderProcess(int salesOrderID, string data)
        {
            var parameters = "<ProcessType>SalesOrderProcess</ProcessType>" +
                             "<RecordID>" + salesOrderID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "SalesOrderProcess", parameters);
        }

        /// <summary>
        /// Converts an order into another order type. The target type goes in OrderType.
        /// </summary>
        public static WebServiceRequest SetSalesOrderTransform(int salesOrderID, int orderType)
        {
            var parameters = "<ProcessType>SalesOrderTransform</ProcessType>" +
                             "<RecordID>" + salesOrderID + "</RecordID>" +
                             "<OrderType>" + orderType + "</OrderType>";

            return new WebServiceRequest(SET, "SalesOrderProcess", parameters);
        }

        /// <summary>
        /// Confirms a position: RecordID carries the order, SalesOrderPosID the position, and data
        /// goes in ProcessData as given.
        /// </summary>
        public static WebServiceRequest SetSalesOrderPos(int salesOrderID, int salesOrderPosID, string data)
        {
            var parameters = "<ProcessType>SalesOrderPosConfirm</ProcessType>" +
                             "<RecordID>" + salesOrderID + "</RecordID>" +
                             "<SalesOrderPosID>" + salesOrderPosID + "</SalesOrderPosID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "SalesOrderPosProcess", parameters);
        }

        /// <summary>
        /// Sends ReleaseLocks for a sales order.
        /// </summary>
        public static WebServiceRequest SetSalesOrderReleaseLocks(int salesOrderID)
        {
            var parameters = "<ProcessType>ReleaseLocks</ProcessType>" +
                             "<RecordID>" + salesOrderID + "</RecordID>";

            return new WebServiceRequest(SET, "SalesOrderProcess", parameters);
        }
        #endregion

        #region purchaseorder
        /// <summary>
        /// Purchase order counterpart of GetSalesOrder, keyed by a PurchaseOrderID element.
        /// </summary>
        public static WebServiceRequest GetPurchaseOrder(int PurchaseOrderID)
        {
            var parameters = "<PurchaseOrderID>" + PurchaseOrderID + "</PurchaseOrderID>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "PurchaseOrders", parameters);
        }

        /// <summary>
        /// Paged purchase order search laid out like the sales order search.
        /// </summary>
        public static WebServiceRequest GetPurchaseOrders(string searchValue, int currentPage, string refEntity, int refEntityID)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReferenceEntity>" + refEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityID>" + refEntityID + "</ReferenceEntityID>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "PurchaseOrders", parameters);
        }

        /// <summary>
        /// Paged positions of one purchase order, keyed by a PurchaseOrderID element.
        /// </summary>
        public static WebServiceRequest GetPurchaseOrderPositions(int PurchaseOrderID, string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<PurchaseOrderID>" + PurchaseOrderID + "</PurchaseOrderID>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "PurchaseOrderPos", parameters);
        }

        /// <summary>
        /// Lists purchase order types through the OrderType element.
        /// </summary>
        public static WebServiceRequest GetPurchaseOrderTypes(int orderTypeIn)
        {
            var parameters = "<OrderType>" + orderTypeIn + "</OrderType><ReturnValue>*</ReturnValue>";
            return new WebServiceRequest(GET, "PurchaseOrderTypes", parameters);
        }

        /// <summary>
        /// Saves a purchase order with ProcessType PurchaseOrderSave.
        /// </summary>
        public static WebServiceRequest SetPurchaseOrder(int purchaseOrderID, string data)
        {
            var parameters = "<ProcessType>PurchaseOrderSave</ProcessType>" +
                             "<RecordID>" + purchaseOrderID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "PurchaseOrderProcess", parameters);
        }

        /// <summary>
        /// Runs PurchaseOrderProcess on a purchase order with data as given.
        /// </summary>
        public static WebServiceRequest SetPurchaseOrderProcess(int PurchaseOrderID, string data)
        {
            var parameters = "<ProcessType>PurchaseOrderProcess</ProcessType>" +
                             "<RecordID>" + PurchaseOrderID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "PurchaseOrderProcess", parameters);
        }

        /// <summary>
        /// Converts a purchase order into the given order type.
        /// </summary>
        public static WebServiceRequest SetPurchaseOrderTransform(int PurchaseOrderID, int orderType)
        {
            var parameters = "<ProcessType>PurchaseOrderTransform</ProcessType>" +
                             "<RecordID>" + PurchaseOrderID + "</RecordID>" +
                             "<OrderType>" + orderType + "</OrderType>";

            return new WebServiceRequest(SET, "PurchaseOrderProcess", parameters);
        }

        /// <summary>
        /// Confirms a purchase order position. The order goes in RecordID and the position in
        /// PurchaseOrderPosID.
        /// </summary>
        public static WebServiceRequest SetPurchaseOrderPos(int PurchaseOrderID, int PurchaseOrderPosID, string data)
        {
            var parameters = "<ProcessType>PurchaseOrderPosConfirm</ProcessType>" +
                             "<RecordID>" + PurchaseOrderID + "</RecordID>" +
                             "<PurchaseOrderPosID>" + PurchaseOrderPosID + "</PurchaseOrderPosID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "PurchaseOrderPosProcess", parameters);
        }

        /// <summary>
        /// Sends ReleaseLocks for a purchase order.
        /// </summary>
        public static WebServiceRequest SetPurchaseOrderReleaseLocks(int PurchaseOrderID)
        {
            var parameters = "<ProcessType>ReleaseLocks</ProcessType>" +
                             "<RecordID>" + PurchaseOrderID + "</RecordID>";

            return new WebServiceRequest(SET, "PurchaseOrderProcess", parameters);
        }
        #endregion

        #region ppsorders
        /// <summary>
        /// Loads one production order by a PPSOrderID element with ReturnValue *.
        /// </summary>
        public static WebServiceRequest GetPPSOrder(int ppsOrderID)
        {
            var parameters = "<PPSOrderID>" + ppsOrderID + "</PPSOrderID>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "PPSOrders", parameters);
        }

        /// <summary>
        /// Paged production order search with escaped search text.
        /// </summary>
        public static WebServiceRequest GetPPSOrders(string searchValue, int currentPage)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "PPSOrders", parameters);
        }

        /// <summary>
        /// Loads one production order position through a PPSOrderPosID equality Field.
        /// </summary>
        public static WebServiceRequest GetPPSOrderPos(int ppsorderposid)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>PPSOrderPosID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + ppsorderposid + "</Value></Field>" +
                             "</Clause><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "PPSOrderPos", parameters);
        }

        /// <summary>
        /// Paged positions of one production order. Here the search text goes inside CDATA through
        /// CDataText instead of XmlText.
        /// </summary>
        public static WebServiceRequest GetPPSOrderPositions(int ppsorderid, string searchValue, int currentPage)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>PPSOrderID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + ppsorderid + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "PPSOrderPos", parameters);
        }

        /// <summary>
        /// Paged work plans of one production order, using XmlText for the search text.
        /// </summary>
        public static WebServiceRequest GetPPSOrderWorkPlans(int ppsorderid, string searchValue, int currentPage)
        {
            var parameters = "<Clause>"+
                             "<Field><Name>PPSOrderID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + ppsorderid + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "PPSOrderWorkPlans", parameters);
        }

        /// <summary>
        /// Lists the break types of a production order position's protocol through a PPSOrderPosID
        /// Field.
        /// </summary>
        public static WebServiceRequest GetPPSOrderPosBreakTypes(int ppsorderposid)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>PPSOrderPosID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + ppsorderposid + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "PPSOrderPositionProtocolBreakTypes", parameters);
        }

        /// <summary>
        /// Creates a production order. The product ID is sent as RecordID, and the decimal quantity
        /// passes through CStr.
        /// </summary>
        public static WebServiceRequest SetPPSOrderCreate(int productID, int variantID, decimal quantity)
        {
            var parameters = "<ProcessType>PPSOrderCreate</ProcessType>" +
                             "<RecordID>" + productID + "</RecordID>" +
                             "<VariantID>" + variantID + "</VariantID>" +
                             "<Quantity>" + quantity.CStr() + "</Quantity>";

            return new WebServiceRequest(SET, "PPSOrderProcess", parameters);
        }

        /// <summary>
        /// Changes the state of a production order along with the inbound warehouse and device,
        /// quantity, unit, user and extra order data.
        /// </summary>
        public static WebServiceRequest SetPPSOrderState(int ppsorderID, int state, decimal quantity, int warehouseInID, int warehouseDeviceInID, string orderUnit, string selectedUser, string orderdata)
        {
            var parameters = "<ProcessType>PPSOrderState</ProcessType>" +
                             "<RecordID>" + ppsorderID + "</RecordID>" +
                             "<State>" + state + "</State>" +
                             "<WarehouseInID>" + warehouseInID + "</WarehouseInID>" +
                             "<WarehouseDeviceInID>" + warehouseDeviceInID + "</WarehouseDeviceInID>" +
                             "<Quantity>" + quantity.CStr() + "</Quantity>" +
                             "<OrderUnit>" + orderUnit + "</OrderUnit>" +
                             "<SelectedUser>" + selectedUser + "</SelectedUser>" +
                             "<ProcessData>" + orderdata + "</ProcessData>";

            // selectedUser is written into the SelectedUser element and also given to the
            // constructor as BookingUser, so it travels with the request object as well.
            return new WebServiceRequest(SET, "PPSOrderProcess", parameters, selectedUser);
        }

        /// <summary>
        /// Blocks a production order through PPSOrderProcess.
        /// </summary>
        public static WebServiceRequest SetPPSOrderBlocked(int ppsorderID)
        {
            var parameters = "<ProcessType>PPSOrderBlock</ProcessType>" +
                             "<RecordID>" + ppsorderID + "</RecordID>";

            return new WebServiceRequest(SET, "PPSOrderProcess", parameters);
        }

        /// <summary>
        /// Sets a production order's priority, keyed by RecordID.
        /// </summary>
        public static WebServiceRequest SetPPSOrderPriority(int ppsorderID, int priority)
        {
            var parameters = "<ProcessType>PPSOrderPriority</ProcessType>" +
                             "<Priority>" + priority + "</Priority>" +
                             "<RecordID>" + ppsorderID + "</RecordID>";

            return new WebServiceRequest(SET, "PPSOrderProcess", parameters);
        }

        /// <summary>
        /// Starts commissioning for a production order. The session description is wrapped as given
        /// in CDATA, and the session warehouse goes in its own element.
        /// </summary>
        public static WebServiceRequest SetPPSOrderCommission(int ppsorderID, string commissionSessionDesc, int commissionSessionWarehouseID)
        {
            var parameters = "<ProcessType>PPSOrderCommission</ProcessType>" +
                             "<CommissionSessionDesc><![CDATA[" + commissionSessionDesc + "]]></CommissionSessionDesc>" +
                             "<CommissionSessionWarehouseID>" + commissionSessionWarehouseID + "</CommissionSessionWarehouseID>" +
                             "<RecordID>" + ppsorderID + "</RecordID>";

            return new WebServiceRequest(SET, "PPSOrderProcess", parameters);
        }

        /// <summary>
        /// Cleans up commissioning for a warehouse. The warehouse ID fills both CleanUpWarehouseID
        /// and RecordID.
        /// </summary>
        public static WebServiceRequest SetPPSOrderCommissionCleanUp(int warehouseID)
        {
            var parameters = "<ProcessType>PPSOrderCommissionCleanUp</ProcessType>" +
                             "<CleanUpWarehouseID>" + warehouseID + "</CleanUpWarehouseID>" +
                             "<RecordID>" + warehouseID + "</RecordID>";

            return new WebServiceRequest(SET, "PPSOrderProcess", parameters);
        }

        /// <summary>
        /// Confirms a production order position. identgroups defaults to "" and warehouseID to 0;
        /// both are still sent, as empty and 0 elements.
        /// </summary>
        public static WebServiceRequest SetPPSOrderPosConfirm(string ppsorderposid, decimal quantity, string selectedUser, int variantID, string posdata, string identgroups = "", int warehouseID = 0)
        {
            var parameters = "<ProcessType>PPSOrderPosConfirm</ProcessType>" +
                             "<RecordID>" + ppsorderposid + "</RecordID>" +
                             "<Quantity>" + quantity.CStr() + "</Quantity>" +
                             "<VariantID>" + variantID + "</VariantID>" +
                             "<IdentGroups>" + identgroups + "</IdentGroups>" +
                             "<WarehouseID>" + warehouseID + "</WarehouseID>" +
                             "<SelectedUser>" + selectedUser + "</SelectedUser>" +
                             "<ProcessData>" + posdata + "</ProcessData>";

            // BookingUser again receives selectedUser, as in SetPPSOrderState.
            return new WebServiceRequest(SET, "PPSOrderPosProcess", parameters, selectedUser);
        }

        /// <summary>
        /// Locks or unlocks a position. posLocked passes through CInt and the quantity through
        /// CStr.
        /// </summary>
        public static WebServiceRequest SetPPSOrderPosLocked(string ppsorderposid, decimal quantity, bool posLocked)
        {
            var parameters = "<ProcessType>PPSOrderPosLock</ProcessType>" +
                             "<RecordID>" + ppsorderposid + "</RecordID>" +
                             "<PosLocked>" + posLocked.CInt() + "</PosLocked>" +
                             "<Quantity>" + quantity.CStr() + "</Quantity>";

            return new WebServiceRequest(SET, "PPSOrderPosProcess", parameters);
        }

        /// <summary>
        /// Toggles a position's protocol. The flag passes through CInt and selectedUser is passed
        /// on as BookingUser.
        /// </summary>
        public static WebServiceRequest SetPPSOrderPosProtocol(string ppsorderposid, decimal quantity, bool posProtocolActive, string selectedUser)
        {
            var parameters = "<ProcessType>PPSOrderPosProtocol</ProcessType>" +
                             "<RecordID>" + ppsorderposid + "</RecordID>" +
                             "<PosProtocolActive>" + posProtocolActive.CInt() + "</PosProtocolActive>" +
                             "<Quantity>" + quantity.CStr() + "</Quantity>" +
                             "<SelectedUser>" + selectedUser + "</SelectedUser>";

            return new WebServiceRequest(SET, "PPSOrderPosProcess", parameters, selectedUser);
        }
        #endregion

        #region entitymemo
        /// <summary>
        /// Writes a memo on any entity through DataService. textType, "MemoText" by default,
        /// becomes the ProcessType, and the message is wrapped as given in CDATA.
        /// </summary>
        public static WebServiceRequest SetEntityMemo(string EntityName, int EntityDataID, string message, string textType = "MemoText")
        {
            var parameters = "<ProcessType>" + textType + "</ProcessType>" +
                             "<RecordID>" + EntityDataID + "</RecordID>" +
                             "<EntityName>" + EntityName + "</EntityName>" +
                             "<MemoText><![CDATA[" + message + "]]></MemoText>";

            return new WebServiceRequest(SET, "DataService", parameters);
        }
        #endregion

        #region Documents
        /// <summary>
        /// Loads one stored document through a DocumentID equality Field.
        /// </summary>
        public static WebServiceRequest GetEntityDocument(int documentid)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>DocumentID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + documentid + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "EntityDocument", parameters);
        }

        /// <summary>
        /// Lists the documents attached to an entity record: one Clause holds two Fields,
        /// EntityName typed string and ReferenceID typed int. currentPage defaults to 0.
        /// </summary>
        public static WebServiceRequest GetEntityDocuments(string entityname, int entitydataid, string searchValue, int currentPage = 0)
        {
            var parameters = "<Clause>" +
                                "<Field><Name>EntityName</Name><DataType>string</DataType><Operator>equal</Operator><Value>" + entityname + "</Value></Field>" +
                                "<Field><Name>ReferenceID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + entitydataid + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<SearchValue>" + XmlText(searchValue) + "</SearchValue>";

            return new WebServiceRequest(GET, "EntityDocuments", parameters);
        }

        /// <summary>
        /// Uploads a document with no entity link. MimeType is fixed to image/jpeg and the content
        /// goes as given in BinaryData64.
        /// </summary>
        public static WebServiceRequest SetEntityDocument(string filename, string base64)
        {
            var parameters = "<ProcessType>SaveEntityDocument</ProcessType>" +
                             "<MimeType>image/jpeg</MimeType>" +
                             "<FileName>" + filename + "</FileName>" +
                             "<BinaryData64>" + base64 + "</BinaryData64>";

            return new WebServiceRequest(SET, "SaveEntityDocument", parameters);
        }

        /// <summary>
        /// Uploads a document linked to an entity and a reference entity; unlike the shorter
        /// overload, it sends no MimeType element.
        /// </summary>
        public static WebServiceRequest SetEntityDocument(string EntityName, int EntityDataID, string ReferenceEntityName, int ReferenceEntityDataID, string filename, string base64)
        {
            var parameters = "<ProcessType>SaveEntityDocument</ProcessType>" +
                             "<EntityName>" + EntityName + "</EntityName>" +
                             "<EntityDataID>" + EntityDataID + "</EntityDataID>" +
                             "<ReferenceEntityName>" + ReferenceEntityName + "</ReferenceEntityName>" +
                             "<ReferenceEntityDataID>" + ReferenceEntityDataID + "</ReferenceEntityDataID>" +
                             "<FileName>" + filename + "</FileName>" +
                             "<BinaryData64>" + base64 + "</BinaryData64>";

            return new WebServiceRequest(SET, "SaveEntityDocument", parameters);
        }
        #endregion

        #region print

        /// <summary>
        /// Lists the print forms available for an entity record.
        /// </summary>
        public static WebServiceRequest GetEntityPrintForms(string entityname, int referenceDataID)
        {
            var parameters = "<EntityName>" + entityname + "</EntityName>" +
                             "<ReferenceDataID>" + referenceDataID +"</ReferenceDataID>";

            return new WebServiceRequest(GET, "EntityPrint", parameters);
        }

        /// <summary>
        /// Prints an entity record with a chosen form. printCount defaults to 1 and download to
        /// false, which is sent as "False".
        /// </summary>
        public static WebServiceRequest SetEntityPrint(string entityName, int entityDataID, int formID, 
            int printCount = 1, bool download = false)
        {
            var parameters = "<ProcessType>EntityPrint</ProcessType>" +
                             "<EntityName>" + entityName + "</EntityName>" +
                             "<EntityDataID>" + entityDataID + "</EntityDataID>" +
                             "<PrintFormID>" + formID + "</PrintFormID>" +
                             "<PrintCount>" + printCount + "</PrintCount>" +
                             "<Download>" + download + "</Download>";

            return new WebServiceRequest(SET, "EntityPrint", parameters);
        }

        /// <summary>
        /// Lists the label forms of an entity; referenceEntityName defaults to "" and is sent as an
        /// empty element.
        /// </summary>
        public static WebServiceRequest GetEntityLabels(string entityname, string referenceEntityName = "")
        {
            var parameters = "<EntityName>" + entityname + "</EntityName>" +
                             "<ReferenceEntityName>" + referenceEntityName + "</ReferenceEntityName>";

            return new WebServiceRequest(GET, "EntityLabels", parameters);
        }

        /// <summary>
        /// Prints labels for an entity record, optionally tied to a reference entity. The defaults
        /// send an empty name, 0 as the reference ID and a count of 1.
        /// </summary>
        public static WebServiceRequest SetEntityLabelPrint(string entityName, int entityDataID, int formID,
            string referenceEntityName = "", int referenceEntityDataID=0, int printCount = 1)
        {
            var parameters = "<ProcessType>PrintEntityLabel</ProcessType>" +
                             "<EntityName>" + entityName + "</EntityName>" +
                             "<EntityDataID>" + entityDataID + "</EntityDataID>" +
                             "<ReferenceEntityName>" + referenceEntityName + "</ReferenceEntityName>" +
                             "<ReferenceEntityDataID>" + referenceEntityDataID + "</ReferenceEntityDataID>" +
                             "<PrintFormID>" + formID + "</PrintFormID>" +
                             "<PrintCount>" + printCount + "</PrintCount>";

            return new WebServiceRequest(SET, "EntityLabelPrint", parameters);
        }

        #endregion

        #region materialbooking
        /// <summary>
        /// Paged material bookings, optionally filtered to one entity record.
        /// </summary>
        public static WebServiceRequest GetEntityMaterialBookings(string entity, int entityDataID, string searchValue, int currentPage)
        {
            var entityClause = string.Empty;
            // The Clause is added only when entity is non-empty. With a null or empty entity, no
            // Clause element is sent and entityDataID is not sent either.
            if (!string.IsNullOrEmpty(entity))
            {
                entityClause = "<Clause><Field><Name>EntityName</Name><DataType>string</DataType><Operator>equal</Operator><Value>" +
                               entity + "</Value></Field><Field><Name>EntityDataID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" +
                               entityDataID + "</Value></Field></Clause>";
            }

            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" + entityClause;

            return new WebServiceRequest(GET, "MaterialBooking", parameters);
        }
        #endregion

        #region warehouse
        /// <summary>
        /// Warehouse lookup in which every argument is optional; with all defaults it sends
        /// ReturnValue *, ProductID 0, empty CDATA sections, RecordPage 0 and GetEmptyRow False.
        /// </summary>
        public static WebServiceRequest GetWarehouses(string searchValue = "", int currentPage = 0, string returnValue="*", string dataCombo = "", string addClause = "", bool getEmptyRow = false, string addParams="", int productID=0)
        {
            var parameters = "<ReturnValue>" + returnValue + "</ReturnValue>" +
                             "<ProductID>" + productID + "</ProductID>" +
                             "<AddClause><![CDATA[" + addClause + "]]></AddClause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<DataCombo>" + dataCombo + "</DataCombo>" +
                             "<GetEmptyRow>" + getEmptyRow + "</GetEmptyRow>" +
                             "<AddParams><![CDATA[" + addParams.gsBase64() + "]]></AddParams>";

            return new WebServiceRequest(GET, "Warehouses", parameters);
        }
        #endregion

        #region product & stock
        /// <summary>
        /// Lists the units of one product.
        /// </summary>
        public static WebServiceRequest GetProductUnits(int productid)
        {
            var parameters = "<ProductID>" + productid + "</ProductID>";
            return new WebServiceRequest(GET, "ProductUnits", parameters);
        }

        /// <summary>
        /// Lists database users; getEmptyRow is sent as "True" or "False".
        /// </summary>
        public static WebServiceRequest GetDatabaseUsers(bool getEmptyRow = false)
        {
            var parameters = "<GetEmptyRow>" + getEmptyRow + "</GetEmptyRow>";
            return new WebServiceRequest(GET, "DatabaseUsers", parameters);
        }

        /// <summary>
        /// Requests a named data combo as a string result through DataService, with its parameters
        /// inserted as given.
        /// </summary>
        public static WebServiceRequest GetDataComboStringList(string dataCombo, string dataComboParams = "", bool getEmptyRow = false)
        {
            var parameters = "<ProcessType>DataCombo</ProcessType>" +
                             "<ReturnValueType>StringResult</ReturnValueType>" +
                             "<DataCombo>" + dataCombo + "</DataCombo><DataComboParams>" + dataComboParams + "</DataComboParams>" +
                             "<GetEmptyRow>" + getEmptyRow + "</GetEmptyRow>";

            return new WebServiceRequest(GET, "DataService", parameters);
        }

        #endregion

        #region Employee Time
        /// <summary>
        /// Loads one employee time entry. The SearchValue and RecordPage elements are sent empty
        /// next to the EmployeeTimeID Field.
        /// </summary>
        public static WebServiceRequest GetEmployeeTime(int employeeTimeID)
        {
            var parameters = "<SearchValue></SearchValue>" +
                             "<RecordPage></RecordPage>" +
                             "<Clause>" +
                             "<Field><Name>EmployeeTimeID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + employeeTimeID + "</Value></Field>" +
                             "</Clause>";

            return new WebServiceRequest(GET, "EmployeeTime", parameters);
        }

        /// <summary>
        /// Paged employee times with the same optional entity Clause as the material bookings.
        /// </summary>
        public static WebServiceRequest GetEntityEmployeeTimes(string entity, int entityDataID, string searchValue, int currentPage)
        {
            var entityClause = string.Empty;
            // Without an entity name, the request carries only the search text and the page
            // number.
            if (!string.IsNullOrEmpty(entity))
            {
                entityClause = "<Clause><Field><Name>EntityName</Name><DataType>string</DataType><Operator>equal</Operator><Value>" +
                               entity + "</Value></Field><Field><Name>EntityDataID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" +
                               entityDataID + "</Value></Field></Clause>";
            }

            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" + entityClause;


            return new WebServiceRequest(GET, "EmployeeTime", parameters);
        }

        /// <summary>
        /// Fetches activities with an empty fragment.
        /// </summary>
        public static WebServiceRequest GetEmployeeTimeActivities()
        {
            return new WebServiceRequest(GET, "Activities", "");
        }

        /// <summary>
        /// Fetches wage types with an empty fragment.
        /// </summary>
        public static WebServiceRequest GetEmployeeTimeWageTypes()
        {
            return new WebServiceRequest(GET, "WageTypes", "");
        }

        /// <summary>
        /// Starts time recording on an entity record. EmployeeTimeID is fixed to 0 and EntityDataID
        /// is a string placed as given.
        /// </summary>
        public static WebServiceRequest SetEmployeeTimeStart(string EntityName, string EntityDataID, string selectedUser, string referenceEntityName, int referenceEntityDataID, int activityID)
        {
            var parameters = "<ProcessType>EmployeeTimeStart</ProcessType>" +
                             "<EmployeeTimeID>0</EmployeeTimeID>" +
                             "<EntityName>" + EntityName + "</EntityName>" +
                             "<EntityDataID>" + EntityDataID + "</EntityDataID>" +
                             "<ReferenceEntityName>" + referenceEntityName + "</ReferenceEntityName>" +
                             "<ReferenceEntityDataID>"+ referenceEntityDataID +"</ReferenceEntityDataID>" +
                             "<SelectedUser>" + selectedUser + "</SelectedUser>" +
                             "<ActivityID>" + activityID + "</ActivityID>";

            return new WebServiceRequest(SET, "EmployeeTime", parameters);
        }

        /// <summary>
        /// Stops time recording with the same entity and user layout as the start request, but
        /// without an activity.
        /// </summary>
        public static WebServiceRequest SetEmployeeTimeStop(string EntityName, string EntityDataID, string selectedUser, string referenceEntityName, int referenceEntityDataID)
        {
            var parameters = "<ProcessType>EmployeeTimeStop</ProcessType>" +
                             "<EmployeeTimeID>0</EmployeeTimeID>" +
                             "<EntityName>" + EntityName + "</EntityName>" +
                             "<EntityDataID>" + EntityDataID + "</EntityDataID>" +
                             "<ReferenceEntityName>" + referenceEntityName + "</ReferenceEntityName>" +
                             "<ReferenceEntityDataID>" + referenceEntityDataID + "</ReferenceEntityDataID>" +
                             "<SelectedUser>" + selectedUser + "</SelectedUser>";

            return new WebServiceRequest(SET, "EmployeeTime", parameters);
        }

        /// <summary>
        /// Sends EmployeeTimeStopWatch for a given time entry; every entity argument is optional
        /// and defaults to "" or 0.
        /// </summary>
        public static WebServiceRequest SetEmployeeTimeStopWatch(int EmployeeTimeID, string EntityName="", int EntityDataID=0, string referenceEntityName="", int referenceEntityDataID=0)
        {
            var parameters = "<ProcessType>EmployeeTimeStopWatch</ProcessType>" +
                             "<EmployeeTimeID>" + EmployeeTimeID + "</EmployeeTimeID>" +
                             "<EntityName>" + EntityName + "</EntityName>" +
                             "<EntityDataID>" + EntityDataID + "</EntityDataID>" +
                             "<ReferenceEntityName>" + referenceEntityName + "</ReferenceEntityName>" +
                             "<ReferenceEntityDataID>" + referenceEntityDataID + "</ReferenceEntityDataID>";

            return new WebServiceRequest(SET, "EmployeeTime", parameters);
        }

        /// <summary>
        /// Saves a time entry, with its ID in RecordID and its data in ProcessData.
        /// </summary>
        public static WebServiceRequest SetEmployeeTime(int employeeTimeID, string data)
        {
            var parameters = "<ProcessType>SaveEmployeeTime</ProcessType>" +
                             "<RecordID>" + employeeTimeID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "EmployeeTime", parameters);
        }

        /// <summary>
        /// Deletes a time entry. EntityName and EntityDataID are sent as empty elements.
        /// </summary>
        public static WebServiceRequest SetEmployeeTimeDelete(int EmployeeTimeID)
        {
            var parameters = "<ProcessType>EmployeeTimeDelete</ProcessType>" +
                             "<EmployeeTimeID>" + EmployeeTimeID + "</EmployeeTimeID>" +
                             "<EntityName></EntityName>" +
                             "<EntityDataID></EntityDataID>";

            return new WebServiceRequest(SET, "EmployeeTime", parameters);
        }
        #endregion

        /// <summary>
        /// Saves a material booking; the fragment holds only the process type and data.
        /// </summary>
        public static WebServiceRequest SetMaterialBooking(int materialBookingID, string data)
        {
            var parameters = "<ProcessType>MaterialBookingSave</ProcessType>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "MaterialBooking", parameters);
        }

        /// <summary>
        /// Deletes a material booking, identified by its own MaterialBookingID element.
        /// </summary>
        public static WebServiceRequest SetMaterialBookingDelete(int materialBookingID)
        {
            var parameters = "<ProcessType>MaterialBookingDelete</ProcessType>" +
                             "<MaterialBookingID>" + materialBookingID + "</MaterialBookingID>";

            return new WebServiceRequest(SET, "MaterialBooking", parameters);
        }

        /// <summary>
        /// Loads one address through an AddressID equality Field.
        /// </summary>
        public static WebServiceRequest GetAddress(int addressID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>AddressID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + addressID + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Addresses", parameters);
        }

        /// <summary>
        /// Paged address search. returnValue defaults to * and addClause is wrapped as given in
        /// CDATA.
        /// </summary>
        public static WebServiceRequest GetAddresses(string searchValue, int currentPage, string returnValue = "*", string addClause = "")
        {
            var parameters = "<ReturnValue>" + returnValue +"</ReturnValue>" +
                             "<AddClause><![CDATA[" + addClause +"]]></AddClause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "Addresses", parameters);
        }

        /// <summary>
        /// Lists the contacts of one address. addClause can extend the AddressID filter, and
        /// replaceClause is sent as "True" or "False".
        /// </summary>
        public static WebServiceRequest GetAddressContacts(int addressID, string addClause = "", bool replaceClause = false)
        {
            var parameters = "<ReturnValue>*</ReturnValue>" +
                             "<Clause>" +
                             "<Field><Name>AddressID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + addressID + "</Value></Field>" +
                             "</Clause>" +
                             "<AddClause><![CDATA[" + addClause + "]]></AddClause>" +
                             "<ReplaceClause>" + replaceClause + "</ReplaceClause>";

             return new WebServiceRequest(GET, "AddressContacts", parameters);
        }

        /// <summary>
        /// Paged product search, laid out like the address search.
        /// </summary>
        public static WebServiceRequest GetProducts(string searchValue, int currentPage, string returnValue = "*", string addClause = "")
        {
            var parameters = "<ReturnValue>" + returnValue + "</ReturnValue>" +
                             "<AddClause><![CDATA[" + addClause + "]]></AddClause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>";

            return new WebServiceRequest(GET, "Products", parameters);
        }

        /// <summary>
        /// Loads one product through a ProductID equality Field.
        /// </summary>
        public static WebServiceRequest GetProduct(int productID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>ProductID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + productID + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue></SearchValue><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Products", parameters);
        }

        /// <summary>
        /// Reads stock for a product and variant. productid goes both into a ProductID element and
        /// into a Clause Field named p.ProductID.
        /// </summary>
        public static WebServiceRequest GetProductStock(int productid, int variantid, string searchValue, int referenceentityid = 0, int referenceentitydataid = 0)
        {
            var parameters = "<ProductID>" + productid + "</ProductID>" +
                             "<VariantID>" + variantid + "</VariantID>" +
                             "<ReferenceEntityID>" + referenceentityid + "</ReferenceEntityID>" +
                             "<ReferenceEntityDataID>" + referenceentitydataid + "</ReferenceEntityDataID>" +
                             "<Clause>" +
                             "<Field><Name>p.ProductID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + productid + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "ProductStock", parameters);
        }

        /// <summary>
        /// Builds the Clause step by step, adding a Field only for each filter that is set.
        /// </summary>
        public static WebServiceRequest GetProductStockSessionPos(int productid, int stockSessionID, string entityname, int entitydataid, string searchValue)
        {
            // The opening Clause tag is written first, so with no filter set the fragment still
            // holds an empty <Clause></Clause>.
            var parameters = $"<SearchValue>{XmlText(searchValue)}</SearchValue><Clause>";
            // IDs of 0 or below count as not set. For productid 7 and stockSessionID 0, the Clause
            // holds only the p.ProductID Field.
            if (productid > 0)
                parameters += $"<Field><Name>p.ProductID</Name><DataType>int</DataType><Operator>equal</Operator><Value>{productid}</Value></Field>";

            if(stockSessionID > 0)
                parameters += $"<Field><Name>SessionID</Name><DataType>int</DataType><Operator>equal</Operator><Value>{stockSessionID}</Value></Field>";

            // The entity name Field is added only when IsNoE reports false for entityname.
            if (!entityname.IsNoE())
                parameters += "<Field><Name>ReferenceEntity</Name><DataType>string</DataType><Operator>equal</Operator><Value>" + entityname + "</Value></Field>";

            if (entitydataid > 0)
                parameters += $"<Field><Name>ReferenceInfo</Name><DataType>int</DataType><Operator>equal</Operator><Value>{entitydataid}</Value></Field>";

            // Closes the Clause opened above before appending ReturnValue *.
            parameters += "</Clause><ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "ProductStockSessionPos", parameters);
        }

        /// <summary>
        /// Requests planning data. The enum value is concatenated, so it is sent as its member
        /// name, and details as "True" or "False".
        /// </summary>
        public static WebServiceRequest GetProductPlanning(int productid, int variantid, ProductPlanning.PlanningTypes planningType, bool details)
        {
            var parameters = "<ProductID>" + productid + "</ProductID>" +
                             "<VariantID>" + variantid + "</VariantID>" +
                             "<PlanningType>" + planningType + "</PlanningType>" +
                             "<Details>" + details + "</Details>";
            return new WebServiceRequest(GET, "ProductPlanning", parameters);
        }

        /// <summary>
        /// Paged serial numbers for a product and variant, optionally in one warehouse, with ident
        /// groups inserted as given.
        /// </summary>
        public static WebServiceRequest GetProductSerialNumbers(int productid, int variantid, string searchValue, int currentPage, int warehouseid = 0, bool onlystock = true, string identGroups = "", int referenceEntityID=0, int referenceEntityDataID=0)
        {
            var parameters = "<ProductID>" + productid + "</ProductID>" +
                             "<VariantID>" + variantid + "</VariantID>" +
                             "<WarehouseID>" + warehouseid +"</WarehouseID>" +
                             "<ReferenceEntityID>" + referenceEntityID + "</ReferenceEntityID>" +
                             "<ReferenceEntityDataID>" + referenceEntityDataID + "</ReferenceEntityDataID>" +
                             "<Clause>" +
                                 "<Field><Name>ProductID</Name><DataType>int</DataType><Operator>equal</Operator><Value>"+ productid +"</Value></Field>" +
                                 "<Field><Name>VariantID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + variantid + "</Value></Field>" +
                                 "<Field><Name>WarehouseID</Name><DataType>int</DataType><Operator>equal</Operator><IgnoreZeroValue>-1</IgnoreZeroValue><Value>" + warehouseid +"</Value></Field>" +
                             "</Clause>" +
                             "<IdentGroups>"+ identGroups +"</IdentGroups>" +
                             "<SearchValue><![CDATA["+ CDataText(searchValue) +"]]></SearchValue>" +
                             "<RecordPage>"+ currentPage +"</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "ProductSerialNumbers", parameters);
        }

        /// <summary>
        /// Saves a serial number with its data in ProcessData.
        /// </summary>
        public static WebServiceRequest SetProductSerialNumber(int serialID, string data)
        {
            var parameters = "<ProcessType>ProductSerialNumbers</ProcessType>" +
                             "<RecordID>" + serialID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "ProductSerialNumbers", parameters);
        }

        /// <summary>
        /// Paged charges for a product, optionally narrowed by variant, warehouse, stock unit and
        /// reference entity.
        /// </summary>
        public static WebServiceRequest GetProductCharges(int productid, int variantid, string searchValue, int currentPage, int warehouseid = 0, bool onlystock = true, string stockunit = "", string referenceEntity="", int referenceEntityDataID=0  )
        {
            var variantClause = string.Empty;
            // The VariantID Field is added to the Clause only for a variant above 0, while the
            // VariantID element above is always sent.
            if(variantid > 0)
                variantClause = "<Field><Name>VariantID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + variantid + "</Value></Field>";
            
            var parameters = "<ProductID>" + productid + "</ProductID>" +
                             "<VariantID>" + variantid + "</VariantID>" +
                             "<WarehouseID>" + warehouseid + "</WarehouseID>" +
                             "<StockUnit>" + stockunit + "</StockUnit>" +
                             "<ReferenceEntity>" + referenceEntity + "</ReferenceEntity>" +
                             "<ReferenceEntityDataID>" + referenceEntityDataID + "</ReferenceEntityDataID>" +
                             "<Clause>" +
                             "<Field><Name>WarehouseID</Name><DataType>int</DataType><Operator>equal</Operator><IgnoreZeroValue>-1</IgnoreZeroValue><Value>" + warehouseid + "</Value></Field>" +
                             "<Field><Name>ProductID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + productid + "</Value></Field>"+
                             variantClause +
                             "</Clause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "ProductCharges", parameters);
        }

        /// <summary>
        /// Paged variants of a product. The variant and warehouse Fields are each added only when
        /// their ID is above 0.
        /// </summary>
        public static WebServiceRequest GetProductVariants(int productid, int variantid, string searchValue, int currentPage, int warehouseid = 0, bool onlystock = true)
        {
            var variantClause = string.Empty;
            var warehouseVariantClause = string.Empty;
            if (variantid > 0)
                variantClause = "<Field><Name>VariantID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + variantid + "</Value></Field>";
            if (warehouseid > 0)
                warehouseVariantClause = "<Field><Name>WarehouseID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + warehouseid + "</Value></Field>";

            // For productid 5, variantid 0 and warehouseid 3, the Clause holds the ProductID Field
            // followed by the WarehouseID Field.
            var parameters = "<ProductID>" + productid + "</ProductID>" +
                             "<VariantID>" + variantid + "</VariantID>" +
                             "<WarehouseID>" + warehouseid + "</WarehouseID>" +
                             "<Clause>" +
                             "<Field><Name>ProductID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + productid + "</Value></Field>"+
                             variantClause +
                             warehouseVariantClause +
                             "</Clause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) + "]]></SearchValue>" +
                             "<RecordPage>" + currentPage + "</RecordPage>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "ProductVariants", parameters);
        }

        /// <summary>
        /// Saves a charge with its data in ProcessData.
        /// </summary>
        public static WebServiceRequest SetProductCharge(int chargeID, string data)
        {
            var parameters = "<ProcessType>ProductCharge</ProcessType>" +
                             "<RecordID>" + chargeID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";
            return new WebServiceRequest(SET, "ProductCharges", parameters);
        }

        #region Check-List

        /// <summary>
        /// Lists the checklist templates of an entity.
        /// </summary>
        public static WebServiceRequest GetCheckListTemplates(string entityName)
        {
            var parameters = "<EntityName>" + entityName + "</EntityName>";
            return new WebServiceRequest(GET, "CheckListTemplates", parameters);
        }

        /// <summary>
        /// Applies a template to an entity record. It has no ProcessType; the template, entity name
        /// and record ID are sent directly.
        /// </summary>
        public static WebServiceRequest SetCheckListTemplate(int checkListID, string entityName, int entityDataID)
        {
            var parameters = "<CheckListID>" + checkListID + "</CheckListID>" +
                             "<EntityName>" + entityName + "</EntityName>" +
                             "<EntityDataID>" + entityDataID + "</EntityDataID>";
            return new WebServiceRequest(SET, "CheckListTemplates", parameters);
        }

        /// <summary>
        /// Loads one checklist through a CheckListID Field; SearchValue is sent empty.
        /// </summary>
        public static WebServiceRequest GetCheckList(int checkListID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>CheckListID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + checkListID + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<SearchValue></SearchValue>";

            return new WebServiceRequest(GET, "CheckLists", parameters);
        }

        /// <summary>
        /// Lists the checklists of an entity record identified by a numeric entity ID, using two
        /// Fields.
        /// </summary>
        public static WebServiceRequest GetCheckLists(int entityID, int entityDataID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>EntityID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + entityID + "</Value></Field>" +
                             "<Field><Name>EntityDataID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + entityDataID + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<SearchValue></SearchValue>";

            return new WebServiceRequest(GET, "CheckLists", parameters);
        }

        /// <summary>
        /// Overload keyed by entity name: the name goes in its own EntityName element and only the
        /// record ID is a Field.
        /// </summary>
        public static WebServiceRequest GetCheckLists(string entityName, int entityDataID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>EntityDataID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + entityDataID + "</Value></Field>" +
                             "</Clause>" +
                             "<EntityName>" + entityName + "</EntityName>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<SearchValue></SearchValue>";

            return new WebServiceRequest(GET, "CheckLists", parameters);
        }

        /// <summary>
        /// Lists the steps of a checklist.
        /// </summary>
        public static WebServiceRequest GetCheckListSteps(int checklistID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>CheckListID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + checklistID + "</Value></Field>" +
                             "</Clause>" +
                             "<ReturnValue>*</ReturnValue>" +
                             "<SearchValue></SearchValue>";

            return new WebServiceRequest(GET, "CheckListSteps", parameters);
        }

        /// <summary>
        /// Lists the positions of one checklist step, filtered by both the checklist and the step.
        /// </summary>
        public static WebServiceRequest GetCheckListStepPos(int checklistID, int checkListStepID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>CheckListID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + checklistID + "</Value></Field>" +
                             "<Field><Name>CheckListStepID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + checkListStepID + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue></SearchValue>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "CheckListStepPos", parameters);
        }

        /// <summary>
        /// Writes a checklist position value into Value1, or into Value2 when bValue2 is true; only
        /// one of the two elements is sent.
        /// </summary>
        public static WebServiceRequest SetCheckListStepPosValue(int checkliststepposid, string Value, bool bValue2)
        {
            var parameters = "<ProcessType>CheckListStepPos</ProcessType>" +
                             "<RecordID>" + checkliststepposid + "</RecordID>";
            if (!bValue2)
                parameters += "<Value1>" + Value + "</Value1>";
            else
                parameters += "<Value2>" + Value + "</Value2>";

            return new WebServiceRequest(SET, "CheckListStepPos", parameters);
        }

        /// <summary>
        /// Bool overload that turns the flag into "-1" for true or "0" for false. It then writes it
        /// through the string overload into Value1.
        /// </summary>
        public static WebServiceRequest SetCheckListStepPosValue(int checkliststepposid, bool Value)
        {
            var vValue = "0";
            if (Value)
                vValue = "-1";
            
            return SetCheckListStepPosValue(checkliststepposid, vValue, false);
        }

        /// <summary>
        /// Deletes a checklist, identified by a CheckListID element.
        /// </summary>
        public static WebServiceRequest SetCheckListDelete(int checkListID)
        {
            var parameters = "<ProcessType>CheckListDelete</ProcessType>" +
                             "<CheckListID>" + checkListID + "</CheckListID>";

            return new WebServiceRequest(SET, "CheckLists", parameters);
        }

        /// <summary>
        /// Closes or reopens a checklist; CloseCheckList carries "True" or "False".
        /// </summary>
        public static WebServiceRequest SetCheckListClose(int checkListID, bool close)
        {
            var parameters = "<ProcessType>CheckListClose</ProcessType>" +
                             "<CheckListID>" + checkListID + "</CheckListID>" +
                             "<CloseCheckList>" + close +"</CloseCheckList>";

            return new WebServiceRequest(SET, "CheckLists", parameters);
        }

        #endregion

        #region Task
        /// <summary>
        /// Paged task search, laid out like the address and product searches.
        /// </summary>
        public static WebServiceRequest GetTasks(string searchValue, int currentPage, string returnValue="*", string addClause="")
        {
            var parameters = "<ReturnValue>" + returnValue + "</ReturnValue>" +
                             "<AddClause><![CDATA[" + addClause +"]]></AddClause>" +
                             "<SearchValue><![CDATA[" + CDataText(searchValue) +"]]></SearchValue>" +
                             "<RecordPage>" + currentPage +"</RecordPage>";

            return new WebServiceRequest(GET, "Tasks", parameters);
        }

        /// <summary>
        /// Loads one task through a TaskID equality Field.
        /// </summary>
        public static WebServiceRequest GetTask(int taskID)
        {
            var parameters = "<Clause>" +
                             "<Field><Name>TaskID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + taskID + "</Value></Field>" +
                             "</Clause>" +
                             "<SearchValue></SearchValue>" +
                             "<ReturnValue>*</ReturnValue>";

            return new WebServiceRequest(GET, "Tasks", parameters);
        }

        /// <summary>
        /// Saves a task with its data in ProcessData.
        /// </summary>
        public static WebServiceRequest SetTask(int taskID, string data)
        {
            var parameters = "<ProcessType>SaveTask</ProcessType>" +
                             "<RecordID>" + taskID + "</RecordID>" +
                             "<ProcessData>" + data + "</ProcessData>";

            return new WebServiceRequest(SET, "Tasks", parameters);
        }

        /// <summary>
        /// Creates a task. RecordID is fixed to 0 and ProcessData is empty; the description, entity
        /// and record ID are optional.
        /// </summary>
        public static WebServiceRequest SetNewTask(string taskDesc="", string entity="", int entityDataID=0)
        {
            var parameters = "<ProcessType>NewTask</ProcessType>" +
                             "<RecordID>0</RecordID>" +
                             "<ProcessData></ProcessData>" +
                             "<TaskDesc>" + taskDesc + "</TaskDesc>" +
                             "<Entity>" + entity + "</Entity>" +
                             "<EntityDataID>" + entityDataID + "</EntityDataID>";

            return new WebServiceRequest(SET, "Tasks", parameters);
        }
        #endregion

        /// <summary>
        /// Saves a sort string for a named view through DataService.
        /// </summary>
        public static WebServiceRequest SetViewSortString(string viewName, string sortString)
        {
            var parameters = "<ProcessType>SaveViewSort</ProcessType>" +
                             "<ViewName>" + viewName + "</ViewName>" +
                             "<SortString>" + sortString +"</SortString>";

            return new WebServiceRequest(SET, "DataService", parameters);
        }

        /// <summary>
        /// Saves a filter string for a named view through DataService.
        /// </summary>
        public static WebServiceRequest SetViewFilterString(string viewName, string filterString)
        {
            var parameters = "<ProcessType>SaveViewFilter</ProcessType>" +
                             "<ViewName>" + viewName + "</ViewName>" +
                             "<FilterString>" + filterString + "</FilterString>";

            return new WebServiceRequest(SET, "DataService", parameters);
        }

        /// <summary>
        /// Connection test that sends an empty fragment to CheckConnection through a literal SOAP
        /// method name instead of GET or SET.
        /// </summary>
        public static WebServiceRequest CheckConnection()
        {
            return new WebServiceRequest("gsGetServiceResponse2", "CheckConnection", "");
        }

        /// <summary>
        /// Connection test built like CheckConnection, but it uses the gsLogInClientID SOAP method.
        /// </summary>
        public static WebServiceRequest CheckConnectionLogIn()
        {
            return new WebServiceRequest("gsLogInClientID", "CheckConnection", "");
        }

        /// <summary>
        /// SOAP operation the request is sent with: GET, SET, or a literal from the connection
        /// checks.
        /// </summary>
        public string SoapMethod { get; }

        /// <summary>
        /// Service method name that selects the handler on the service side.
        /// </summary>
        public string ServiceMethod { get; }

        /// <summary>
        /// The full parameter document. It is null until BuildWithEnvironment has run.
        /// </summary>
        public string ServiceParams { get; private set; }

        /// <summary>
        /// User the request is booked for. It is empty unless a factory passes one, as the
        /// production order state, confirm and protocol requests do.
        /// </summary>
        public string BookingUser { get; private set; }

        /// <summary>
        /// SOAP method name used by all factories that read data.
        /// </summary>
        private const string GET = "gsGetServiceResponse";
        /// <summary>
        /// SOAP method name used by all factories that change data, and by a few lookups further
        /// down.
        /// </summary>
        private const string SET = "gsSetServiceRequest";

        /// <summary>
        /// Escapes text for use as element content; null becomes an empty string.
        /// </summary>
        private static string XmlText(string value)
        {
            // SecurityElement.Escape replaces <, >, &, " and ' with their XML entities, so "a<b"
            // becomes "a&lt;b".
            return value == null ? string.Empty : SecurityElement.Escape(value);
        }

        /// <summary>
        /// Prepares text for a CDATA section by splitting each "]]&gt;" so it cannot end the
        /// section early; null stays null.
        /// </summary>
        private static string CDataText(string value)
        {
            // A null result concatenates as an empty string, so a null search value yields an
            // empty CDATA section.
            return value?.Replace("]]>", "]]]]><![CDATA[>");
        }

        /// <summary>
        /// Fragment given by the factory, kept unchanged so BuildWithEnvironment can wrap it.
        /// </summary>
        private readonly string _parameters;

        /// <summary>
        /// Only stores its arguments. bookingUser defaults to "", and the fragment is not checked
        /// or wrapped here.
        /// </summary>
        public WebServiceRequest(string soapMethod, string serviceMethod, string parameters, string bookingUser="")
        {
            SoapMethod = soapMethod;
            ServiceMethod = serviceMethod;
            BookingUser = bookingUser;
            _parameters = parameters;
        }

        /// <summary>
        /// Produces ServiceParams by wrapping the stored fragment in a ServiceParams root. Each
        /// call rebuilds it from the current environment values, so calling it again with another
        /// environment replaces the earlier result.
        /// </summary>
        public void BuildWithEnvironment(IAppEnvironment environment)
        {
            // RecordPageSize is fixed at 50 for every request. The device serial, model, OS
            // version, build and coordinates come before the request's own elements, and
            // environment values are inserted as given.
            var wholeParameters = "<ServiceParams>" +
                       "<RecordPageSize>50</RecordPageSize>" +
                       "<DeviceSerial>" + environment.DeviceSerial + "</DeviceSerial>" +
                       "<DeviceModel>" + environment.DeviceModel + "</DeviceModel>" +
                       "<OSVersion>" + environment.OsVersion + "</OSVersion>" +
                       "<OSBuild>" + environment.OsBuild + "</OSBuild>" +
                       "<Latitude>" + environment.Latitude + "</Latitude>" +
                       "<Longitude>" + environment.Longitude + "</Longitude>" +
                       _parameters +
                       "</ServiceParams>";

            // Assigned once the whole string is built, so readers see either null or a complete
            // document.
            ServiceParams = wholeParameters;

        }

        /// <summary>
        /// Confirms an operation; RecordID takes the string ID as given, followed by empty file
        /// elements.
        /// </summary>
        public static WebServiceRequest SetOperationConfirmed(string operationID)
        {
            var parameters = "<ProcessType>OperationConfirmed</ProcessType>" +
                             "<RecordID>" + operationID + "</RecordID>" +
                             "<BinaryData></BinaryData>" +
                             "<MimeType></MimeType>" +
                             "<FileName></FileName>";

            return new WebServiceRequest(SET, "OperationProcess", parameters);
        }

        /// <summary>
        /// Rejects an operation, built like the confirm request.
        /// </summary>
        public static WebServiceRequest SetOperationRejected(string operationID)
        {
            var parameters = "<ProcessType>OperationRejected</ProcessType>" +
                             "<RecordID>" + operationID + "</RecordID>" +
                             "<BinaryData></BinaryData>" +
                             "<MimeType></MimeType>" +
                             "<FileName></FileName>";

            return new WebServiceRequest(SET, "OperationProcess", parameters);
        }

        /// <summary>
        /// Cancels an operation with ProcessType OperationCanceled.
        /// </summary>
        public static WebServiceRequest SetOperationCancel(string operationID)
        {
            var parameters = "<ProcessType>OperationCanceled</ProcessType>" +
                             "<RecordID>" + operationID + "</RecordID>" +
                             "<BinaryData></BinaryData>" +
                             "<MimeType></MimeType>" +
                             "<FileName></FileName>";

            return new WebServiceRequest(SET, "OperationProcess", parameters);
        }

        /// <summary>
        /// Sends an empty Clause and a fixed list of estate columns to NetworkPartnerEstates
        /// through the SET SOAP method.
        /// </summary>
        public static WebServiceRequest SetEstateData()
        {
            var parameters = "<Clause></Clause>" +
                             "<ReturnValue>EstateID,EstateNumber,EstateName,MatchCode,Name1,Street,PostalCode,City</ReturnValue>";
            return new WebServiceRequest(SET, "NetworkPartnerEstates", parameters);
        }

        /// <summary>
        /// Searches estates with escaped search text and the same fixed column list, through the
        /// GET SOAP method.
        /// </summary>
        public static WebServiceRequest GetEstateData(string searchValue)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReturnValue>EstateID,EstateNumber,EstateName,MatchCode,Name1,Street,PostalCode,City</ReturnValue>";

            return new WebServiceRequest(GET, "NetworkPartnerEstates", parameters);
        }

        /// <summary>
        /// Sends an empty Clause and a fixed list of operation type columns through the SET SOAP
        /// method.
        /// </summary>
        public static WebServiceRequest SetOperationTypeData()
        {
            var parameters = "<Clause></Clause>" +
                             "<ReturnValue>OperationTypeID,OperationTypeDesc,EntryTypeColor</ReturnValue>";
            return new WebServiceRequest(SET, "OperationTypes", parameters);
        }

        /// <summary>
        /// Stores a memo on an operation position, with the message wrapped as given in CDATA after
        /// empty file elements.
        /// </summary>
        public static WebServiceRequest SetMemoParams(string posID, string message)
        {
            return new WebServiceRequest(SET, "OperationPosProcess", "<ProcessType>OperationPosMemotext</ProcessType><RecordID>" + posID + "</RecordID><BinaryData></BinaryData><MimeType></MimeType><FileName></FileName><MemoText><![CDATA[" + message + "]]></MemoText>");
        }

        /// <summary>
        /// Starts an operation position and stamps the current local time as StartDate.
        /// </summary>
        public static WebServiceRequest SetStartParams(string posID)
        {
            // The pattern dd.MM.yyyy HH:mm:ss gives a two-digit day and month, a four-digit year
            // and a 24-hour clock. The ':' in it is the current culture's time separator.
            return new WebServiceRequest(SET, "OperationPosProcess", "<ProcessType>OperationPosStart</ProcessType><RecordID>" + posID + "</RecordID><BinaryData></BinaryData><MimeType></MimeType><FileName></FileName><StartDate>" + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "</StartDate>");
        }

        /// <summary>
        /// Ends an operation position. It stamps the current local time in the StartDate element
        /// with the same pattern, and sends the chosen activity and the number of pictures taken.
        /// </summary>
        public static WebServiceRequest SetStopParams(string posID, string activityID, int picturesTaken)
        {
            return new WebServiceRequest(SET, "OperationPosProcess",

                $"<ProcessType>OperationPosEnd</ProcessType>" +
                $"<RecordID>{posID}</RecordID>" +
                "<BinaryData></BinaryData>" +
                "<MimeType></MimeType>" +
                "<FileName></FileName>" +
                $"<StartDate>{DateTime.Now:dd.MM.yyyy HH:mm:ss}</StartDate>" +
                $"<OperationPosActivityID>{activityID}</OperationPosActivityID>" +
                $"<PicturesTaken>{picturesTaken}</PicturesTaken>"
                );
        }

        /// <summary>
        /// Uploads a picture for an operation position. RecordID is fixed to 0, MimeType to
        /// image/jpeg, and the content goes as given in BinaryData64.
        /// </summary>
        public static WebServiceRequest SetPicture(string filename, string picture)
        {
            return new WebServiceRequest(SET, "OperationPosDocumentProcess", "<ProcessType>OperationPosDocumentData</ProcessType><RecordID>0</RecordID><BinaryData></BinaryData><MimeType>image/jpeg</MimeType><FileName>" + filename + "</FileName><BinaryData64>" + picture + "</BinaryData64>");
        }

        /// <summary>
        /// Creates an operation from a type, description and estate. The description is wrapped as
        /// given in CDATA, and the request goes to the CreateOperation method.
        /// </summary>
        public static WebServiceRequest SetCreateOperationParams(int operationTypeID, string operationDesc, string estateID)
        {
            var parameters = "<ProcessType>CreateOperation</ProcessType>" +
                             "<RecordID>0</RecordID>" +
                             "<BinaryData></BinaryData>" +
                             "<MimeType></MimeType>" +
                             "<FileName></FileName>" +
                             $"<OperationTypeID>{operationTypeID}</OperationTypeID>"+
                             "<EstateID>" + estateID + "</EstateID>" +
                             "<OperationDesc><![CDATA[" + operationDesc + "]]></OperationDesc>";
            return new WebServiceRequest(SET, "CreateOperation", parameters);
        }

        /// <summary>
        /// Searches operations with escaped search text and a fixed list of return columns.
        /// </summary>
        public static WebServiceRequest GetOperations(string searchValue)
        {
            var parameters = "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReturnValue>OperationID,OperationNumber,StatusColor,OperationName,TypeColor,EntryTypeColor,OnlyWarnings</ReturnValue>";

            return new WebServiceRequest(GET, "Operations", parameters);
        }

        /// <summary>
        /// Sends an OperationID equality Clause and a fixed list of position columns to
        /// OperationPos through the SET SOAP method.
        /// </summary>
        public static WebServiceRequest SetOperationID(string operationID)
        {
            var parameters = "<Clause><Field><Name>OperationID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + operationID + "</Value></Field></Clause>" +
                             "<ReturnValue>OperationID,OperationPosID,AddressMatchCode,EstateName,EstateNumber,StatusColor,TypeColor,EntryTypeColor,ActivityProcessType,OperationMemo</ReturnValue>";

            return new WebServiceRequest(SET, "OperationPos", parameters);
        }

        /// <summary>
        /// Lists the positions of an operation through the GET SOAP method. It adds the escaped
        /// search text, and its column list also includes coordinates and operation names.
        /// </summary>
        public static WebServiceRequest GetOperationPos(string operationID, string searchValue)
        {
            var parameters = "<Clause><Field><Name>OperationID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + operationID + "</Value></Field></Clause>" +
                             "<SearchValue>" + XmlText(searchValue) + "</SearchValue>" +
                             "<ReturnValue>OperationID,OperationPosID,AddressMatchCode,AddressLat,AddressLng,OperationName,OperationNumber,EstateName,EstateNumber,StatusColor,TypeColor,EntryTypeColor,ActivityProcessType,OperationMemo</ReturnValue>";

            return new WebServiceRequest(GET, "OperationPos", parameters);
        }

        /// <summary>
        /// Lists the activities of one operation position through the GET SOAP method, with a fixed
        /// list of columns.
        /// </summary>
        public static WebServiceRequest SetOperationPosID(string operationPosID)
        {
            var parameters = "<Clause><Field><Name>OperationPosID</Name><DataType>int</DataType><Operator>equal</Operator><Value>" + operationPosID + "</Value></Field></Clause>" +
                             "<ReturnValue>OperationPosID,OperationPosActivityID,PosIndex,ActivityDesc,StatusColor,IsProcessed,OperationPosStartDate,OperationPosEndDate,OperationPosStatusColor</ReturnValue>";

            return new WebServiceRequest(GET, "OperationPosActivities", parameters);
        }

    }
}
