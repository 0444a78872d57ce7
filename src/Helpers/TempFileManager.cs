/*
 * Keeps a list of file paths and deletes them all on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.Helpers
{
    public class TempFileManager : IDisposable
    {
        #region Properties
        private List<string> lsPathFilenames;
        #endregion Properties

        #region Methods
        public TempFileManager()
        {
            this.lsPathFilenames = new List<string>();
        }

        public string AddFile(string pathfilename)
        {
            this.lsPathFilenames.Add(pathfilename);

            return pathfilename;
        }

        public void DeleteAll()
        {
            foreach (string pathfilename in this.lsPathFilenames)
            {
                try
                {
                    // Any failure, such as a locked file, is swallowed, and the path is removed
                    // from the list anyway by the Clear below.
                    File.Delete(pathfilename);
                }
                catch
                {
                }
            }

            this.lsPathFilenames.Clear();
        }

        public void Dispose()
        {
            // Dispose only forgets the paths without deleting the files; afterwards the list is
            // null, so AddFile and DeleteAll throw NullReferenceException.
            if (this.lsPathFilenames != null)
            {
                this.lsPathFilenames.Clear();
            }

            this.lsPathFilenames = null;
        }

        public string WriteAndAddFile(Stream stream)
        {
            return this.AddFile(TempFile.WriteFile(stream));
        }
        #endregion Methods
    }
}
