/*
 * Turns an XML service reply into a typed result. The outcome fields are read from child elements,
 * and the final ResultCode is decided by whether a ServiceMessage element is present. That element
 * is handed to a fresh T to parse its payload, along with the filter, order and scan position.
 * ToString renders every field plus the payload as a multi-line text block.
 */
using elleDor.Classes.Tools;
using System;
using System.Text;
using System.Xml.Linq;

namespace elleDor.Interfaces
{
    /// <summary>
    /// T must implement IResult and have a parameterless constructor, so Parse can create and fill
    /// it.
    /// </summary>
    public class ServiceResult<T> where T : IResult, new()
    {
        public int ResultCode { get; set; }
        public int RecordCount { get; set; }
        public String ReturnValue { get; set; }
        public T ServiceMessage { get; set; }
        public String WarnMessage { get; set; }
        public String ErrorMessage { get; set; }
        public string CurrentSetFilter{ get; set; }
        public string CurrentSetOrderBy{ get; set; }
        public int CurrentScanRecordID { get; set; }

        public void Parse(XElement serviceResult)
        {
            ResultCode = serviceResult.GetElementValueInt("ResultCode");
            RecordCount = serviceResult.GetElementValueInt("RecordCount");
            ReturnValue = serviceResult.GetElementValueString("ReturnValue");
            WarnMessage = serviceResult.GetElementValueString("WarnMessage");
            ErrorMessage = serviceResult.GetElementValueString("ErrorMessage");

            var element = serviceResult.Element("ServiceMessage");

            // The code read from the reply is kept only when it is -1000, and then ErrorMessage is
            // made non-null. Any other value is overwritten: 0 if ServiceMessage exists, else 1
            // with a warning text. For example, a reply with ResultCode 5 and a ServiceMessage
            // ends as 0.
            if (ResultCode == -1000)
                ErrorMessage = ErrorMessage ?? "";
            else if (element != null)
                ResultCode = 0;
            else
            {
                ResultCode = 1;
                ErrorMessage = "WARNUNG: Keine Servicerückgabe gefunden!";
            }

            // A fresh T is built on every call, so an earlier message never leaks into this
            // result. Parse is called only when the element is present.
            ServiceMessage = new T();
            if (element != null)
            {
                ServiceMessage.Parse(element);

                // These are read from inside ServiceMessage, not the outer element. With no
                // ServiceMessage they keep whatever an earlier Parse call set.
                CurrentSetFilter = element.GetElementValueString("CurrentFilterSet");
                CurrentSetOrderBy = element.GetElementValueString("CurrentOrderBySet");
                CurrentScanRecordID = element.GetElementValueInt("CurrentScanRecordID");
            }
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"===> ServiceResult<{typeof(T).Name}> ===>");
            sb.AppendLine($"ResultCode: {ResultCode}");
            sb.AppendLine($"RecordCount: {RecordCount}");
            sb.AppendLine("ReturnValue: " + ReturnValue);
            sb.AppendLine("WarnMessage: " + WarnMessage);
            sb.AppendLine("ErrorMessage : " + ErrorMessage);
            sb.AppendLine("-------------------------");
            // Parse must have run first, since ServiceMessage is only assigned there.
            sb.AppendLine(ServiceMessage.ToString());
            sb.AppendLine($"<=== ServiceResult<{typeof(T).Name}> <===");
            return sb.ToString();
        }
    }
}
