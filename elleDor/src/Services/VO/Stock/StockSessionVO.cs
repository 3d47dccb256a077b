/*
 * Holds the header data of one stock session: its ID, division, description, user, movement type,
 * process mode, a read-only flag, and edit and movement dates with their display text.
 */
using System;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Stock
{
    public class StockSessionVO : BaseVO
    {
        public int SessionID { get; set; }
        public int DivisionNr { get; set; }

        public string SessionDesc { get; set; }
        public DateTime EditDate { get; set; }
        public DateTime MovementDate { get; set; }
        public int ProcessMode { get; set; }
        public string UserInitials { get; set; }
        public string UserName { get; set; }
        public int MovementType { get; set; }
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Both date texts are derived on each read from the matching DateTime, so they always
        /// reflect the current property values.
        /// </summary>
        public string EditDateD { get { return EditDate.gs2DateString(); } }
        public string MovementDateD { get { return MovementDate.gs2DateString(); } }
    }
}
