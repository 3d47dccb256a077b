/*
 * Holds one contact person of an address as settable properties. Only ContactID and Matchcode get
 * values in the constructor, while the other strings start as null.
 */
using System;

namespace elleDor.Services.VO.Tools.Addresses
{
  public class AddressContactVO : BaseVO
  {
    public int ContactID { get; set; }
    public int AddressID { get; set; }
    public string ContactNumber { get; set; }
    public string Matchcode { get; set; }
    public string AddrTitle { get; set; }
    public string Department { get; set; }
    public string DepartmentDesc { get; set; }
    public string ContactGroup { get; set; }
    public string ContactGroupDesc { get; set; }
    public string PositionDesc { get; set; }
    public string ContactTitleDesc { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CompanyStreet { get; set; }
    public string CompanyPostalCode { get; set; }
    public string CompanyCity { get; set; }
    public string CompanyCountry { get; set; }
    public string PhoneNr { get; set; }
    public string FaxNr { get; set; }
    public string MobilePhone { get; set; }
    public string EMail { get; set; }
    public string Homepage { get; set; }
    public string MemoText { get; set; }
    public bool MainContact { get; set; }

    public AddressContactVO()
        : base()
    {
      // ContactID gets 0, which is also the int default. Matchcode becomes an empty string rather
      // than null, but FirstName, LastName and the other strings get no such start value and stay
      // null until set.
      ContactID = 0;
      Matchcode = String.Empty;
    }
  }

}
