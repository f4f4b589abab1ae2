// Stand-in for the named form of System.Threading.Mutex, which Mono keeps inside one process: a
// program that checks for a running copy of itself holds the name as an flock on a lock file in
// the temp folder, released by Close or when the process ends. Compiled in when not on Windows.
using System.IO;
using System.Runtime.InteropServices;

namespace System.Threading
{
    class Mutex
    {
        private const int O_RDWR_CREAT = 0x42;
        private const int LOCK_EX_NB = 6;

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags, int mode);

        [DllImport("libc")]
        private static extern int flock(int fd, int operation);

        [DllImport("libc")]
        private static extern int close(int fd);

        private int fd;

        public Mutex(bool initiallyOwned, string name, out bool createdNew)
        {
            fd = open(Path.Combine(Path.GetTempPath(), name.Replace('\\', '_') + ".lock"), O_RDWR_CREAT, 420);
            createdNew = fd >= 0 && flock(fd, LOCK_EX_NB) == 0;
        }

        public void Close()
        {
            close(fd);
        }
    }
}
