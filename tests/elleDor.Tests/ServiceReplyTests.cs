/*
 * Checks how WebServiceClientBase turns a reply text into a ServiceResult, and checks the helpers
 * of DataTypeFunctions and StringFunctions. Reply sends a fixed text through ReplyClient, whose
 * transport ignores the request, so only the client's reading of the text is tested. The first
 * test calls Parse on an XElement directly instead. The conversion test sets the static
 * jalmerexRES.Culture, which stays set for any code that runs after it; the test ends on en-US.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Devices;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// How a server reply becomes a result, and the conversions requests and replies rely on.
    /// </summary>
    public class ServiceReplyTests
    {
        /// <summary>
        /// A client whose transport hands back a fixed text.
        /// </summary>
        private class ReplyClient : WebServiceClientBase
        {
            /// <summary>
            /// Returned for every request, so the request's content never affects the result.
            /// </summary>
            private readonly string _reply;

            public ReplyClient(string reply)
            {
                _reply = reply;
            }

            public override Task<string> ExecuteRequest(WebServiceRequest webserviceRequest) => Task.FromResult(_reply);
        }

        private static ServiceResult<T> Reply<T>(string text) where T : IResult, new()
        {
            // Starts the shared platform only once; later calls return at once.
            TestApp.Platform();
            // The GetDevices arguments do not matter because ReplyClient ignores the request. The
            // test thread blocks on the async call until its result is ready.
            return Task.Run(() => new ReplyClient(text).ExecuteRequestForResult<T>(WebServiceRequest.GetDevices("", 1, "", 0))).Result;
        }

        [Fact]
        public void ServiceMessageDecidesTheCode()
        {
            // When a ServiceMessage is present, the test expects code 0 instead of the server's 7.
            // RecordCount 12 is read as given.
            var result = new ServiceResult<StringResult>();
            result.Parse(XElement.Parse("<ServiceResult><ResultCode>7</ResultCode><RecordCount>12</RecordCount><ServiceMessage>ok</ServiceMessage></ServiceResult>"));
            Assert.Equal(0, result.ResultCode);
            Assert.Equal(12, result.RecordCount);
            Assert.Equal("ok", result.ServiceMessage.Value);

            var refused = new ServiceResult<StringResult>();
            // With an ErrorMessage and an empty ServiceMessage, both the server's code -1000 and
            // its text are kept.
            refused.Parse(XElement.Parse("<ServiceResult><ResultCode>-1000</ResultCode><ErrorMessage>Wrong password</ErrorMessage><ServiceMessage/></ServiceResult>"));
            Assert.Equal(-1000, refused.ResultCode);
            Assert.Equal("Wrong password", refused.ErrorMessage);
        }

        [Fact]
        public void RepliesThatAreNotAResultBecomeMinus1000()
        {
            // Text that is not XML comes back with code -1000, and the whole reply becomes the
            // ErrorMessage.
            var text = Reply<StringResult>("Service unavailable");
            Assert.Equal(-1000, text.ResultCode);
            Assert.Equal("Service unavailable", text.ErrorMessage);

            // Without ServiceMessage the list is not read: the client reports the warning.
            var missing = Reply<DeviceList>("<ServiceResult><ResultCode>0</ResultCode></ServiceResult>");
            Assert.Equal(1, missing.ResultCode);
            Assert.Equal("WARNUNG: Keine Servicerückgabe gefunden!", missing.ErrorMessage);

            // Well-formed XML whose root is not ServiceResult also gets code -1000.
            var otherRoot = Reply<StringResult>("<Other/>");
            Assert.Equal(-1000, otherRoot.ResultCode);
        }

        [Fact]
        public void DeviceListReadsRecordsUntilAnEmptyOne()
        {
            // RecordCount 3 is taken from the reply, not counted. The third Device is empty and
            // ends the reading, so ID 6 after it never enters the list.
            var result = Reply<DeviceList>("<ServiceResult><RecordCount>3</RecordCount><ServiceMessage><Devices>" +
                "<Device><DeviceID>4</DeviceID><DeviceNumber>G-4</DeviceNumber><AddressName1>Müller</AddressName1><AddressCity>Köln</AddressCity></Device>" +
                "<Device><DeviceID>5</DeviceID><DeviceNumber>G-5</DeviceNumber></Device>" +
                "<Device></Device><Device><DeviceID>6</DeviceID></Device>" +
                "</Devices><CurrentFilterSet>MyDevices</CurrentFilterSet><CurrentOrderBySet>DeviceNumber</CurrentOrderBySet></ServiceMessage></ServiceResult>");
            Assert.Equal(0, result.ResultCode);
            Assert.Equal(3, result.RecordCount);
            Assert.Equal(new[] { 4, 5 }, result.ServiceMessage.Select(d => d.DeviceID));
            Assert.Equal("G-4", result.ServiceMessage[0].DeviceNumber);
            // The filter and sort names are read from CurrentFilterSet and CurrentOrderBySet
            // inside ServiceMessage.
            Assert.Equal("MyDevices", result.CurrentSetFilter);
            Assert.Equal("DeviceNumber", result.CurrentSetOrderBy);
        }

        [Fact]
        public void ConversionsFollowTheirCultureRules()
        {
            // Without a culture, the comma is a group separator, so "1,234.5" gives 1234.5. With
            // de-DE, the comma is the decimal mark, so "1,5" gives 1.5. Unreadable text yields 0.
            Assert.Equal(1234.5m, DataTypeFunctions.CDec("1,234.5"));
            Assert.Equal(1.5m, DataTypeFunctions.CDec("1,5", new CultureInfo("de-DE")));
            Assert.Equal(0m, DataTypeFunctions.CDec("abc"));
            // True maps to -1 as a number and as text, and "-1" reads back as true.
            Assert.Equal(-1, DataTypeFunctions.CInt(true));
            Assert.Equal("-1", DataTypeFunctions.CStr(true));
            Assert.True(DataTypeFunctions.CBool("-1"));
            Assert.False(DataTypeFunctions.CBool("off"));
            // The expected 2.6 shows that the step of 1 is applied to the tenths digit of "2.5".
            Assert.Equal(2.6m, DataTypeFunctions.IncrementNumber("2.5", 1));
            Assert.Equal(0m, DataTypeFunctions.IncrementNumber("0", 0, true));

            // Output follows the resource culture. de-DE gives two decimals with a dot for
            // grouping and a comma for decimals, and en-US gives the reverse marks.
            jalmerexRES.Culture = new CultureInfo("de-DE");
            Assert.Equal("1.234,50", DataTypeFunctions.gsFormatNumber(1234.5m));
            jalmerexRES.Culture = new CultureInfo("en-US");
            Assert.Equal("1,234.50", DataTypeFunctions.gsFormatNumber(1234.5m));
        }

        [Fact]
        public void StringFunctionsSplitEncodeAndStripHtml()
        {
            Assert.Equal(new[] { "a", "b", "c" }, StringFunctions.Split("a|b|c", "|"));
            // The separator may be several characters long, as "#-#" shows.
            Assert.Equal(new[] { "Anna", "7" }, StringFunctions.Split("Anna#-#7", "#-#"));
            // Only the round trip is fixed: the encoded text differs from the input and decodes
            // back to it.
            var encoded = StringFunctions.gsEncode("geheim");
            Assert.NotEqual("geheim", encoded);
            Assert.Equal("geheim", StringFunctions.gsDecode(encoded));
            // Tags are dropped, &nbsp; becomes a space and &amp; becomes &.
            Assert.Equal("Hallo Welt & mehr", StringFunctions.gsConvertHTML2Plain("<p>Hallo&nbsp;<b>Welt</b> &amp; mehr</p>"));
        }
    }
}
