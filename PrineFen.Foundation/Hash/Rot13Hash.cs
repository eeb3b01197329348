/*
 * Hashes one byte at a time: each byte is added to the running hash, then (hash << 13 | hash >>
 * 19) is subtracted from it. The int overload feeds its four bytes lowest first, bool maps to 1 or
 * 0, floats use their BitConverter bytes, and Hash(bytes) starts from zero.
 */
using System;
using System.Text;

namespace PrineFen.Foundation.Hash
{
    public static class Rot13Hash
    {
        public static int Hash( int hash, int value )
        {
            hash += (value & 0x000000FF);
            hash -= ((hash << 13) | (hash >> 19));

            hash += ((value & 0x0000FF00) >> 8);
            hash -= ((hash << 13) | (hash >> 19));

            hash += ((value & 0x00FF0000) >> 16);
            hash -= ((hash << 13) | (hash >> 19));

            hash += ((value & unchecked((int)0xFF000000)) >> 24);
            hash -= ((hash << 13) | (hash >> 19));

            return hash;
        }

        public static int Hash( int hash, float value )
        {
            return Hash( hash, BitConverter.GetBytes( value ) );
        }

        public static int Hash( int hash, bool value )
        {
            return Hash( hash, value ? 1 : 0 );
        }

        public static int Hash( int hash, byte[] bytes )
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                hash += bytes[i];
                // Example: Hash(0, {1}) gives 1, then 1 - (8192 | 0) = -8191.
                hash -= ((hash << 13) | (hash >> 19));
            }

            return hash;
        }

        public static int Hash( byte[] bytes )
        {
            return Hash( 0, bytes );
        }
    }
}
