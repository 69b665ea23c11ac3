/*
 * Exposes zip packing and unpacking to COM clients with SharpZipLib, using one shared
 * BackgroundWorker and a modal ProgressForm. Each public call stores its paths in fields, builds
 * the form, and starts the worker with a ProcessType argument. It then blocks in ShowDialog until
 * the form closes. Worker_DoWork runs the matching routine, which reads those fields, reports
 * progress and polls CancellationPending. A false result becomes Cancel, and the caller then
 * deletes the partial output.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;


using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;


namespace ZipInterop
{
[Guid("A29D58A1-8F61-464F-9343-87F65ED35F85"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
public interface IZipClient
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [DispId(1)]
    void Register(long[] pCallbackFuncs);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [DispId(2)]
    bool OnCompress(string[] strFiles);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [DispId(3)]
    bool OnUncompress(string[] strPaths);

    
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [DispId(4)]
    bool OnUncompressEx(string[] strPaths);
   
}


    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true),
    ProgId("BRIDATOManaged.ManagedZipLib.5")]
public  class ZipComClient : IZipClient

{
    public delegate void CompressCallback();
    public delegate void UnCompressCallback(string strUnZipDirectory, bool bSuccess);

    BackgroundWorker m_worker;
    string m_strZipFilePath;
    string[] m_strArrayFilesIncludedInZip;
    string m_strUnZipFilePath;
    string[] m_strArrayZippedFilePaths;
    string m_strUnZipDirectory;
    long[] callbackFunctions;



    /// <summary>
    /// Both flags must be on, or CancelAsync and ReportProgress throw InvalidOperationException.
    /// </summary>
    public ZipComClient()
	{
        m_worker = new BackgroundWorker(); 
        m_worker.WorkerSupportsCancellation = true;
        m_worker.WorkerReportsProgress = true;
        m_worker.DoWork += new DoWorkEventHandler(Worker_DoWork);

        
	}

    [DispId(1)]
    public void Register(long[] pCallbackFuncs)
    {

        callbackFunctions = pCallbackFuncs;

    }

    [DispId(2)]
    public bool OnCompress(string[] strFiles)
    {
        // The first element is the zip to create and the rest are inputs: {out.zip, a.txt, b.txt}
        // packs a.txt and b.txt into out.zip.
        m_strZipFilePath = strFiles[0];
        m_strArrayFilesIncludedInZip = new string[strFiles.Length-1];
        for(int i = 1; i < strFiles.Length; i++)
        {
            m_strArrayFilesIncludedInZip[i-1] = strFiles[i];
        }

        // The form is built before RunWorkerAsync so its handlers are attached first. Creating it
        // also installs the Windows Forms synchronization context, which raises the worker's
        // events on this thread.
        ProgressForm form = new ProgressForm(m_worker, ProcessType.ZIP_PROCESS);
        m_worker.RunWorkerAsync(ProcessType.ZIP_PROCESS);

        if (form.ShowDialog() != DialogResult.OK)
        {
            File.Delete(m_strZipFilePath);
            return false;
        }
        return true;
    }

    [DispId(3)]
    public bool OnUncompress(string[] strPaths)
    {
        // strPaths[0] is the destination folder and strPaths[1] the archive; if either is missing,
        // false is returned with no dialog.
        m_strUnZipDirectory = strPaths[0];
        m_strUnZipFilePath = strPaths[1];

        if (!File.Exists(m_strUnZipFilePath))
            return false;

        if (!Directory.Exists(m_strUnZipDirectory))
            return false;

        string strFileName = Path.GetFileNameWithoutExtension(m_strUnZipFilePath);
        string strUnZipDirectory = Path.Combine(m_strUnZipDirectory, strFileName);

        // Output goes to a folder named after the archive (out with proj.zip gives out\proj). Any
        // existing folder is deleted with its contents, even if this run is later cancelled.
        if (Directory.Exists(strUnZipDirectory))
            Directory.Delete(strUnZipDirectory, true);

        Directory.CreateDirectory(strUnZipDirectory);

        ProgressForm form = new ProgressForm(m_worker, ProcessType.UNZIP_PROCESS);
        m_worker.RunWorkerAsync(ProcessType.UNZIP_PROCESS);

        if (form.ShowDialog() != DialogResult.OK)
        {
            if (Directory.Exists(strUnZipDirectory))
                Directory.Delete(strUnZipDirectory, true);
            return false;
        }
        return true;
    }


    [DispId(4)]
    public bool OnUncompressEx(string[] strPaths)
    {
        // strPaths[0] is the destination folder and each later element an archive, each extracted
        // into a folder named after it, as UnZipSingleEntry recomputes.
        m_strUnZipDirectory = strPaths[0];
        if (!Directory.Exists(m_strUnZipDirectory))
            return false;

        
        string[] strUnZipDirectoryArray = new string[strPaths.Length - 1];
        m_strArrayZippedFilePaths = new string[strPaths.Length - 1];
        for(int i = 1; i < strPaths.Length; i++)
        {
            m_strArrayZippedFilePaths[i - 1] = strPaths[i];
            string strFileName = Path.GetFileNameWithoutExtension(m_strArrayZippedFilePaths[i - 1]);
            string strUnZipDirectoryEx = Path.Combine(m_strUnZipDirectory, strFileName);
            strUnZipDirectoryArray[i - 1] = strUnZipDirectoryEx;
        }

        foreach (var strUnZipDirectory in strUnZipDirectoryArray)
        {
            if (Directory.Exists(strUnZipDirectory))
                Directory.Delete(strUnZipDirectory, true);
            Directory.CreateDirectory(strUnZipDirectory);
        }

        ProgressForm form = new ProgressForm(m_worker, ProcessType.UNZIP_PROCESS_EX);
        m_worker.RunWorkerAsync(ProcessType.UNZIP_PROCESS_EX);

        if (form.ShowDialog() != DialogResult.OK)
        {
            foreach (var strUnZipDirectory in strUnZipDirectoryArray)
            {
                if (Directory.Exists(strUnZipDirectory))
                    Directory.Delete(strUnZipDirectory, true);
            }
            return false;
        }
        return true;

    }

    /// <summary>
    /// Runs on the worker thread. A routine's false result sets e.Cancel, an uncaught exception
    /// surfaces as e.Error, and a value outside the three cases completes as OK with no work.
    /// </summary>
    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
        Thread.Sleep(200);
        switch((ProcessType) e.Argument)
        {
            case ProcessType.ZIP_PROCESS:
                {
                    if (false == PutAllFilesToZipFile())
                    {
                        e.Cancel = true;
                        return;
                    }
                    break;
                }
            case ProcessType.UNZIP_PROCESS:
                {
                    if (false == UnZipSingleFile())
                    {
                        e.Cancel = true;
                        return;
                    }
                    break;
                }
            case ProcessType.UNZIP_PROCESS_EX:
                {
                    if (false == UnZipMultipleFiles())
                    {
                        e.Cancel = true;
                        return;
                    }
                    break;
                }
        }   
    }

 
    /// <summary>
    /// Two passes: first sums the sizes of inputs that exist for byte-based progress, then writes
    /// each into a new zip, overwriting any file at that path.
    /// </summary>
    private bool PutAllFilesToZipFile()
    {

        long nTotalSize = 0;
        
        foreach (string strFilePath in m_strArrayFilesIncludedInZip)
        { 
            if (!File.Exists(strFilePath))
                continue;
            using (FileStream fs = File.OpenRead(strFilePath))
            {
                nTotalSize += fs.Length;
            }
        }

        
        using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(m_strZipFilePath)))
        {
            zipStream.SetLevel(6);

            long nCurrentSize = 0;
            int nProgress = 0;
            foreach (string strFilePath in m_strArrayFilesIncludedInZip)
            {
                if (m_worker.WorkerReportsProgress)
                    m_worker.ReportProgress(nProgress, strFilePath);
                if (false == ZipSingleFile(strFilePath, zipStream, nTotalSize, ref nCurrentSize, ref nProgress))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Streams one file in 4 MB chunks. The ref parameters carry the running byte count and
    /// percentage across files; a missing file is skipped as success.
    /// </summary>
    private bool ZipSingleFile(string strFilePath, ZipOutputStream zipStream, Int64 lTotalSize, ref Int64 lCurrentSize, ref int nProgress)
    {
        if (!File.Exists(strFilePath))
            return true;
        using (FileStream fs = File.OpenRead(strFilePath))
        {
            // Entries use only the file name, so folder structure is dropped and inputs sharing a
            // name give same-named entries.
            ZipEntry entry = new ZipEntry(Path.GetFileName(strFilePath));
            entry.DateTime = DateTime.Now;
            entry.Size = fs.Length;
            zipStream.PutNextEntry(entry);
            
            int read = 0;
            byte[] buffer = new byte[1024 * 1024 * 4];

            while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
            {
                zipStream.Write(buffer, 0, read);
                if (m_worker.WorkerReportsProgress)
                {
                    lCurrentSize += read;
                    // Bytes written over the first-pass total: 3 MB of 12 MB gives 25.
                    nProgress = (int)(((double)lCurrentSize / lTotalSize) * 100);
                    m_worker.ReportProgress(nProgress);
                }

                if ((m_worker != null) && m_worker.IsBusy && m_worker.CancellationPending)
                {
                    entry.Size = fs.Position;
                    break;
                }
            }
        }
        if (m_worker != null && m_worker.CancellationPending)
        {
            return false;
        }
        return true;
    }

  





    /// <summary>
    /// Reads the archive twice: a header pass totals entry sizes and count, then UnZipSingleEntry
    /// extracts with per-file captions on. Exceptions are shown and become false.
    /// </summary>
    private bool UnZipSingleFile()
    {

        string strUnZipFilePath = m_strUnZipFilePath;

        try
        {

            
            long nTotalSize = 0;
            int nTotalFileCount = 0;
            using (ZipInputStream tempZipStream = new ZipInputStream(File.OpenRead(strUnZipFilePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = tempZipStream.GetNextEntry()) != null)
                {
                    // Size is -1 when a header does not record it, so the total can be off or not
                    // positive; UnZipSingleEntry then uses entry counts.
                    nTotalSize += theEntry.Size;
                    nTotalFileCount++;
                }
            }

            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(strUnZipFilePath)))
            {
                if (false == UnZipSingleEntry(strUnZipFilePath, zipStream, m_strUnZipDirectory, nTotalSize, nTotalFileCount, true))
                {
                    return false;
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Uncompress failed\r\n" + ex.Message);
            return false;
        }
        finally
        {
            // CancelAsync only sets CancellationPending, so a successful run still completes as OK
            // because e.Cancel stays false.
            m_worker.CancelAsync();
        }
    }

    /// <summary>
    /// Extracts each archive in turn, stopping at the first failure or cancel; OnUncompressEx then
    /// removes every prepared folder.
    /// </summary>
    private bool UnZipMultipleFiles()
    {
        try
        {
            foreach (var strZipFile in m_strArrayZippedFilePaths)
            {
                // Progress restarts at 0 per archive and the caption shows the archive name, which
                // stays since per-file captions are off here.
                if (m_worker.WorkerReportsProgress)
                    m_worker.ReportProgress(0, Path.GetFileNameWithoutExtension(strZipFile));

                long nTotalSize = 0;
                int nTotalEntryCount = 0;

                using (ZipInputStream tempZipStream = new ZipInputStream(File.OpenRead(strZipFile)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = tempZipStream.GetNextEntry()) != null)
                    {
                        nTotalSize += theEntry.Size;
                        nTotalEntryCount++;
                    }
                }

                using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(strZipFile)))
                {
                    if (false == UnZipSingleEntry(strZipFile, zipStream, m_strUnZipDirectory, nTotalSize, nTotalEntryCount, false))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Uncompress failed\r\n" + ex.Message);
            return false;
        }
        finally
        {
            m_worker.CancelAsync();
        }
    }
    /// <summary>
    /// Extracts every entry under strDirectoryPath\&lt;archive name without extension&gt;. That
    /// folder must already exist, or the archive fails.
    /// </summary>
    private bool UnZipSingleEntry(string strZipFilePath, ZipInputStream zipStream, string strDirectoryPath, Int64 lTotalSize, Int32 nEntryCount, bool bReportEntry)
    {

        Int64 nReceivedSize = 0;
        int nEntriesDone = 0;
        int nProgress = 0;

        ZipEntry theEntry;
        while ((theEntry = zipStream.GetNextEntry()) != null)
        {
            Thread.Sleep(10);
            // Counted before the filters below, so skipped and directory entries still advance
            // count-based progress.
            ++nEntriesDone;
            string strFileName = Path.GetFileNameWithoutExtension(strZipFilePath);

            string strUnZipDirectoryPath = Path.Combine(strDirectoryPath, strFileName);
            if (!Directory.Exists(strUnZipDirectoryPath))
                return false;

            string entryName = theEntry.Name;
            string entryPath = Path.Combine(strUnZipDirectoryPath, entryName);

            // Entries resolving outside the folder, such as ../a.txt or a rooted name Path.Combine
            // returns unchanged, are skipped without error.
            if (!IsInsideDirectory(strUnZipDirectoryPath, entryPath))
                continue;

            // Creates parents for nested names like sub/a.txt; for a directory entry sub/ this
            // creates sub itself.
            if (!Directory.Exists(Path.GetDirectoryName(entryPath)))
                Directory.CreateDirectory(Path.GetDirectoryName(entryPath));

            // Names ending in a slash, after / becomes \, are directory entries and write no file.
            if (!entryPath.Replace('/', '\\').EndsWith(@"\"))
            {
                if(m_worker.WorkerReportsProgress & bReportEntry)
	                m_worker.ReportProgress(nProgress, entryPath);
                using (FileStream streamWriter = File.Create(entryPath))
                {
                    int read = 0;
                    byte[] buffer = new byte[1024 * 1024 * 4];
                    while ((read = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        streamWriter.Write(buffer, 0, read);
                        if (m_worker.WorkerReportsProgress)
                        {
                            nReceivedSize += read;
                            // Byte progress is used only with a positive total and is clamped,
                            // since the header total may not match the bytes read.
                            if (lTotalSize > 0)
                            {
                                nProgress = (int)(((double)nReceivedSize / lTotalSize) * 100);
                                nProgress = nProgress > 100 ? 100 : nProgress;
                                nProgress = nProgress < 0 ? 0 : nProgress;
                                m_worker.ReportProgress(nProgress);
                            }
		                }

                        // Returning exits through the using blocks, closing the partial file but
                        // leaving it for OnUncompress or OnUncompressEx to delete.
                        if ((m_worker != null) && m_worker.IsBusy && m_worker.CancellationPending)
                        {
                            return false;
                        }
                    }
                    if (m_worker.WorkerReportsProgress)
                    {
                        // Without a usable byte total, progress moves per finished file: the third
                        // of four entries gives 75.
                        if (lTotalSize <= 0)
                        {
                            if (nEntryCount <= 0)
                                nProgress = 0;
                            else
                                nProgress = (int)(((double)nEntriesDone / nEntryCount) * 100);
                            nProgress = nProgress > 100 ? 100 : nProgress;
                            nProgress = nProgress < 0 ? 0 : nProgress;
                            m_worker.ReportProgress(nProgress);
                        }
                    }
                }
                if (m_worker != null && m_worker.CancellationPending)
                {
                    return false;
                }

            }
        }
        return true;

    }

    /// <summary>
    /// Gives the base exactly one trailing separator and compares full paths ignoring case, so
    /// out\proj2\a.txt is not inside out\proj but out\proj\a.txt is.
    /// </summary>
    private static bool IsInsideDirectory(string strBaseDirectory, string strPath)
    {
        string strBase = Path.GetFullPath(strBaseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string strFull = Path.GetFullPath(strPath);
        return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
    }
}
}
