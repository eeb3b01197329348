/*
 * Hashes by feeding one byte at a time into hash = hash * _n1 + byte + _n2, wrapping on overflow.
 * The int overload feeds its four bytes lowest first, bool maps to 1 or 0, the float overload uses
 * its BitConverter bytes, and Hash(bytes) starts from zero.
 */
using System;
using System.Text;

namespace PrineFen.Foundation.Hash
{
    public static class LyHash
    {
        const int _n1 = 1664525;
        const int _n2 = 1013904223;

        public static int Hash( int hash, int value )
        {
            hash = hash * _n1 + (value & 0x000000FF) + _n2;
            hash = hash * _n1 + ((value & 0x0000FF00) >> 8) + _n2;
            hash = hash * _n1 + ((value & 0x00FF0000) >> 16) + _n2;
            hash = hash * _n1 + ((value & unchecked((int)0xFF000000)) >> 24) + _n2;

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
                // Example: Hash(0, {1}) is 0 * _n1 + 1 + _n2 = 1013904224.
                hash = hash * _n1 + bytes[i] + _n2;
            }
            return hash;
        }

        public static int Hash( byte[] bytes )
        {
            return Hash( 0, bytes );
        }
    }
}
