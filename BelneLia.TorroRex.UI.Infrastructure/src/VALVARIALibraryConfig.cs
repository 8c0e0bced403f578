/*
 * Holds one library entry for DataContract and XML serialization, plus a generic list that carries
 * a version string. Only the [DataMember] properties persist. IsFail, IsLoaded and FileAttribute
 * are runtime state that CanChange reads and Clone copies, and neither serializer stores them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    [Serializable]
    [DataContract]
    public class LibraryConfig
    {
        [DataMember]
        public System.Guid ID { get; set; }
        [DataMember]
        public string NodeText { get; set; }
        [DataMember]
        public string LibraryText { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int SourceID { get; set; }
        [DataMember]
        public bool IsBuildIn { get; set; }

        [DataMember]
        public string FilePath { get; set; }
        [DataMember]
        public int Access { get; set; }
        /// <summary>
        /// This attribute applies to OtherPartPrivilege below; the blank line does not detach it.
        /// </summary>
        [DataMember]

        public string OtherPartPrivilege { get; set; }

        /// <summary>
        /// indicate that can not open file
        /// </summary>
        [XmlIgnore]
        public bool IsFail { get; set; }
        [XmlIgnore]
        public bool IsLoaded { get; set; }

        [XmlIgnore]
        public int FileAttribute { get; set; }

        /// <summary>
        /// Editing is allowed only when all four checks pass. For example, FileAttribute 33 gives
        /// 33 &amp; 1 = 1 and returns false, while 32 gives 0 and passes.
        /// </summary>
        public bool CanChange()
        {
            if (!IsLoaded) return false;

            if (IsFail) return false;

            if (Access != 1) return false;

            if ((FileAttribute & 1) != 0) return false; // readonly file

            return true;
        }

        /// <summary>
        /// Overwrites this instance with every field of config, including the runtime flags; a null
        /// config throws NullReferenceException.
        /// </summary>
        public void Clone(LibraryConfig config)
        {
            this.ID = config.ID;
            this.NodeText = config.NodeText;
            this.LibraryText = config.LibraryText;
            this.FileName = config.FileName;
            this.FilePath = config.FilePath;
            this.Name = config.Name;
            this.SourceID = config.SourceID;
            this.IsBuildIn = config.IsBuildIn;
            this.Access = config.Access;
            this.OtherPartPrivilege = config.OtherPartPrivilege;

            this.IsFail = config.IsFail;
            this.IsLoaded = config.IsLoaded;
            this.FileAttribute = config.FileAttribute;
        }

        /// <summary>
        /// For example, FilePath "Libs" with FileName "Crude" gives "Libs\Crude.aal" on Windows. If
        /// either part is null or empty, the result is string.Empty.
        /// </summary>
        public string GetFullPath()
        {
            if (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(FileName))
            {
                return Path.Combine(FilePath, FileName + ".aal");
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// The type parameter is named LibraryConfig, so inside this class that name means the caller's
    /// element type, not the class above.
    /// </summary>
    [CollectionDataContract(Name = "BuildInLibraries", ItemName = "Library")]
    public class LibraryConfigs<LibraryConfig> : List<LibraryConfig>
    {
        [DataMember]
        public string Version { get; set; }
    }
}
