/*
 * Reads and writes typed values in an INI file through the Win32 private-profile functions. Each
 * Get overload fetches the value as text and parses or checks it, returning the caller's default
 * when the file, key or parse fails. Each Write overload turns its value into a string first.
 * Every call goes to the file; nothing is cached.
 */
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Zenvitor.ZenneVex
{
    class Ini
    {
        public string IniFilePath { get; private set; }

        public Ini(string iniFilePath)
        {
            IniFilePath = iniFilePath;
        }

        public string Get(string section, string keyName, string defaultValue)
        {
            // A key that is present but blank or only whitespace yields the default, and the value
            // returned is trimmed.
            string value = InnerIni.GetINI(section, keyName, defaultValue, IniFilePath).Trim();
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return defaultValue;
        }

        public int Get(string section, string keyName, int defaultValue)
        {
            int value;
            // Parsing uses the current culture. If the file is missing, GetINI returns "", the
            // parse fails and the default is returned.
            if (int.TryParse(InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath), out value))
            {
                return value;
            }
            return defaultValue;
        }

        public float Get(string section, string keyName, float defaultValue)
        {
            float value;
            // float.ToString and float.TryParse both follow the current culture, so 1.5 is written
            // as "1,5" under a comma-decimal culture and read back the same way only under such a
            // culture.
            if (float.TryParse(InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath), out value))
            {
                return value;
            }
            return defaultValue;
        }

        public bool Get(string section, string keyName, bool defaultValue)
        {
            // Only "true", in any case, gives true; any other non-empty text, such as "1" or
            // "yes", gives false.
            string value = InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath).ToLower().Trim();
            if (!string.IsNullOrEmpty(value))
            {
                return value == "true";
            }
            return defaultValue;
        }

        public Color Get(string section, string keyName, Color defaultValue)
        {
            // An empty default is passed so that an absent key can be told apart from a stored
            // colour.
            string value = InnerIni.GetINI(section, keyName, "", IniFilePath).Trim();
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            int col;
            if (int.TryParse(value, out col))
            {
                // Colours are stored as the signed ARGB integer from ToArgb; opaque white, for
                // example, is stored as -1.
                return Color.FromArgb(col);
            }
            return defaultValue;
        }

        public void Write(string section, string keyName, string strValue)
        {
            InnerIni.WriteINI(section, keyName, strValue, IniFilePath);
        }

        public void Write(string section, string keyName, bool boolValue)
        {
            InnerIni.WriteINI(section, keyName, boolValue.ToString(), IniFilePath);
        }

        public void Write(string section, string keyName, int intValue)
        {
            InnerIni.WriteINI(section, keyName, intValue.ToString(), IniFilePath);
        }

        public void Write(string section, string keyName, float floatValue)
        {
            InnerIni.WriteINI(section, keyName, floatValue.ToString(), IniFilePath);
        }

        public void Write(string section, string keyName, Color colValue)
        {
            InnerIni.WriteINI(section, keyName, colValue.ToArgb().ToString(), IniFilePath);
        }

        private class InnerIni
        {
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

            public static string GetINI(string Section, string Key, string Value, string FileName)
            {
                // A missing file returns "" without calling the API, so the default passed in is
                // ignored here and each Get overload applies it instead.
                if (File.Exists(FileName))
                {
                    try
                    {
                        StringBuilder buffer = null;
                        int len = 0;
                        int count = 1024;
                        do
                        {
                            // The first call uses 2048 characters. The API returns nSize - 1 when
                            // a value is truncated, so the buffer keeps doubling (4096, 8192, …)
                            // until the returned length is below capacity - 1.
                            count *= 2;
                            buffer = new StringBuilder(count);
                            len = GetPrivateProfileString(Section, Key, Value, buffer, buffer.Capacity, FileName);
                        } 
                        while (len >= (buffer.Capacity - 1));

                        return buffer.ToString();
                    }
                    catch { }
                }
                return "";
            }

            public static long WriteINI(string Section, string Key, string Value, string FileName)
            {
                try
                {
                    // Returns the API's result (non-zero on success, zero on failure) or -1 if the
                    // call throws; the Write overloads discard it.
                    return WritePrivateProfileString(Section, Key, Value, FileName);
                }
                catch { }
                return -1;
            }
        }
    }
}
