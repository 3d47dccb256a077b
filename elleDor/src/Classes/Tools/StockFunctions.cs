/*
 * Builds SQL filter text for warehouse lookups, and opens or creates stock sessions.
 * GetWarehouseClause is static and only appends conditions to the clause it is given. The instance
 * methods use the web service client and the navigation of the page context passed to the
 * constructor. StockSessionCreate asks the server for a new session and then loads it by the
 * returned ID; its result can be passed to OpenStockSession to show a StockSessionPage.
 */
using elleDor.Common;
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Stock;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Stock;
using elleDor.Services.VO.Tools;
using elleDor.UX.Stock;
using System;
using System.Threading.Tasks;

namespace elleDor.Classes.Tools
{
    /// <summary>
    /// Klasse für Zusatzfunktionen am Lager
    /// </summary>
    public class StockFunctions
    {
        private readonly IWebServiceClient _wsc;
        private readonly IPageInteractionContext _context;
        private readonly CommonFunctions _comm;

        public StockFunctions(IWebServiceClient webservice, IPageInteractionContext context)
        {
            _comm = new CommonFunctions();


            _wsc = webservice;
            _context = context;
        }

        /// <summary>
        /// Filterbedingung für Lagerplätze
        /// </summary>
        public static string GetWarehouseClause(string clause, int productID, int variantID, string search, bool onlyEmptyWarehouses = false, bool onlyWarehouseDevices = false)
        {
            // Each condition is appended through gsClauseAnd. This first one is always added and
            // keeps active warehouses whose type has UsePPSCommissioning or HasStocks set to -1.
            clause = clause.gsClauseAnd("(w.WarehouseType IN (SELECT x.WarehouseTypeID FROM tdWarehouseTypes x WHERE (x.UsePPSCommissioning=-1 OR x.HasStocks=-1)) AND w.InActive=0)");

            if (productID > 0)
            {
                string sVariant = string.Empty;
                if (variantID > 0)
                {
                    // Example: productID 12 and variantID 3 give the subquery filter WHERE
                    // sw.VariantID = 3 AND  wt.Blocked <> -1 AND sm.ProductID = 12. With variantID
                    // 0 the variant part is left out, and any variant of the product counts.
                    sVariant = $"sw.VariantID = {variantID} AND ";
                }
                clause = clause.gsClauseAnd($"w.WarehouseID IN (SELECT x.WarehouseID FROM tdStockMain sm INNER JOIN tdStockWarehouses sw ON sm.StockMainID = sw.StockMainID INNER JOIN tdWarehouses x ON sw.WarehouseID = x.WarehouseID INNER JOIN tdWarehouseTypes wt ON w.WarehouseType = wt.WarehouseTypeID WHERE {sVariant} wt.Blocked <> -1 AND sm.ProductID = {productID} GROUP BY x.WarehouseID)");
            }

            if (search.IsNNoE())
            {
                // Single quotes are doubled so the term stays inside the SQL string literal; for
                // example, O'Neil becomes O''Neil. The term is then wrapped in % for a contains
                // match.
                string escapedSearch = search.Replace("'", "''");
                clause = clause.gsClauseAnd($"w.WarehouseDesc LIKE '%{escapedSearch}%'");
            }

            // Keeps warehouses of a stock-holding type whose summed WarehouseQuantity is 0. ISNULL
            // makes a warehouse with no stock rows count as 0.
            if (onlyEmptyWarehouses)
                clause = clause.gsClauseAnd("w.WarehouseID IN (SELECT x.WarehouseID " +
                                            " FROM tdWarehouses x " +
                                            " LEFT JOIN tdWarehouseDimensions wd ON x.MainParentID = wd.WarehouseID AND x.DimensionID = wd.DimensionID " +
                                            " LEFT JOIN tdWarehouseDeviceTypes wt ON x.WarehouseDeviceType = wt.DeviceType " +
                                            " LEFT JOIN tdStockWarehouses sw ON x.WarehouseID = sw.WarehouseID " +
                                            " INNER JOIN tdWarehouseTypes ON tdWarehouseTypes.WarehouseTypeID = x.WarehouseType " +
                                            " WHERE tdWarehouseTypes.HasStocks = -1 AND 0 = (SELECT ISNULL(SUM(WarehouseQuantity), 0) " +
                                            " FROM tdStockWarehouses sw2 INNER JOIN tdStockMain sm2 ON sw2.StockMainID = sm2.StockMainID " +
                                            " WHERE sw2.WarehouseID = sw.WarehouseID) " +
                                            " GROUP BY x.WarehouseID)");

            // Limits the result to warehouse types with WarehouseDevice set to -1.
            if (onlyWarehouseDevices)
                clause = clause.gsClauseAnd("w.WarehouseType IN (SELECT wtx.WarehouseTypeID FROM tdWarehouseTypes wtx WHERE wtx.WarehouseDevice=-1)");

            return clause;
        }

        public async Task OpenStockSession(StockSessionVO stock, ProductVO product = null, int movementType = 3)
        {
            try
            {
                // A null session returns without navigation or a message.
                if (stock == null) return;

                var page = new StockSessionPage(stock);
                // The optional product and the movement type, which is 3 unless given, reach the
                // page through its PageVO and PageIntParameter properties.
                page.PageVO = product;
                page.PageIntParameter = movementType;
                await _context.Navigation.PushAsync(page, true);
            }
            catch (Exception ex)
            {

                await _comm.ShowErrorMessage(ex.Message);
            }
        }

        public async Task<StockSessionVO> StockSessionCreate(string sessionDesc = "Lagersitzung", WarehouseVO sessionWarehouse = null, string sessionOption = "StockSessionNew")
        {
            int stockCnt = 0;

            try
            {
                int idWarehouse = 0;
                // Without a warehouse, the request carries ID 0.
                if (sessionWarehouse != null)
                {
                    idWarehouse = sessionWarehouse.WarehouseID;
                }

                if (CommonFunctions.IsInternetConnected())
                {
                    var request = WebServiceRequest.SetStockSessionCreate(sessionDesc, sessionOption, idWarehouse);

                    var result = await _wsc.ExecuteRequestForResult<IntegerResult>(request);

                    stockCnt = result.ServiceMessage.Value;

                    // stockCnt holds the new session's ID. An error is raised only when the code
                    // is non-zero and no ID came back.
                    if (result.ResultCode != 0 && stockCnt == 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }

                    if (stockCnt > 0)
                    {
                        var requestWare = WebServiceRequest.GetStockSession(stockCnt);
                        var resultWare = await _wsc.ExecuteRequestForResult<StockSessionList>(requestWare);

                        if (resultWare.ResultCode != 0)
                        {
                            throw new Exception(resultWare.ErrorMessage);
                        }
                        else
                        {
                            // Returns the first session of the reply. An empty reply, or no
                            // internet connection, yields null.
                            foreach (StockSessionVO vo in resultWare.ServiceMessage)
                            {
                                return vo;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                await _comm.ShowErrorMessage(ex.Message);
                return null;
            }
        }
    }
}
