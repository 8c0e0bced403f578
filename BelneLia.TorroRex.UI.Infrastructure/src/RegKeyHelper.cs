using System;
using Microsoft.Win32;

namespace BelneLia.TorroRex.UI.Infrastructure {
    public class RegKeyHelper {
        /// <summary>
        /// True only when HKCU\Software\BelneLia\VALVARIA has an SSInterface value equal to 1,
        /// stored either as the string "1" (surrounding whitespace ignored) or as a DWORD 1. Any
        /// other type or value gives false.
        /// </summary>
        public static bool CanLoadFromSpiral() {
            // OpenSubKey returns null for a missing key, so the chained call throws
            // NullReferenceException when "Software" cannot be opened.
            RegistryKey act = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("BelneLia");
            if (act != null) { 
                RegistryKey  valvaria = act.OpenSubKey("VALVARIA");
                if (valvaria != null) {
                    string ss = valvaria.GetValue("SSInterface") as string;
                    if (ss != null) { 
                        if(ss.Trim() == "1")
                            return true;
                    }
                    else {
                        // Reached when the value is absent or not a string; a DWORD comes back
                        // boxed as int, which the nullable cast accepts.
                        int? ss2 = valvaria.GetValue("SSInterface") as int?; 
                        if(ss2 != null ) { 
                            if(ss2.HasValue && ss2.Value == 1)
                                return true;
}
                    }
                }
            }
            return false;
        }
    }
}
