/*
 * Three small results each read the concatenated text of the response root: one keeps it as a
 * string, one converts it with DataTypeFunctions.CInt, and one splits it into a string dictionary.
 */
using System;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results
{
  public class DictonaryStringListResult : IResult
  {
    public System.Collections.Generic.Dictionary<string, string> Value { get; set; }

    public void Parse(XElement root)
    {
      var sTemp = root.Value;

      if (!sTemp.IsNoE()) 
      {
        Value = new System.Collections.Generic.Dictionary<string, string>();

        // Text such as "a#-#1;b#-#2" is read as entries split on ";" and key/value pairs split on
        // "#-#", giving a→1 and b→2. A repeated key makes Dictionary.Add throw.
        var sTempParts = StringFunctions.Split(sTemp, ";");

        if (sTempParts.Length > 0)
        {
          foreach (var item in sTempParts)
          {
            var sItemparts = StringFunctions.Split(item, "#-#");
            Value.Add(sItemparts[0], sItemparts[1]);
          }
        }
      }
    }
  }

  public class StringResult : IResult
  {
    public string Value { get; set; }

    public void Parse(XElement root)
    {
      Value = root.Value;
    }
  }

  public class IntegerResult : IResult
  {
    public int Value { get; set; }

    public void Parse(XElement root)
    {
      Value = DataTypeFunctions.CInt(root.Value);
    }
  }
}
