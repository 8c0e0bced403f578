using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The current user and the accounts of the domain or the local machine. Domain entries are
    /// kept as directory paths ("LDAP://..."), local accounts as "MACHINE\user".
    /// </summary>
    public static class ActiveDirectoryUtility
    {
        /// <summary>
        /// True when the user logged into a domain rather than onto this machine.
        /// </summary>
        public static bool IsLoginDomain()
        {
            // On a local login the domain name equals the machine name; the comparison ignores
            // case.
            return !string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetCurrentDomainUserPath()
        {
            // Builds a directory path from the current principal's distinguished name, the form
            // CurrentUserIsCreator later opens with a DirectoryEntry.
            return "LDAP://" + UserPrincipal.Current.DistinguishedName;
        }

        public static string GetLocalUserString()
        {
            return Environment.MachineName + "\\" + Environment.UserName;
        }

        public static IEnumerable<string> GetUsersOnLocalMachine()
        {
            var users = new List<string>();
            // A UserPrincipal used as the query filter limits the search to the user accounts of
            // the local machine's store. The context and the searcher are both disposed once the
            // list is built.
            using (var context = new PrincipalContext(ContextType.Machine))
            using (var searcher = new PrincipalSearcher(new UserPrincipal(context)))
            {
                foreach (Principal user in searcher.FindAll())
                {
                    users.Add(Environment.MachineName + "\\" + user.SamAccountName);
                }
            }
            return users;
        }

        /// <summary>
        /// A creator is one account: the current user's own local name or directory entry.
        /// </summary>
        public static bool CurrentUserIsCreator(string path, bool isLocalAccount)
        {
            // A local account matches by a case-insensitive string compare. A domain entry matches
            // only under a domain login, by comparing the entry's Guid with the current
            // principal's Guid.
            if (isLocalAccount)
            {
                return string.Equals(path, GetLocalUserString(), StringComparison.OrdinalIgnoreCase);
            }
            return IsLoginDomain() && new DirectoryEntry(path).Guid == UserPrincipal.Current.Guid;
        }

        /// <summary>
        /// A user entry is the current user or a group the current user belongs to.
        /// </summary>
        public static bool CurrentUserIsUser(string path, bool isLocalAccount)
        {
            // Without a domain login, even a non-local entry is compared as a local name string.
            if (isLocalAccount || !IsLoginDomain())
            {
                return CurrentUserIsCreator(path, true);
            }
            Guid guid = new DirectoryEntry(path).Guid;
            UserPrincipal current = UserPrincipal.Current;
            if (current.Guid == guid)
            {
                return true;
            }
            using (var context = new PrincipalContext(ContextType.Domain))
            {
                // Looks the entry up as a group by its Guid. An entry that is neither the user nor
                // a found group that the user is a member of gives false.
                var group = GroupPrincipal.FindByIdentity(context, IdentityType.Guid, guid.ToString());
                return group != null && current.IsMemberOf(group);
            }
        }
    }

    /// <summary>
    /// An account or group picked in the directory object picker.
    /// </summary>
    public class ActiveDirectoryObject
    {
        public string Name { get; set; }

        /// <summary>
        /// The directory path of the picked object; CurrentUserIsCreator and CurrentUserIsUser take
        /// this form for domain entries.
        /// </summary>
        public string Path { get; set; }

        public string SchemaClassName { get; set; }
    }

    /// <summary>
    /// Shows the system's directory object picker for users and groups and returns what was picked.
    /// </summary>
    public class ActiveDirectoryDialogWrapper
    {
        /// <summary>
        /// Flag values for the picker's scope, filter and option fields; PopupDialog ORs them
        /// together.
        /// </summary>
        private const uint DSOP_SCOPE_TYPE_TARGET_COMPUTER = 0x1;
        private const uint DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN = 0x2;
        private const uint DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN = 0x8;
        private const uint DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x1;
        private const uint DSOP_FILTER_USERS = 0x2;
        private const uint DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 0x8;
        private const uint DSOP_FILTER_UNIVERSAL_GROUPS_SE = 0x20;
        private const uint DSOP_FILTER_GLOBAL_GROUPS_SE = 0x80;
        private const uint DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 0x200;
        private const uint DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001;
        private const uint DSOP_DOWNLEVEL_FILTER_WORLD = 0x80000010;
        private const uint DSOP_FLAG_MULTISELECT = 0x1;

        /// <summary>
        /// The COM class of the system object picker; PopupDialog creates it and casts it to
        /// IDsObjectPicker through COM activation.
        /// </summary>
        [ComImport]
        [Guid("17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7")]
        private class DSObjectPicker
        {
        }

        /// <summary>
        /// The selection list comes back under a registered clipboard format, so its id must be
        /// looked up by name.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterClipboardFormat(string format);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        /// <summary>
        /// Starts empty, so GetSelectedActiveDirectoryObjects returns an empty array before any
        /// pick. A cancelled dialog leaves the earlier pick in place.
        /// </summary>
        private ActiveDirectoryObject[] _selected = new ActiveDirectoryObject[0];

        /// <summary>
        /// Shows the picker owned by the window; false when it was cancelled.
        /// </summary>
        public bool PopupDialog(IntPtr ownerHandle)
        {
            var scope = new DSOP_SCOPE_INIT_INFO();
            scope.cbSize = (uint)Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO));
            // One scope covers the local computer, the joined domain and the enterprise domain,
            // and is the starting scope. Its filters admit users, well-known principals and
            // security groups, plus downlevel users and the world principal.
            scope.flType = DSOP_SCOPE_TYPE_TARGET_COMPUTER | DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN | DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN;
            scope.flScope = DSOP_SCOPE_FLAG_STARTING_SCOPE;
            scope.FilterFlags.Uplevel.flBothModes = DSOP_FILTER_USERS | DSOP_FILTER_WELL_KNOWN_PRINCIPALS
                | DSOP_FILTER_UNIVERSAL_GROUPS_SE | DSOP_FILTER_GLOBAL_GROUPS_SE | DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE;
            scope.FilterFlags.flDownlevel = DSOP_DOWNLEVEL_FILTER_USERS | DSOP_DOWNLEVEL_FILTER_WORLD;

            // The scope must live in unmanaged memory because DSOP_INIT_INFO holds only a pointer
            // to it; the finally block frees it whatever happens.
            IntPtr scopePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO)));
            try
            {
                Marshal.StructureToPtr(scope, scopePtr, false);
                var init = new DSOP_INIT_INFO();
                init.cbSize = (uint)Marshal.SizeOf(typeof(DSOP_INIT_INFO));
                init.cDsScopeInfos = 1;
                init.aDsScopeInfos = scopePtr;
                init.flOptions = DSOP_FLAG_MULTISELECT;

                var picker = (IDsObjectPicker)new DSObjectPicker();
                Marshal.ThrowExceptionForHR(picker.Initialize(ref init));
                IDataObject data;
                int hr = picker.InvokeDialog(ownerHandle, out data);
                // Failure codes throw. A cancelled dialog comes back with a null data object,
                // which gives false below.
                Marshal.ThrowExceptionForHR(hr);
                if (data == null)
                {
                    return false;
                }
                _selected = ReadSelection(data);
                return true;
            }
            finally
            {
                // DestroyStructure frees what StructureToPtr allocated for the structure's fields
                // before the block itself is freed.
                Marshal.DestroyStructure(scopePtr, typeof(DSOP_SCOPE_INIT_INFO));
                Marshal.FreeHGlobal(scopePtr);
            }
        }

        public ActiveDirectoryObject[] GetSelectedActiveDirectoryObjects()
        {
            return _selected;
        }

        private static ActiveDirectoryObject[] ReadSelection(IDataObject data)
        {
            var format = new FORMATETC
            {
                cfFormat = RegisterClipboardFormat("CFSTR_DSOP_DS_SELECTION_LIST"),
                dwAspect = (uint)DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                tymed = (uint)TYMED.TYMED_HGLOBAL
            };
            var medium = new STGMEDIUM { tymed = (uint)TYMED.TYMED_HGLOBAL };
            Marshal.ThrowExceptionForHR(data.GetData(ref format, ref medium));
            // GlobalLock gives the address of the selection list inside the returned memory; its
            // first 32-bit field is the item count.
            IntPtr list = GlobalLock(medium.hGlobal);
            try
            {
                int count = Marshal.ReadInt32(list);
                int size = Marshal.SizeOf(typeof(DS_SELECTION));
                // The selections follow the two 32-bit counts.
                int offset = 8;
                var result = new ActiveDirectoryObject[count];
                for (int i = 0; i < count; i++)
                {
                    // Entries are read at strides of the marshaled DS_SELECTION size. Their
                    // strings are copied into managed strings before the memory is released.
                    var selection = (DS_SELECTION)Marshal.PtrToStructure(list + offset + i * size, typeof(DS_SELECTION));
                    result[i] = new ActiveDirectoryObject
                    {
                        Name = selection.pwzName,
                        Path = selection.pwzADsPath,
                        SchemaClassName = selection.pwzClass
                    };
                }
                return result;
            }
            finally
            {
                // Unlocks before releasing the medium, which frees the list memory; by then the
                // result array no longer depends on it.
                GlobalUnlock(medium.hGlobal);
                ReleaseStgMedium(ref medium);
            }
        }
    }
}
