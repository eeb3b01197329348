/*
 * Draws uniform integers below maxValue from a cryptographic generator shared by all instances.
 */
using System;
using System.Security.Cryptography;

namespace BelriTra
{
    internal class SlotRng_Crypto : SlotRng
    {
        public SlotRng_Crypto(int[] weights) : base(weights) { }

        public override int Next(int maxValue)
        {
            byte[] bytes = new byte[4];
            Int32 value;
            long max;
            // Rejection sampling: with maxValue 6, 2^31 mod 6 is 2, so values from 2147483646 up
            // are redrawn and the remaining range divides evenly, avoiding modulo bias.
            do
            {
                _rng.GetBytes(bytes);
                value = BitConverter.ToInt32(bytes, 0) & 0x7fffffff;
                max = 0x80000000; //0x7fffffff + 1 == 0x80000000
            } while (value >= max - (max % maxValue));
            return value % maxValue;
        }

        static private RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();
    }
}
