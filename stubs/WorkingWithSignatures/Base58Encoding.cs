// Stand-in for Base58Encoding of the signing sample (namespace WorkingWithSignatures): Bitcoin's Base58 text of bytes.
using System.Numerics;

namespace WorkingWithSignatures
{
    public static class Base58Encoding
    {
        const string Digits = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";

        public static string Encode(byte[] data)
        {
            BigInteger n = 0;
            foreach (byte b in data)
                n = n * 256 + b;
            string s = "";
            while (n > 0)
            {
                s = Digits[(int)(n % 58)] + s;
                n /= 58;
            }
            for (int i = 0; i < data.Length && data[i] == 0; i++)
                s = "1" + s;
            return s;
        }
    }
}
