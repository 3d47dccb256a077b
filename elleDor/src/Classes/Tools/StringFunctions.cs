/*
 * String helpers with 1-based InStr and Mid positions, null-tolerant Replace and Split, AES
 * encoding of strings, and HTML-to-plain-text conversion. gsEncode and gsDecode share the key
 * built by msGetKey. They also share one layout: a 16-byte IV followed by the ciphertext, all in a
 * single Base64 string. gsConvertHTML2Plain chains InStr, Mid and Replace with FastString to strip
 * tags, then HTML-decodes what remains. When encoding or decoding throws, the exception message is
 * returned in place of the result.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace elleDor.Classes.Tools
{
    public class StringFunctions
    {
        /// <summary>
        /// IV length in bytes, matching the AES block size; it is also the starting value of the
        /// counter in msGetKey.
        /// </summary>
        public const int C_IVLength = 16;
        /// <summary>
        /// Key length in characters; 32 single-byte characters give a 256-bit AES key.
        /// </summary>
        public const int C_KeyLength = 32;
        public const int C_MaxKeyLength = 120;

       
        /// <summary>
        /// Returns a 1-based position, or 0 when not found, using ordinal comparison. An lStart
        /// below 2 searches from the beginning. For example, InStr(-1, "abcabc", "c") gives 3, and
        /// InStr(4, "abcabc", "c") searches from index 3 and gives 6.
        /// </summary>
        public static int InStr(int lStart = -1, string sVal = "", string sFind = "")
        {
            if (sVal == null) return 0;

            if (lStart < 2) return sVal.IndexOf(sFind, StringComparison.Ordinal) + 1;

            if (sVal.Length < lStart) return 0;
            else return sVal.IndexOf(sFind, lStart - 1, StringComparison.Ordinal) + 1;
        }

        /// <summary>
        /// A call with three string arguments binds to the three-parameter Replace below, because
        /// that overload needs no default; this version is chosen only when bBinaryMode is passed.
        /// </summary>
        public static string Replace(string sExpression, string sFind, int lReplace, bool bBinaryMode = true) => Replace(sExpression, sFind, lReplace.ToString(), bBinaryMode);

        public static string Replace(string sExpression, string sFind, string sReplace, bool bBinaryMode = true)
        {

            if (sExpression == null) return "";

            if (DataTypeFunctions.IsNull(sFind)) return sExpression;

            if (DataTypeFunctions.IsNull(sReplace)) sReplace = "";

            return sExpression.Replace(sFind, sReplace);
        }

        /// <summary>
        /// Splits with Regex.Split after escaping backslash, $, ., +, ?, |, (, ) and * in the
        /// delimiter so they match literally; for example, Split("1.2.3", ".") gives 1, 2, 3. A
        /// null sVal gives a one-element array holding an empty string.
        /// </summary>
        public static string[] Split(string sVal, string sDelimiter)
        {

            if (sVal == null) return new string[] { "" };

            // Backslash is escaped first so the backslashes added by the later replacements are
            // not doubled again.
            sDelimiter = Replace(sDelimiter, "\\", "\\\\");
            sDelimiter = Replace(sDelimiter, "$", "\\$");
            sDelimiter = Replace(sDelimiter, ".", "\\.");
            sDelimiter = Replace(sDelimiter, "+", "\\+");
            sDelimiter = Replace(sDelimiter, "?", "\\?");
            sDelimiter = Replace(sDelimiter, "|", "\\|");
            sDelimiter = Replace(sDelimiter, "(", "\\(");
            sDelimiter = Replace(sDelimiter, ")", "\\)");
            sDelimiter = Replace(sDelimiter, "*", "\\*");

            return Regex.Split(sVal, sDelimiter);
        }

        /// <summary>
        /// Reverses gsEncode. The Base64 input is read as 16 IV bytes followed by ciphertext, the
        /// same 32-character key is rebuilt, and the plaintext is decoded as UTF-8. Null or empty
        /// input gives an empty string.
        /// </summary>
        public static string gsDecode(string sString)
        {
            string gsDecode;

            try
            {
                if (string.IsNullOrEmpty(sString)) return string.Empty;


                var aesProvider = new RijndaelManaged();
                int iIvLength = C_IVLength;
                byte[] bIv = new byte[iIvLength];
                byte[] bKey = null;
                byte[] bValue = Convert.FromBase64String(sString);

                var sKey = msGetKey();
                while (sKey.Length < C_KeyLength) sKey += sKey;
                sKey = sKey.Substring(0, C_KeyLength);

                bKey = Encoding.UTF8.GetBytes(sKey);
                
                var oStream = new MemoryStream(bValue);
                // Consumes the IV prefix so the CryptoStream starts reading at the first
                // ciphertext byte.
                oStream.Read(bIv, 0, iIvLength);

                aesProvider.IV = bIv;
                aesProvider.Key = bKey;

                var cryptoStream = new CryptoStream(oStream,
                                                     aesProvider.CreateDecryptor(bKey, bIv),
                                                     CryptoStreamMode.Read);

                // The buffer is the size of the ciphertext, which padding makes at least as long
                // as the plaintext; decryptedByteCount then trims the result to the bytes actually
                // produced.
                var resultBytes = new byte[Convert.ToInt32(oStream.Length) - iIvLength];

                var decryptedByteCount = cryptoStream.Read(resultBytes, 0, resultBytes.Length);


                cryptoStream.Close();
                aesProvider.Clear();

                gsDecode = Encoding.UTF8.GetString(resultBytes, 0, decryptedByteCount);
            }
            catch (Exception ex)
            {
                gsDecode = ex.Message;
            }

            return gsDecode;
        }

        /// <summary>
        /// Encrypts with the derived key and a new random IV on each call, so the same input gives
        /// different outputs. The IV is written ahead of the ciphertext, and the whole buffer is
        /// Base64-encoded.
        /// </summary>
        public static string gsEncode(string sString)
        {
            string gsEncode;

            try
            {
                var aesProvider = new RijndaelManaged();
                byte[] bKey = null;
                byte[] bIv = null;
                byte[] bValue = null;
                var oStream = new MemoryStream();
                byte[] bCryptoValue = null;


                var sKey = msGetKey();
                while (sKey.Length < C_KeyLength) sKey += sKey;
                sKey = sKey.Substring(0, C_KeyLength);

                bKey = Encoding.Default.GetBytes(sKey);
                aesProvider.Key = bKey;
                aesProvider.GenerateIV();
                bIv = aesProvider.IV;

                oStream.Write(bIv, 0, bIv.Length);

                var oCryptoStream = new CryptoStream(oStream,
                                                        aesProvider.CreateEncryptor(bKey, bIv),
                                                        CryptoStreamMode.Write);

                bValue = Encoding.Default.GetBytes(sString);
                oCryptoStream.Write(bValue, 0, bValue.Length);
                // FlushFinalBlock writes the padded last block before ToArray reads the buffer;
                // without it the output would be cut short.
                oCryptoStream.FlushFinalBlock();
                bCryptoValue = oStream.ToArray();

                oCryptoStream.Close();
                aesProvider.Clear();

                gsEncode = Convert.ToBase64String(bCryptoValue);
            }
            catch (Exception ex)
            {
                gsEncode = ex.Message;
            }

            return gsEncode;
        }


        /// <summary>
        /// Builds the key string from fixed loop bounds only. The counter runs from C_IVLength to
        /// C_MaxKeyLength, and each multiple of 5 adds one character computed from the counter and
        /// its parity, so every call returns the same string.
        /// </summary>
        private static string msGetKey()
        {
            string gsKeyCode = "";
            byte[] bKey = new byte[1];
            byte ii = C_IVLength;

            while (ii <= C_MaxKeyLength)
            {
                if (ii % 5 == 0)
                {
                    byte sProtAscii;
                    if (ii % 2 != 0)
                        sProtAscii = Convert.ToByte(ii + 1);
                    else
                        sProtAscii = Convert.ToByte(ii - 2);

                    bKey[0] = sProtAscii;
                    gsKeyCode += Encoding.UTF8.GetString(bKey);
                }

                ii = Convert.ToByte(ii + 1);
            }

            return gsKeyCode;
        }

        public static int Len(string sVal)
        {
            return sVal.Length;
        }

        public static string Mid(string sVal, int lStart)
        {
            // A length of -1 means "to the end of the string".
            return Mid(sVal, lStart, -1);
        }

        /// <summary>
        /// Uses 1-based positions. An lStart below 1 returns the whole string, an lStart past the
        /// end returns an empty string, and a length that runs past the end is clipped. For
        /// example, Mid("abcdef", 2, 3) gives "bcd", and Mid("abcdef", 5, 10) gives "ef".
        /// </summary>
        public static string Mid(string sVal, int lStart, int lLen)
        {
            if (sVal == null) return string.Empty;

            if (lStart > sVal.Length) return string.Empty;

            if (lStart < 1) return sVal;

            if (lLen == -1) return sVal.Substring((lStart) - 1);

            if ((lLen + lStart) - 1 > sVal.Length) return sVal.Substring((lStart) - 1);

            //adjust for strings beginning at zero, not 1
            return sVal.Substring((lStart) - 1, lLen);
        }


        public static string Replace(string sExpression, string sFind, string sReplace)
        {

            if (sExpression == null) return string.Empty;

            if (DataTypeFunctions.IsNull(sFind)) return sExpression;

            if (DataTypeFunctions.IsNull(sReplace)) sReplace = string.Empty;

            return sExpression.Replace(sFind, sReplace);
        }

        public static string gsDecodeStringHTML(string sValue)
        {
            return HttpUtility.HtmlDecode(sValue);
        }
        

        /// <summary>
        /// Strips tags by walking the text one character at a time: everything from '&lt;' through
        /// the matching '&gt;' is dropped, other characters are kept, and entities are decoded at
        /// the end. First, text before a &lt;body tag is cut off, &amp;nbsp; becomes a space, and
        /// CDATA markers are removed. For example, "&lt;p&gt;a &amp;amp; b&lt;/p&gt;" becomes "a
        /// &amp; b".
        /// </summary>
        public static string gsConvertHTML2Plain(string sHtml)
        {
            FastString oString = new FastString();

            var iStart = InStr(-1, sHtml, "<body");
            if (iStart > 0) sHtml = Mid(sHtml, iStart);

            string sString = Replace(Replace(Replace(sHtml, "&nbsp;", " "), "<![CDATA[", ""), "]]>", "");

            // bClear creates the builder, so the result is an empty string rather than null when
            // no character is kept.
            oString.bClear();
            var bFlag = true;

            for (int i = 1; i <= sString.Length; ++i)
            {
                var sChar = StringFunctions.Mid(sString, i, 1);
                switch (sChar)
                {
                    case "<":
                        bFlag = false;
                        break;

                    case ">":
                        bFlag = true;
                        break;
                }
                if (bFlag && sChar != ">")
                {
                    oString.bAppend(sChar);
                }
            }

            return StringFunctions.gsDecodeStringHTML(oString.sString);
        }

    }
}
