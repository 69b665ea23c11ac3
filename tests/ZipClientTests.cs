/*
 * Drives ZipComClient through IZipClient, as a host would, against files in each test's temporary
 * folder, and checks the archives and folders it leaves behind. Compress takes the archive path
 * and then the files; Uncompress takes a parent folder and one archive; UncompressEx takes a
 * parent folder and several archives, each unpacked into a folder named after the archive without
 * its extension. The progress dialog is reached by a Windows Forms timer started before the call,
 * whose ticks run inside the dialog's modal loop, so a test can read the dialog or press Cancel
 * while the call is still blocked.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace ZipInterop.Tests
{
    public class ZipClientTests : TemporaryFolderTest
    {
        readonly IZipClient m_client = new ZipComClient();

        public ZipClientTests()
        {
            // As under the host, no context of the runner's: the dialog's own one carries the worker's reports.
            SynchronizationContext.SetSynchronizationContext(null);
        }

        [Fact]
        public void CompressWritesEachExistingFileAsOneEntryNamedByItsFileName()
        {
            string strArchive = Path.Combine(m_strRoot, "pack.zip");
            string strA = WriteFile("a.txt", "first");
            string strB = WriteFile("b.txt", "second");

            // The missing file is skipped rather than failing the call, so the result stays true
            // with only two entries.
            Assert.True(m_client.OnCompress(new[] { strArchive, strA, strB, Path.Combine(m_strRoot, "missing.txt") }));

            using (var zip = new ZipFile(strArchive))
            {
                // Entry names carry no folder part, and they keep the order the files were passed
                // in.
                Assert.Equal(new[] { "a.txt", "b.txt" }, zip.Cast<ZipEntry>().Select(entry => entry.Name));
                Assert.Equal("first", ReadEntry(zip, "a.txt"));
                Assert.Equal("second", ReadEntry(zip, "b.txt"));
            }
        }

        [Fact]
        public void CancelInTheDialogFailsEachCallAndRemovesWhatItWrote()
        {
            string strArchive = Path.Combine(m_strRoot, "pack.zip");
            // Armed before the call, because OnCompress does not return until the dialog closes.
            WhenDialogShows(PressCancel);
            Assert.False(m_client.OnCompress(new[] { strArchive, WriteFile("a.txt", "first") }));
            // Cancelling leaves no partly written archive behind.
            Assert.False(File.Exists(strArchive));

            string strOne = WriteArchive("one.zip", "a.txt", "b.txt");
            string strTwo = WriteArchive("two.zip", "c.txt");
            WhenDialogShows(PressCancel);
            Assert.False(m_client.OnUncompress(new[] { m_strRoot, strOne }));
            // The target folder is the archive's name without ".zip", so one.zip would have
            // unpacked into "one".
            Assert.False(Directory.Exists(Path.Combine(m_strRoot, "one")));

            WhenDialogShows(PressCancel);
            Assert.False(m_client.OnUncompressEx(new[] { m_strRoot, strOne, strTwo }));
            Assert.False(Directory.Exists(Path.Combine(m_strRoot, "one")));
            Assert.False(Directory.Exists(Path.Combine(m_strRoot, "two")));
        }

        [Fact]
        public void UncompressReplacesTheArchivesFolderAndSkipsEntriesThatClimbOut()
        {
            // "../escape.txt" would land in m_strRoot, outside the target folder, if it were
            // extracted.
            string strArchive = WriteArchive("pack.zip", "top.txt", "empty/", "sub/inner.txt", "../escape.txt");
            string strTarget = Path.Combine(m_strRoot, "pack");
            // A target folder that already holds a file, to show that it is replaced rather than
            // merged.
            Directory.CreateDirectory(strTarget);
            File.WriteAllText(Path.Combine(strTarget, "old.txt"), "old");

            Assert.True(m_client.OnUncompress(new[] { m_strRoot, strArchive }));

            Assert.Equal("top.txt", File.ReadAllText(Path.Combine(strTarget, "top.txt")));
            // Each entry holds its own name as text, so this confirms the nested entry reached the
            // nested folder.
            Assert.Equal("sub/inner.txt", File.ReadAllText(Path.Combine(strTarget, "sub", "inner.txt")));
            Assert.True(Directory.Exists(Path.Combine(strTarget, "empty")));
            Assert.False(File.Exists(Path.Combine(strTarget, "old.txt")));
            Assert.False(File.Exists(Path.Combine(m_strRoot, "escape.txt")));
        }

        [Fact]
        public void UncompressExPutsEachArchiveIntoItsOwnFolder()
        {
            string strOne = WriteArchive("one.zip", "a.txt");
            string strTwo = WriteArchive("two.zip", "b.txt");

            Assert.True(m_client.OnUncompressEx(new[] { m_strRoot, strOne, strTwo }));

            Assert.Equal("a.txt", File.ReadAllText(Path.Combine(m_strRoot, "one", "a.txt")));
            Assert.Equal("b.txt", File.ReadAllText(Path.Combine(m_strRoot, "two", "b.txt")));
            // Entries of one archive never spill into another archive's folder.
            Assert.False(File.Exists(Path.Combine(m_strRoot, "one", "b.txt")));
        }

        [Fact]
        public void UncompressingFailsAndCreatesNothingForAMissingArchiveOrParent()
        {
            string strArchive = WriteArchive("pack.zip", "a.txt");
            string strMissingParent = Path.Combine(m_strRoot, "missing");

            Assert.False(m_client.OnUncompress(new[] { m_strRoot, Path.Combine(m_strRoot, "none.zip") }));
            Assert.False(m_client.OnUncompress(new[] { strMissingParent, strArchive }));
            Assert.False(m_client.OnUncompressEx(new[] { strMissingParent, strArchive }));

            // Neither a "pack" nor a "missing" folder was created; the root still holds only the
            // archive.
            Assert.Equal(new[] { strArchive }, Directory.GetFileSystemEntries(m_strRoot));
        }

        [Fact]
        public void TheDialogTakesItsTextsFromTheLanguageFileElseTheEnglishOnes()
        {
            // Big enough that the dialog stays open while the file is packed.
            var bytes = new byte[9 * 1024 * 1024];
            // A fixed seed gives the same content on every run.
            new Random(1).NextBytes(bytes);
            string strFile = Path.Combine(m_strRoot, "big.bin");
            File.WriteAllBytes(strFile, bytes);
            // With no language file, the English texts are shown, and the status line is the word
            // followed by the full path of the file.
            Assert.Equal(new[] { "Packaging Project", "Cancel", "Compressing " + strFile }, CompressAndReadDialogTexts(strFile));

            // The dialog looks for its language file under the Languages folder beside the running
            // program, so the test writes it there.
            string strLanguages = Path.Combine(Application.StartupPath, "Languages");
            Directory.CreateDirectory(strLanguages);
            try
            {
                File.WriteAllText(Path.Combine(strLanguages, "videoeditor.ini"),
                    "[Common]\r\nIDS_APP_CANCEL=Abbrechen\r\n[CommonDialog]\r\n" +
                    "IDS_COMMON_DLG_EXPORT_PACKAGING=Projekt packen\r\nIDS_COMMON_DLG_EXPORT_COMPRESSING=Packe\r\n");
                Assert.Equal(new[] { "Projekt packen", "Abbrechen", "Packe " + strFile }, CompressAndReadDialogTexts(strFile));
            }
            finally
            {
                // Removed even when an assertion fails, so that later tests get the English texts
                // again.
                Directory.Delete(strLanguages, true);
            }
        }

        // Reads the title, the button and the status line once the status line shows, then cancels.
        string[] CompressAndReadDialogTexts(string strFile)
        {
            // Filled in by the timer callback while OnCompress is still blocked, so it is set by
            // the time the call returns.
            string[] strArrayTexts = null;
            WhenDialogShows(form =>
            {
                // Returning false keeps the timer polling until the worker has reported its first
                // status.
                if (form.Controls["lblInfo"].Text == "")
                    return false;
                strArrayTexts = new[] { form.Text, form.Controls["BtnCancel"].Text, form.Controls["lblInfo"].Text };
                return PressCancel(form);
            });
            // False because Cancel was pressed after the texts were read.
            Assert.False(m_client.OnCompress(new[] { Path.Combine(m_strRoot, "big.zip"), strFile }));
            return strArrayTexts;
        }

        // Polls on this thread, inside the dialog's modal loop, until act takes the open dialog.
        static void WhenDialogShows(Func<Form, bool> act)
        {
            // A Windows Forms timer ticks on this thread's message loop, which the modal dialog
            // keeps pumping.
            var timer = new System.Windows.Forms.Timer { Interval = 10 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.OfType<ProgressForm>().FirstOrDefault();
                // The timer keeps ticking until a dialog is open and act returns true; only then
                // is it disposed.
                if (form != null && act(form))
                    timer.Dispose();
            };
            timer.Start();
        }

        static bool PressCancel(Form form)
        {
            ((Button)form.Controls["BtnCancel"]).PerformClick();
            // True tells WhenDialogShows to stop polling.
            return true;
        }

        string WriteFile(string strName, string strText)
        {
            string strPath = Path.Combine(m_strRoot, strName);
            File.WriteAllText(strPath, strText);
            return strPath;
        }

        // Each entry holds its own name as text; a name ending in / is a folder entry.
        string WriteArchive(string strName, params string[] strEntryNames)
        {
            string strPath = Path.Combine(m_strRoot, strName);
            // Disposing the stream finishes the archive before its path is handed back.
            using (var zipStream = new ZipOutputStream(File.Create(strPath)))
            {
                foreach (string strEntryName in strEntryNames)
                {
                    zipStream.PutNextEntry(new ZipEntry(strEntryName));
                    // Folder entries get no data.
                    if (!strEntryName.EndsWith("/"))
                    {
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strEntryName);
                        zipStream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            return strPath;
        }

        static string ReadEntry(ZipFile zip, string strName)
        {
            using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry(strName))))
                return reader.ReadToEnd();
        }
    }
}
