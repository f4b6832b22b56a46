/*
 * Flag values; All is 3 (Objects plus Arrays), so Auto's bit 4 lies outside All.
 */
using System;

namespace Newtonsoft.Json
{
    [Flags]
    public enum TypeNameHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        Auto = 4,
        All = 3
    }
}
