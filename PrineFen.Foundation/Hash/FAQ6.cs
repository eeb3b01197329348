/*
 * Integer hashing in two stages: Hash1 folds input into a running hash one byte at a time by
 * adding the byte, adding the hash shifted left 10, then XORing in the hash shifted right 6. Hash2
 * applies a final shift-add-XOR mix. Hash(bytes) starts from zero and runs both; chained Hash1
 * calls get that final mix only by calling Hash2. The int overload feeds its four bytes lowest
 * first.
 */
using System;
using System.Text;

namespace PrineFen.Foundation.Hash
{
    public static class FAQ6
    {
        public static int Hash1( int hash, int value )
        {
            hash += (value & 0x000000FF);
            hash += (hash << 10);
            hash ^= (hash >> 6);

            hash += ((value & 0x0000FF00) >> 8);
            hash += (hash << 10);
            hash ^= (hash >> 6);

            hash += ((value & 0x00FF0000) >> 16);
            hash += (hash << 10);
            hash ^= (hash >> 6);

            hash += ((value & unchecked((int)0xFF000000)) >> 24);
            hash += (hash << 10);
            hash ^= (hash >> 6);

            return hash;
        }

        public static int Hash1( int hash, float value )
        {
            return Hash1( hash, BitConverter.GetBytes( value ) );
        }

        public static int Hash1( int hash, bool value )
        {
            // true hashes the same as the int 1, false as 0.
            return Hash1( hash, value ? 1 : 0 );
        }

        public static int Hash1( int hash, byte[] bytes )
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                // Example: Hash1(0, {1}) gives 1, then 1 + 1024 = 1025, then 1025 ^ 16 = 1041.
                hash += bytes[i];
                hash += (hash << 10);
                hash ^= (hash >> 6);
            }

            return hash;
        }

        public static int Hash2( int hash )
        {
            hash += (hash << 3);
            hash ^= (hash >> 11);
            hash += (hash << 15);
            return hash;
        }

        public static int Hash( byte[] bytes )
        {
            return Hash2( Hash1( 0, bytes ) );
        }
    }
}
