/*
 * Holds one checklist tied to an entity record by EntityID and EntityDataID: its name, number and
 * description, header and footer texts with flags for whether to use each, a completion flag, and
 * the creating, changing and completing users. Each of its three dates has a matching FD property
 * that formats it on every read, so the text follows any later change to the date.
 */
using System;

using elleDor.Classes.Tools;
using elleDor.Common;

namespace elleDor.Services.VO.Tools
{
	/// <summary>
	/// Value object for CheckLists.
	/// </summary>
	public class CheckListVO : BaseVO
	{
		public int CheckListID { get; set; }
		public string CheckListName { get; set; }
		public string CheckListNumber { get; set; }
        public string CheckListDesc { get; set; }
        public int EntityID { get; set; }
        public int EntityDataID { get; set; }
        public string HeaderText { get; set; }
        public string FooterText { get; set; }
        public string AlternateHeaderTextDesc { get; set; }
        public string AlternateFooterTextDesc { get; set; }
        public string HeaderTextDesc { get; set; }
        public string FooterTextDesc { get; set; }
        /// <summary>
        /// These flags sit beside the header and footer texts; nothing in this class chooses
        /// between HeaderText and the alternate descriptions based on them.
        /// </summary>
        public bool UseHeaderText { get; set; }
        public bool UseFooterText { get; set; }
        public bool IsCompleted { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateFD { get { return CreationDate.gs2FullDateString(); } }

        public DateTime ChangeDate { get; set; }
        public string ChangeDateFD { get { return ChangeDate.gs2FullDateString(); } }

        public DateTime CompleteDate { get; set; }
        public string CompleteDateFD { get { return CompleteDate.gs2FullDateString(); } }

        public string CreationUser { get; set; }
        public string CreationUserName { get; set; }
        public string ChangeUser { get; set; }
        public string ChangeUserName { get; set; }
        public string CompleteUser { get; set; }
        public string CompleteUserName { get; set; }

    }
}
