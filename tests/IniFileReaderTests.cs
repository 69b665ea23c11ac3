/*
 * Checks IniFileReader on a written file and a missing one: values come from the named section
 * only, and a key absent there, a missing section or a missing file yields the given default.
 */
using System.IO;
using Xunit;

namespace ZipInterop.Tests
{
    public class IniFileReaderTests : TemporaryFolderTest
    {
        [Fact]
        public void ReadsTheKeyOfTheSectionElseTheDefault()
        {
            string strPath = Path.Combine(m_strRoot, "settings.ini");
            File.WriteAllText(strPath, "[Common]\r\nName = Value\r\nCount=42\r\nLong=" + new string('x', 300) +
                "\r\n[Other]\r\nKey=Other\r\n");
            var reader = new IniFileReader(strPath);

            // Spaces around the equals sign are not part of the value.
            Assert.Equal("Value", reader.ReadString("Common", "Name", "def"));
            Assert.Equal(42, reader.ReadInt("Common", "Count", 7));
            // The 300-character value comes back cut to 255.
            Assert.Equal(new string('x', 255), reader.ReadString("Common", "Long", "def"));
            Assert.Equal("def", reader.ReadString("Common", "Key", "def"));
            Assert.Equal(7, reader.ReadInt("Missing", "Count", 7));

            var missing = new IniFileReader(Path.Combine(m_strRoot, "missing.ini"));
            Assert.Equal("def", missing.ReadString("Common", "Name", "def"));
            Assert.Equal(7, missing.ReadInt("Common", "Count", 7));
        }
    }
}
