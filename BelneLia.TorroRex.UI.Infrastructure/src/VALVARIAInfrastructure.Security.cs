/*
 * Declares flag enums for where and which directory objects to search, and a three-level access
 * type.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.AccessControl;
using System.Xml.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure {
    [Flags]
    public enum Locations {
        None = 0,
        LocalComputer = 0x0001,
        JoinedDomain = 0x0002,
        EnterpriseDomain = 0x0004,
        GlobalCatalog = 0x0008,
        ExternalDomain = 0x0010,
        Workgroup = 0x0020,
        UserEntered = 0x0040,
        /// <summary>
        /// 0x007F is the OR of all seven location bits.
        /// </summary>
        All = 0x007F
    }

    [Flags]
    public enum ObjectTypes {
        None = 0,
        Users = 0x0001,
        Groups = 0x0002,
        Computers = 0x0004,
        Contacts = 0x0008,
        BuiltInGroups = 0x0010,
        WellKnownPrincipals = 0x0020,
        /// <summary>
        /// 0x003F is the OR of all six object type bits.
        /// </summary>
        All = 0x003F
    }

    /// <summary>
    /// Values start at 1, so default(UserAccessType), zero, matches no member.
    /// </summary>
    public enum UserAccessType {
        ReadWrite = 1,
        ReadOnly = 2,
        None = 3
    }

   
}
