/*
 * Holds one address record as settable properties. The constructor gives AddressID and Matchcode
 * start values and leaves every other member at its type default.
 */
using System;

namespace elleDor.Services.VO.Tools.Addresses
{
  public class AddressVO : BaseVO
  {
    public int AddressID { get; set; }
    public bool IsFavorite { get; set; }
    public bool IsPrivateAddress { get; set; }
    public bool InActive { get; set; }

    public string AddressNumber { get; set; }
    public string AddrTitle { get; set; }
    public string ContactName { get; set; }
    public string FormOfAddress { get; set; }
    public string Matchcode { get; set; }
    public string Name1 { get; set; }
    public string Name2 { get; set; }
    public string Street { get; set; }
    public string Street2 { get; set; }
    public string Country { get; set; }
    public string City { get; set; }
    public string PostalCode { get; set; }
    public string POPostalCode { get; set; }
    public string POBox { get; set; }
    public string POCity { get; set; }
    public string PhoneNr { get; set; }
    public string PhoneNr2 { get; set; }
    public string PhoneNrPrivate { get; set; }
    public string FaxNr { get; set; }
    public string MobilePhone { get; set; }
    public string EMail { get; set; }
    public string Homepage { get; set; }
    public string MemoText { get; set; }
    public string Language { get; set; }
    /// <summary>
    /// Map coordinates are kept as strings, so any numeric use needs a parse, and an unset
    /// coordinate is null rather than zero.
    /// </summary>
    public string MapLat { get; set; }
    public string MapLng { get; set; }

    public AddressVO()
      : base()
    {
      // AddressID starts at 0 and Matchcode at an empty string. Name1, Street, City and the other
      // strings stay null until set, and the three flags start false.
      AddressID = 0;
      Matchcode = String.Empty;
    }
  }
}
