/*
 * Builds, edits and reads an XML string that records who may use an item: a root created as
 * "Users" that holds "User", "Creator" and "Seller" children, described by Path and DisplayText
 * attributes (DataSource and Name for sellers). Each editing method takes the serialized string,
 * falls back to a freshly created empty root when it is null or empty, parses it with
 * VALVARIAXmlDataHelper, changes the child list and in most cases returns the element's OuterXml,
 * so callers must keep the returned string for the change to last. When ActiveDirectoryUtility
 * reports a domain login, entries are described from DirectoryEntry lookups of their paths;
 * otherwise creators are stored as local accounts marked IsLocal. The reading methods turn the
 * stored creators and sellers into an access decision for the current user through
 * ActiveDirectoryUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BelneLia.TorroRex.Localization;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// All members are static and keep no state between calls, so every call parses its input
    /// string afresh and works on its own copy of the XML.
    /// </summary>
    public class PrivilegeStringHelper
    {
        /// <summary>
        /// Appends a User child for a directory path, but only under a domain login; otherwise the
        /// string comes back re-serialized with no new child. No duplicate check is made, so adding
        /// the same path twice yields two User children.
        /// </summary>
        public static string AddPrivilegeInformation(string original, string newprivilege)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            if (element != null)
            {
                try
                {
                    // Any exception thrown while binding the directory entry or reading its
                    // properties is swallowed, so the caller gets the XML without the new user
                    // instead of an error.
                    if (ActiveDirectoryUtility.IsLoginDomain())
                    {
                        DirectoryEntry entry = new DirectoryEntry(newprivilege);

                        XmlElement subelement = helper.CreateElement("User");
                        subelement.SetAttribute("Path", newprivilege);
                        // The first value of the directory's displayName property is preferred;
                        // entries without it fall back to the entry's Name.
                        if (entry.Properties.Contains("displayName"))
                        {
                            string display = entry.Properties["displayName"][0].ToString();
                            subelement.SetAttribute("DisplayText", display);
                        }
                        else
                        {
                            subelement.SetAttribute("DisplayText", entry.Name);
                        }
                        element.AppendChild(subelement);
                    }
                }
                catch (Exception)
                {
                    // Do nothing here
                }

                return element.OuterXml;
            }
            else
            {
                // A string that does not parse to an element is handed back exactly as given.
                return original;
            }
        }

        /// <summary>
        /// Produces the empty root used as a fallback by nearly every method here, so a null or
        /// empty input behaves like a list with no users, creators or sellers.
        /// </summary>
        public static string CreateEmptyPrivilegeInformation()
        {
            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement root = helper.CreateElement("Users");
            return helper.ExportFormatXmlString(root);
        }

        /// <summary>
        /// Builds a new string holding a single Seller child; GetAccessType treats a string with
        /// sellers but no creators as read-only.
        /// </summary>
        public static string CreateCommoncialLibraryPrivilegeInformation(string datasource, string seller)
        {
            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement root = helper.CreateElement("Users");
            XmlElement subnode = helper.CreateElement("Seller");
            subnode.SetAttribute("DataSource", datasource);
            subnode.SetAttribute("Name", seller);
            root.AppendChild(subnode);
            return helper.ExportFormatXmlString(root);
        }

        /// <summary>
        /// True only when the string parses to an element that has at least one child and a User
        /// child is found among them; a string holding only Creator or Seller children gives false.
        /// </summary>
        public static bool HasPrivilegeInformation(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                return false;
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            if (element != null && element.ChildNodes.Count > 0)
            {
                if (helper.GetSubNodeByName(element, "User") == null)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the first non-Creator child whose Path equals removeprivilege in a
        /// case-sensitive ordinal comparison; further children with the same Path are left in
        /// place.
        /// </summary>
        public static string RemovePrivilegeInformation(string original, string removeprivilege)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            // An element with no children, or one that did not parse, returns the original string,
            // which for an empty input is the fallback root.
            if (element != null && element.ChildNodes.Count > 0)
            {
                XmlNode removenode = null;
                foreach (XmlNode item in element.ChildNodes)
                {
                    if (!string.Equals(item.Name, "Creator"))
                    {
                        if (string.Equals(helper.GetAttributesValue(item, "Path"), removeprivilege))
                        {
                            removenode = item;
                            break;
                        }
                    }
                }

                // The removal happens after the loop has ended, because changing ChildNodes while
                // the foreach enumerates it would disturb the enumeration.
                if (removenode != null)
                {
                    element.RemoveChild(removenode);
                }
                return element.OuterXml;
            }
            else
            {
                return original;
            }
        }

        /// <summary>
        /// Mirrors RemovePrivilegeInformation with the filter reversed: User children are skipped,
        /// so the first Creator (or other non-User child) whose Path matches is removed.
        /// </summary>
        public static string RemoveCreatorInformation(string original, string removeprivilege)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            if (element != null && element.ChildNodes.Count > 0)
            {
                XmlNode removenode = null;
                foreach (XmlNode item in element.ChildNodes)
                {
                    if (!string.Equals(item.Name, "User"))
                    {
                        if (string.Equals(helper.GetAttributesValue(item, "Path"), removeprivilege))
                        {
                            removenode = item;
                            break;
                        }
                    }
                }

                if (removenode != null)
                {
                    element.RemoveChild(removenode);
                }
                return element.OuterXml;
            }
            else
            {
                return original;
            }
        }

        /// <summary>
        /// Replaces the creator with creatorpath. An empty creatorpath returns the parsed XML
        /// unchanged; otherwise the Creator node returned by GetSubNodeByName is removed before the
        /// new one is appended, so with several Creator children the others stay.
        /// </summary>
        public static string SetCreator(string original, string creatorpath)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);

            if (string.IsNullOrEmpty(creatorpath))
            {
                return element.OuterXml;
            }

            XmlNode creatornode = helper.GetSubNodeByName(element, "Creator");
            if (creatornode != null)
            {
                element.RemoveChild(creatornode);
            }

            // Under a domain login the new Creator is described from a directory lookup of
            // creatorpath, using displayName when present and the entry's Name otherwise.
            if (ActiveDirectoryUtility.IsLoginDomain())
            {
                DirectoryEntry creatorentry = new DirectoryEntry(creatorpath);

                bool exists = false;
                foreach (XmlNode item in element.ChildNodes)
                {
                    if (!string.Equals(item.Name, "Creator"))
                    {
                        // Comparing directory Guids matches the same account even when two paths
                        // are written differently; each comparison opens a new DirectoryEntry for
                        // the stored Path.
                        if (object.Equals(new DirectoryEntry(helper.GetAttributesValue(item, "Path")).Guid, creatorentry.Guid))
                        {
                            exists = true;
                            break;
                        }
                    }
                }

                XmlElement subelement = helper.CreateElement("Creator");
                subelement.SetAttribute("Path", creatorpath);
                if (creatorentry.Properties.Contains("displayName"))
                {
                    string display = creatorentry.Properties["displayName"][0].ToString();
                    subelement.SetAttribute("DisplayText", display);
                }
                else
                {
                    subelement.SetAttribute("DisplayText", creatorentry.Name);
                }
                element.AppendChild(subelement);
            }
            else
            {
                // Without a domain login, existing entries count as the same account only when
                // they carry IsLocal "true" (any case) and a Path identical to creatorpath.
                bool exists = false;
                foreach (XmlNode item in element.ChildNodes)
                {
                    if (!string.Equals(item.Name, "Creator"))
                    {
                        string active = helper.GetAttributesValue(item, "Path");
                        string islocal = helper.GetAttributesValue(item, "IsLocal");
                        DirectoryEntry activeuser = new DirectoryEntry(active);
                        if (string.Equals(islocal, "true", StringComparison.OrdinalIgnoreCase) && object.Equals(active, creatorpath))
                        {
                            exists = true;
                            break;
                        }
                    }
                }

                XmlElement subelement = helper.CreateElement("Creator");
                // true.ToString() writes "True"; the case-insensitive comparisons and
                // bool.TryParse used elsewhere both accept it. The path doubles as the display
                // text because no directory is available to supply a name.
                subelement.SetAttribute("IsLocal", true.ToString());
                subelement.SetAttribute("Path", creatorpath);
                subelement.SetAttribute("DisplayText", creatorpath);
                element.AppendChild(subelement);
            }

            return element.OuterXml;
        }

        /// <summary>
        /// Appends a Creator unless an equal creator is already present. Under a domain login
        /// equality is by directory Guid and display text comes from the directory; otherwise
        /// equality needs IsLocal true and an identical Path, and creatordispname is used as
        /// display text. The Creator appended in the non-domain branch carries no IsLocal
        /// attribute.
        /// </summary>
        public static string AddCreator(string original, string creatorpath, string creatordispname)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            bool hassameuser = false;
            bool hassamecreator = false;
            // The list of Creator nodes is gathered here but the loops below walk every child of
            // the element instead.
            List<XmlNode> nodes = helper.GetSubNodesByName(element, "Creator");
            if (ActiveDirectoryUtility.IsLoginDomain())
            {
                DirectoryEntry creatorentry = new DirectoryEntry(creatorpath);
                foreach (XmlNode item in element.ChildNodes)
                {
                    string active = helper.GetAttributesValue(item, "Path");
                    // CreatorIsLocalAccount re-parses the original string and looks only at
                    // Creator children, so User entries are never treated as local here; entries
                    // it reports as local are left out of the Guid comparison.
                    if (!CreatorIsLocalAccount(original, active)) // Don't add local account
                    {
                        if (object.Equals(new DirectoryEntry(active).Guid, creatorentry.Guid))
                        {
                            if (string.Equals(item.Name, "User"))
                            {
                                hassameuser = true;
                            }
                            else if (string.Equals(item.Name, "Creator"))
                            {
                                hassamecreator = true;
                            }
                        }
                    }
                }

                if (!hassamecreator)
                {
                    XmlElement subelement = helper.CreateElement("Creator");
                    subelement.SetAttribute("Path", creatorpath);
                    if (creatorentry.Properties.Contains("displayName"))
                    {
                        string display = creatorentry.Properties["displayName"][0].ToString();
                        subelement.SetAttribute("DisplayText", display);
                    }
                    else
                    {
                        subelement.SetAttribute("DisplayText", creatorentry.Name);
                    }
                    element.AppendChild(subelement);
                }
            }
            else
            {
                // Example: with an existing Creator having IsLocal="True" and Path "pc\bob",
                // passing "pc\bob" sets hassamecreator and nothing is appended; if that Creator
                // lacked IsLocal, a second Creator with the same path would be added.
                foreach (XmlNode item in element.ChildNodes)
                {
                    string active = helper.GetAttributesValue(item, "Path");
                    string islocal = helper.GetAttributesValue(item, "IsLocal");
                    DirectoryEntry activeuser = new DirectoryEntry(active);
                    if (string.Equals(islocal, "true", StringComparison.OrdinalIgnoreCase) && string.Equals(active, creatorpath))
                    {
                        if (string.Equals(item.Name, "User"))
                        {
                            hassameuser = true;
                        }
                        else if (string.Equals(item.Name, "Creator"))
                        {
                            hassamecreator = true;
                        }
                    }
                }

                if (!hassamecreator)
                {
                    XmlElement subelement = helper.CreateElement("Creator");
                    subelement.SetAttribute("Path", creatorpath);
                    subelement.SetAttribute("DisplayText", creatordispname);
                    element.AppendChild(subelement);
                }
            }
            return element.OuterXml;
        }

        /// <summary>
        /// Works like the non-domain branch of AddCreator whatever the login type, but the appended
        /// Creator is marked IsLocal and shows its path as its display text.
        /// </summary>
        public static string AddLocalCreator(string original, string creatorpath)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            bool hassameuser = false;
            bool hassamecreator = false;
            foreach (XmlNode item in element.ChildNodes)
            {
                string active = helper.GetAttributesValue(item, "Path");
                if (string.Equals(helper.GetAttributesValue(item, "IsLocal"), "true", StringComparison.OrdinalIgnoreCase) && string.Equals(active, creatorpath))
                {
                    if (string.Equals(item.Name, "User"))
                    {
                        hassameuser = true;
                    }
                    else if (string.Equals(item.Name, "Creator"))
                    {
                        hassamecreator = true;
                    }
                }
            }

            if (!hassamecreator)
            {
                XmlElement subelement = helper.CreateElement("Creator");
                subelement.SetAttribute("IsLocal", true.ToString());
                subelement.SetAttribute("Path", creatorpath);
                subelement.SetAttribute("DisplayText", creatorpath);
                element.AppendChild(subelement);
            }

            return element.OuterXml;
        }

        /// <summary>
        /// Fills two parallel lists where index i of each describes the same Creator child. Missing
        /// attributes become empty strings, so both lists always have the same length; an empty
        /// input yields two empty lists.
        /// </summary>
        public static void GetCreator(string original, out List<string> displaytext, out List<string> path)
        {
            displaytext = new List<string>();
            path = new List<string>();
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);

            List<XmlNode> nodes = helper.GetSubNodesByName(element, "Creator");
            foreach (var node in nodes)
            {
                if (node != null)
                {
                    string display = helper.GetAttributesValue(node, "DisplayText");
                    if (display == null)
                    {
                        display = string.Empty;
                    }
                    displaytext.Add(display);

                    string active = helper.GetAttributesValue(node, "Path");
                    if (active == null)
                    {
                        active = string.Empty;
                    }
                    path.Add(active);
                }
                else
                {
                    displaytext.Add(string.Empty);
                    path.Add(string.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern as GetCreator for Seller children: DataSource goes into displaytext and
        /// Name into path, index for index.
        /// </summary>
        public static void GetSeller(string original, out List<string> displaytext, out List<string> path)
        {
            displaytext = new List<string>();
            path = new List<string>();
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);

            List<XmlNode> nodes = helper.GetSubNodesByName(element, "Seller");
            foreach (var node in nodes)
            {
                if (node != null)
                {
                    string display = helper.GetAttributesValue(node, "DataSource");
                    if (display == null)
                    {
                        display = string.Empty;
                    }
                    displaytext.Add(display);

                    string active = helper.GetAttributesValue(node, "Name");
                    if (active == null)
                    {
                        active = string.Empty;
                    }
                    path.Add(active);
                }
                else
                {
                    displaytext.Add(string.Empty);
                    path.Add(string.Empty);
                }
            }
        }

        /// <summary>
        /// The Everyone entry is a User with an empty Path; CurrentUserIsUser grants it because an
        /// empty Path falls through to the display text check. Calling this twice adds two such
        /// entries.
        /// </summary>
        public static string AddEveryOne(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            if (element != null)
            {
                XmlElement subelement = helper.CreateElement("User");
                subelement.SetAttribute("Path", string.Empty);
                subelement.SetAttribute("DisplayText", "Everyone");
                element.AppendChild(subelement);
                return element.OuterXml;
            }
            else
            {
                return original;
            }
        }

        /// <summary>
        /// Walks the non-Creator children in document order and returns true at the first one that
        /// matches the current user. A child with a Path is judged only by ActiveDirectoryUtility
        /// and is never matched by its display text.
        /// </summary>
        public static bool CurrentUserIsUser(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                return false;
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            foreach (XmlNode node in element.ChildNodes)
            {
                if (!string.Equals(node.Name, "Creator"))
                {
                    bool localaccount = false;
                    string active = helper.GetAttributesValue(node, "Path");
                    string localvalue = helper.GetAttributesValue(node, "IsLocal");
                    if (!string.IsNullOrEmpty(localvalue))
                    {
                        // A value that bool.TryParse cannot read leaves localaccount false, so the
                        // entry is checked as a directory account.
                        bool.TryParse(localvalue, out localaccount);
                    }

                    if (!string.IsNullOrEmpty(active))
                    {
                        if (ActiveDirectoryUtility.CurrentUserIsUser(active, localaccount))
                        {
                            return true;
                        }
                        continue;
                    }

                    string display = helper.GetAttributesValue(node, "DisplayText");
                    // Reached only for entries with an empty or missing Path, such as the one
                    // written by AddEveryOne.
                    if (string.Equals("Everyone", display, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns "Read/Write" when the current user matches any creator path and "ReadOnly"
        /// otherwise, including when there are no creators at all; GetAccessType instead returns
        /// ReadWrite when there are neither creators nor sellers.
        /// </summary>
        public static string GetAccess(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            List<string> displayname;
            List<string> path;
            PrivilegeStringHelper.GetCreator(original, out displayname, out path);
            foreach (string item in path)
            {
                bool  islocalaccount = CreatorIsLocalAccount(original, item);

                if (ActiveDirectoryUtility.CurrentUserIsCreator(item, islocalaccount))
                {
                    return "Read/Write";
                }
            }

            return "ReadOnly";
        }

        /// <summary>
        /// Searches the Creator children for one whose Path equals path exactly and returns its
        /// parsed IsLocal value. The loop stops at the first match with a parsable value; no match,
        /// or only unparsable values, gives false.
        /// </summary>
        public static bool CreatorIsLocalAccount(string original, string path)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
            XmlElement element = helper.ParseElement(original);
            List<XmlNode> nodes = helper.GetSubNodesByName(element, "Creator");
            bool localaccount = false;
            foreach (var node in nodes)
            {
                if (string.Equals(node.Name, "Creator")
                    && node != null
                    && string.Equals(helper.GetAttributesValue(node, "Path"), path))
                {
                    string localvalue = helper.GetAttributesValue(node, "IsLocal");
                    if (!string.IsNullOrEmpty(localvalue) && bool.TryParse(localvalue, out localaccount))
                    {
                        break;
                    }
                }
            }

            return localaccount;
        }

        /// <summary>
        /// Decision order: no creators and no sellers gives ReadWrite; sellers without creators
        /// give ReadOnly; with creators, ReadWrite only if the current user is one of them.
        /// Example: one local Creator "pc\bob" and the current user pc\bob gives ReadWrite, any
        /// other user ReadOnly.
        /// </summary>
        public static UserAccessType GetAccessType(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = CreateEmptyPrivilegeInformation();
            }

            List<string> displayname;
            List<string> path;
            PrivilegeStringHelper.GetCreator(original, out displayname, out path);
            if (path == null || path.Count <= 0)
            {
                PrivilegeStringHelper.GetSeller(original, out displayname, out path);
                if (path == null || path.Count <= 0)
                {
                    return UserAccessType.ReadWrite;
                }
                return UserAccessType.ReadOnly;
            }

            foreach (var item in path)
            {
                // Whether each path is local is looked up from the same stored string, so
                // ActiveDirectoryUtility compares it the right way for that creator.
                bool islocalaccount = CreatorIsLocalAccount(original, item);

                if (ActiveDirectoryUtility.CurrentUserIsCreator(item, islocalaccount))
                {
                    return UserAccessType.ReadWrite;
                }
            }

            return UserAccessType.ReadOnly;
        }

        /// <summary>
        /// Maps an integer holding a UserAccessType value to its localized label; any value other
        /// than ReadWrite or ReadOnly gets the "None" text.
        /// </summary>
        public static string GetStringByAccessType(int type)
        {
            if (type == (int)UserAccessType.ReadWrite)
            {
                return VALVARIABasicScreensResource.UserAccessTypeReadWrite;
            }
            else if (type == (int)UserAccessType.ReadOnly)
            {
                return VALVARIABasicScreensResource.UserAccessTypeReadOnly;
            }

            return VALVARIABasicScreensResource.UserAccessTypeNone;
        }
    }
}
