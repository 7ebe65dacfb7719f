/*
 * Converts between bytes and hex text: a byte range becomes uppercase two-digit hex, a string
 * becomes the hex of its UTF-16 little-endian encoding, and hex pairs parse back into bytes.
 */
using System;
using System.Text;

namespace Devices {
    class CommonFuncs {
        public static string ByteArray2Hex(byte[] inarr, int pos, int size) {
            string rez = "";
            string t = "";
            for (int i = pos; i < pos + size; i++) {
                t = Convert.ToString(inarr[i], 16);
                if (t.Length == 1) t = "0" + t;
                rez += t;
            }
            return rez.ToUpper();
        }

        /// <summary>
        /// For example, "1A" becomes the bytes 31 00 41 00 and so "31004100".
        /// </summary>
        public static string GetUnicodeValue(string s) {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            byte[] conv = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
            return CommonFuncs.ByteArray2Hex(conv, 0, conv.Length);
        }

        public static byte[] String2ByteArray(string ins) {
            byte[] outs = new byte[ins.Length / 2];
            // Reads two characters at a time as one hex byte; with an odd length, the last
            // character is never read.
            for (int i = 0; i < ins.Length - 1; i += 2) {
                string temp = ins.Substring(i, 1) + ins.Substring(i + 1, 1);
                outs[i / 2] = Convert.ToByte(temp, 16);
            }
            return outs;
        }
    }
}
