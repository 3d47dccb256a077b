/*
 * Result types fill themselves from an XML root element.
 */
using System.Xml.Linq;

namespace elleDor.Interfaces {
    public interface IResult {
        void Parse(XElement root);
    }
}
