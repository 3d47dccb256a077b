/*
 * Turns an XML reply into a plain list of estate records. Parse walks each RECORD under RECORDSET
 * and copies eight named child values into a new EstateVO. ToString dumps every entry, and
 * ItemIsLast tells whether an entry is the last one loaded while a larger total is reported. Parse
 * only appends, so items from an earlier call stay in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.Operations;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Operations
{
	public class EstateList : List<EstateVO>, IResult
	{
        /// <summary>
        /// Total count of records reported as available; Parse does not set it. With the default 0,
        /// ItemIsLast is always false, since Count is never negative.
        /// </summary>
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("RECORDSET");
            if (xeElement == null)
                return;
            foreach (XElement xeRECORD in xeElement.Elements("RECORD"))
            {
                // Only an empty-pair RECORD with no attributes matches, and break then skips every
                // RECORD after it.
                if (xeRECORD.ToString() == "<RECORD></RECORD>")
                    break;

                EstateVO voEstateVO = new EstateVO();
                voEstateVO.EstateID = xeRECORD.GetElementValueInt("EstateID");
                voEstateVO.EstateNumber = xeRECORD.GetElementValueString("EstateNumber");
                voEstateVO.EstateName = xeRECORD.GetElementValueString("EstateName");
                voEstateVO.MatchCode = xeRECORD.GetElementValueString("MatchCode");
                // Name is filled from the child Name1.
                voEstateVO.Name = xeRECORD.GetElementValueString("Name1");
                voEstateVO.Street = xeRECORD.GetElementValueString("Street");
                voEstateVO.PostalCode = xeRECORD.GetElementValueString("PostalCode");
                voEstateVO.City = xeRECORD.GetElementValueString("City");
                
                this.Add(voEstateVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (EstateVO o in this)
            {
                sb.bAppend(o.ToString(false));
                sb.bAppend("----");
            }
            return sb.sString;
        }
        #endregion

        #region Abfragen
        /// <summary>
        /// Wenn der gescrollte Eintrag der letzte ist
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool ItemIsLast(EstateVO o)
        {
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
