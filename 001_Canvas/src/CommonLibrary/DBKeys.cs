/*
 * Defines one shared string constant whose value matches its own name.
 */
using System;

namespace Canvas.CommonLibrary
{
    public static class DBKeys
    {
        public const String LAST_LOGIN = "LAST_LOGIN";
    }
}
