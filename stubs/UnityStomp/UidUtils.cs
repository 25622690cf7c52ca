// Stand-in for UnityStomp's UidUtils (a STOMP messaging package): random ids.
using System;

namespace UnityStomp
{
    public class UidUtils
    {
        static readonly Random random = new Random();

        public static string getRandomString(int n)
        {
            return pick("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", n);
        }

        public static string getRandomNumber(int n)
        {
            return pick("0123456789", n);
        }

        static string pick(string chars, int n)
        {
            var s = new char[n];
            for (int i = 0; i < n; i++)
            {
                s[i] = chars[random.Next(chars.Length)];
            }
            return new string(s);
        }
    }
}
