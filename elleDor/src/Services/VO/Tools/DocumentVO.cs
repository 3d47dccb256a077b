/*
 * Holds one document: its IDs, type, descriptions, path, creating user and creation date, plus its
 * content as raw bytes and as a Base64 string.
 */
using System;
using elleDor.Common;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for Document
    /// </summary>
    public class DocumentVO : BaseVO
    {
        public int DocumentID { get; set; }
        public int DocumentType { get; set; }
        public int PrivateDocID { get; set; }
        public string DocumentDesc { get; set; }
        public string DocumentTypeDesc { get; set; }
        public string DocumentPath { get; set; }
        public string TypeDescription { get; set; }
        public string CreationUser { get; set; }
        public string CreationUserName { get; set; }

        /// <summary>
        /// Formats CreationDate on each read, passing false to gs2DateTimeString.
        /// </summary>
        public string CreationDateFD { get { return CreationDate.gs2DateTimeString(false); } }
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// DocumentData and DocumentBase64 are separate properties; this class does not derive one
        /// from the other or keep them in step.
        /// </summary>
        public byte[] DocumentData { get; set; }
        public string DocumentBase64 { get; set; }
    }
}
