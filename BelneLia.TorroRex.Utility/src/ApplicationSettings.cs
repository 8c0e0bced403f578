/*
 * Keeps per-user application settings, currently a most-recently-used file list, as a XAML file
 * under the local application data folder. The static constructor reads and parses that file once,
 * on first use of the class, and exposes the result through Default. It falls back to a new empty
 * instance when the file is missing, fails to parse or holds another root type. Save writes the
 * instance back as indented XAML to the same path, creating the folder first.
 */
using BelneLia.TorroRex.Infrastructure;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Markup;
using System.Xml.Linq;

namespace BelneLia.TorroRex.Utility
{
   /// <summary>
   /// Manager application settings.
   /// </summary>
   public sealed class ApplicationSettings
   {
      /// <summary>
      /// The default application settings instance.
      /// </summary>
      public static ApplicationSettings Default { get; private set; }

      static ApplicationSettings()
      {
         var file = ApplicationSettings.GetSettingsFilePath();
         if (File.Exists(file))
         {
            // load application settings
            var serializedContent = File.ReadAllText(file);

            try
            {
               // Any exception from parsing is swallowed by the empty catch below, leaving Default
               // null so the fallback further down applies.
               var settings = XamlReader.Parse(serializedContent);
               if (settings != null)
               {
                  // The as cast yields null when the XAML root is some other type, which the
                  // fallback also handles.
                  ApplicationSettings.Default = settings as ApplicationSettings;
               }
            }
            catch
            {
            }
         }

         // Reached with null on a missing file, a parse failure or a wrong root type, so Default
         // is never null once the type is initialized.
         if (ApplicationSettings.Default == null)
         {
            ApplicationSettings.Default = new ApplicationSettings();
         }
      }

      /// <summary>
      /// Load and save both build the path here, so they always use the same file.
      /// </summary>
      private static string GetSettingsFilePath()
      {
         return Path.Combine(
                     Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                     "BelneLia",
                     "Aspen Assay Management",
                     "7.0.0.389",
                     SystemEnvironment.ApplicationSettingFileName);
      }

      /// <summary>
      /// Gets the most recently used file list.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public StringCollection MostRecentlyUsedFiles { get; private set; }

      /// <summary>
      /// Initializes a new instance of <see cref="ApplicationSettings"/> class.
      /// </summary>
      public ApplicationSettings()
      {
         // Created here so the property is never null; with the private setter, XAML loading adds
         // its items into this collection, and the Content attribute makes XamlWriter write those
         // items.
         this.MostRecentlyUsedFiles = new StringCollection();
      }

      /// <summary>
      /// Saves the current application settings.
      /// </summary>
      public void Save()
      {
         try
         {
            // Save the application settings
            var file = ApplicationSettings.GetSettingsFilePath();

            // The directory is everything before the last separator, which is the one Path.Combine
            // used to build the path.
            var settingsDirectory = new DirectoryInfo(file.Substring(0, file.LastIndexOf(Path.DirectorySeparatorChar)));
            if (!settingsDirectory.Exists)
            {
               settingsDirectory.Create();
            }

            // Make sure the file is writable
            if (File.Exists(file) && File.GetAttributes(file) != FileAttributes.Normal)
            {
               // Any attribute set other than exactly Normal, such as ReadOnly, is reset so
               // WriteAllText can overwrite the file.
               File.SetAttributes(file, FileAttributes.Normal);
            }

            var content = XamlWriter.Save(this);
            // Parsing the XamlWriter output into an XDocument and back gives indented, readable
            // XML.
            var formattedContent = XDocument.Parse(content).ToString();
            File.WriteAllText(file, formattedContent);
         }
         catch
         {
         }
      }
   }
}
