/*
 * Bits for user kinds; UsersAndGroups (3) is User (1) ORed with Group (2).
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [Flags]
    public enum UserType
    {
        Invalid = 0,
        User = 1,
        Group = 2,
        UsersAndGroups = 3
    }
}
