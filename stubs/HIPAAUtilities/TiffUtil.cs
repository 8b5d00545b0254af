// Stand-in for the outside HIPAAUtilities TIFF writer: one page per bitmap, appended to a
// multi-page TIFF file.
using System;
using System.Drawing;

namespace HIPAAUtilities
{
    public class TiffUtil
    {
        public TiffUtil(RegistryUtil reg)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public void Initialize()
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public Bitmap NewImage()
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public void SavePageToTiff(Bitmap page)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public bool OpenFileTiff(string fullPath, bool newFile, LogUtil log)
        {
            throw new NotImplementedException("issue: [forms]");
        }

        public void CloseFileTiff()
        {
            throw new NotImplementedException("issue: [forms]");
        }
    }

    public static class ApiUtil
    {
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            throw new NotImplementedException("issue: [forms]");
        }
    }
}
