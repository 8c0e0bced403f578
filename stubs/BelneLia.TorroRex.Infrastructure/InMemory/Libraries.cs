// Plain stand-in for the host engine: in-memory assay libraries and the library manager. A library
// file (.aal) is a small XML file this stand-in writes and reads: the library's privilege string and
// its assay descriptions with their bulk values, TBP and cut data (see Assays.cs). A library file may
// also define properties the engine's catalogue lacks:
//   <Property Name=".." Group=".." Description=".." Dimension=".." ParameterName=".." ParameterType=".."/>
// (Dimension names a dimension of the unit table; values are kept in its SI unit). User libraries are
// keyed by the full path of their file; built-in libraries are the ones the host adds, by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryAssayLibrary : IValvariaAssayLibrary
    {
        private readonly List<InMemoryAssayDescription> _assays = new List<InMemoryAssayDescription>();

        /// <param name="filePath">The library file, or null for a library kept only in memory.</param>
        public InMemoryAssayLibrary(string name, string filePath = null)
        {
            Name = name;
            FilePath = filePath;
        }

        public string Name { get; }
        public string FilePath { get; }
        public string Privilege { get; set; }
        public bool IsReadOnly { get; private set; }
        public int AssayCount => _assays.Count;
        public IEnumerable<string> AssayNames => _assays.Select(a => a.Name).ToList();

        public void MakeReadOnly() => IsReadOnly = true;

        public void AddAssay(InMemoryAssayDescription assay)
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("The library " + Name + " is read-only.");
            }
            _assays.Add(assay);
        }

        public IValvariaAssayDescription AssayDescription(string assayName) => _assays.FirstOrDefault(a => a.Name == assayName);

        /// <summary>Creates an assay named nameInCase in the case and gives it a copy of the library assay's description and bulk values.</summary>
        public IValvariaAssay CopyAssayToCase(string assayName, IValvariaCase valvariaCase, string nameInCase)
        {
            InMemoryAssayDescription source = _assays.FirstOrDefault(a => a.Name == assayName);
            if (source == null)
            {
                return null;
            }
            if (!(valvariaCase is InMemoryCase inMemoryCase))
            {
                throw InMemoryEngine.NotHere("Copying into a case that is not an InMemoryCase");
            }
            var assay = new InMemoryAssay(source.CopyAs(nameInCase)) { IsFromLibrary = true };
            // A library assay comes with its characterization; its status stays the library's.
            assay.FillCharacterization();
            inMemoryCase.AddAssay(assay, -1);
            return assay;
        }

        public IValvariaAssay CopyToCase(string assayName, IValvariaCase valvariaCase, string nameInCase) => CopyAssayToCase(assayName, valvariaCase, nameInCase);

        public IValvariaAssay CopyValidMicroCutTableToCase(string assayName, IValvariaCase valvariaCase, string nameInCase) =>
            throw InMemoryEngine.NotHere(nameof(CopyValidMicroCutTableToCase));

        public void Save()
        {
            var root = new XElement("AssayLibrary", new XAttribute("Name", Name), _assays.Select(a => a.ToXml()));
            if (Privilege != null)
            {
                root.Add(new XAttribute("Privilege", Privilege));
            }
            new XDocument(root).Save(FilePath);
        }

        public static InMemoryAssayLibrary Load(string filePath, InMemoryPropertyList catalogue)
        {
            XElement root = XDocument.Load(filePath).Root;
            var library = new InMemoryAssayLibrary((string)root.Attribute("Name"), filePath) { Privilege = (string)root.Attribute("Privilege") };
            foreach (XElement p in root.Elements("Property").Where(p => catalogue.Find((string)p.Attribute("Name")) == null))
            {
                string dimension = (string)p.Attribute("Dimension");
                string parameterType = (string)p.Attribute("ParameterType");
                catalogue.Add(new InMemoryProperty((string)p.Attribute("Name"))
                {
                    GroupName = (string)p.Attribute("Group"),
                    Description = (string)p.Attribute("Description"),
                    UnitDimensionName = dimension,
                    Units = dimension == null ? null : catalogue.Units.FindDimension(dimension),
                    ParameterName = (string)p.Attribute("ParameterName"),
                    ParameterType = parameterType == null ? ValvariaValueType.Empty : (ValvariaValueType)Enum.Parse(typeof(ValvariaValueType), parameterType)
                });
            }
            foreach (XElement assay in root.Elements("Assay"))
            {
                library.AddAssay(InMemoryAssayDescription.FromXml(assay, catalogue));
            }
            return library;
        }
    }

    public class InMemoryAssayLibraryManager : IValvariaAssayLibraryManager
    {
        private readonly Dictionary<string, IValvariaAssayLibrary> _builtIn = new Dictionary<string, IValvariaAssayLibrary>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _privileges = new Dictionary<string, string>();
        private readonly InMemoryPropertyList _catalogue;

        public InMemoryAssayLibraryManager(InMemoryPropertyList catalogue) { _catalogue = catalogue; }

        public Dictionary<string, IValvariaAssayLibrary> UserLibraries { get; } = new Dictionary<string, IValvariaAssayLibrary>();

        public void AddBuiltInLibrary(string name, IValvariaAssayLibrary library) => _builtIn[name] = library;

        /// <summary>Loads a library file as a built-in library named after the file (without extension).</summary>
        public void LoadBuiltInLibrary(string filePath)
        {
            InMemoryAssayLibrary library = InMemoryAssayLibrary.Load(filePath, _catalogue);
            library.MakeReadOnly();
            AddBuiltInLibrary(Path.GetFileNameWithoutExtension(filePath), library);
        }

        public IValvariaAssayLibrary GetBuiltInLibraryByName(string name) => name != null && _builtIn.TryGetValue(name, out var library) ? library : null;

        /// <summary>The key of a user library: the full path of its .aal file. Backslashes count as folder separators.</summary>
        public static string KeyOf(string filePath, string fileName) =>
            Path.GetFullPath(Path.Combine(filePath.Replace('\\', Path.DirectorySeparatorChar), fileName + ".aal"));

        /// <summary>Writes a new empty library file and loads it; false when the file already exists.</summary>
        public bool CreateUserLibrary(string filePath, string fileName)
        {
            string key = KeyOf(filePath, fileName);
            if (File.Exists(key))
            {
                return false;
            }
            var library = new InMemoryAssayLibrary(fileName, key);
            library.Save();
            UserLibraries[key] = library;
            return true;
        }

        public bool LoadUserLibrary(string filePath, string fileName)
        {
            string key = KeyOf(filePath, fileName);
            if (!File.Exists(key))
            {
                return false;
            }
            try
            {
                UserLibraries[key] = InMemoryAssayLibrary.Load(key, _catalogue);
            }
            catch (XmlException)
            {
                // Not a library file: the library fails to load.
                return false;
            }
            return true;
        }

        public bool LoadUserLibraryReadOnly(string filePath, string fileName)
        {
            if (!LoadUserLibrary(filePath, fileName))
            {
                return false;
            }
            UserLibraries[KeyOf(filePath, fileName)].MakeReadOnly();
            return true;
        }

        /// <summary>Unloads the library; its file stays on disk.</summary>
        public bool RemoveUserLibrary(string filePath, string fileName) => UserLibraries.Remove(KeyOf(filePath, fileName));

        /// <summary>The privilege of a user library is read from its file; other keys (built-in names) are kept here.</summary>
        public string GetUserLibraryPrivilege(string key)
        {
            if (key != null && UserLibraries.TryGetValue(key, out var library) && library is InMemoryAssayLibrary inMemory)
            {
                return inMemory.Privilege;
            }
            return key != null && _privileges.TryGetValue(key, out var privilege) ? privilege : null;
        }

        public void SetUserLibraryPrivilege(string key, string privilege)
        {
            if (key != null && UserLibraries.TryGetValue(key, out var library) && library is InMemoryAssayLibrary inMemory && inMemory.FilePath != null)
            {
                inMemory.Privilege = privilege;
                inMemory.Save();
                return;
            }
            _privileges[key] = privilege;
        }
    }
}
