/*
 * Wraps a StringBuilder that is created lazily on the first append or clear, so sString is null
 * until then rather than empty. The b-prefixed methods return true when they act; bReplace returns
 * false while no builder exists yet.
 */
using System.Text;

namespace elleDor.Classes.Tools
{

    public class FastString
    {
        private StringBuilder moSB;

        public string sString => moSB?.ToString();

        public bool bAppend(int lVal) => bAppend(lVal.ToString());

        public bool bAppend(string sString)
        {
            if (moSB == null) moSB = new StringBuilder();

            moSB.Append(sString);
            return true;
        }

        public bool bClear()
        {
            moSB = new StringBuilder();
            return true;
        }

        public bool bReplace(string sOld, string sNew)
        {
            if (moSB == null) return false;

            moSB.Replace(sOld, sNew);
            return true;
        }
    }
}
