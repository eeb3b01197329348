/*
 * Counts an enum's declared names via Enum.GetNames, so names sharing one value each count; a
 * non-enum type throws ArgumentException.
 */
using System;

namespace PrineFen.Foundation
{
    public static class Utility
    {
        public static Int32 GetEnumLength<T>()
        {
            return System.Enum.GetNames( typeof( T ) ).Length;
        }

        public static int GetEnumLength( Type enumType )
        {
            return System.Enum.GetNames( enumType ).Length;
        }
    }
}
