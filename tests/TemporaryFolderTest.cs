using System;
using System.IO;

namespace ZipInterop.Tests
{
    /// <summary>
    /// Each test gets a new folder of its own, removed with what it holds when the test ends.
    /// </summary>
    public abstract class TemporaryFolderTest : IDisposable
    {
        protected readonly string m_strRoot = Path.Combine(Path.GetTempPath(), "ZipInteropTests-" + Guid.NewGuid().ToString("N"));

        protected TemporaryFolderTest()
        {
            Directory.CreateDirectory(m_strRoot);
        }

        public void Dispose()
        {
            Directory.Delete(m_strRoot, true);
        }
    }
}
