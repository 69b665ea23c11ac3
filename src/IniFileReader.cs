/*
 * Reads integer and string settings from one INI file through the Win32 private-profile functions,
 * passing the stored path on every call; a missing key or file yields the caller's default.
 */
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZipInterop
{
    public class IniFileReader
    {
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt( string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        private string m_FileName;
        private const int MAX_LENGTH = 256;
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public IniFileReader(string fileName)
        {
            m_FileName = fileName;
        }
        public int ReadInt(string section, string name, int def)
        {
            return GetPrivateProfileInt(section, name, def, m_FileName);
        }

        public string ReadString(string section, string name, string def)
        {
            // Values longer than 255 characters come back truncated, since the buffer and the size
            // passed to the API are both 256 including the terminating null.
            var buffer = new StringBuilder(MAX_LENGTH);
            GetPrivateProfileString(section, name, def, buffer, MAX_LENGTH, m_FileName);
            return buffer.ToString();
        }
    }
}
