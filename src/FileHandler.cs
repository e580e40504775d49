using System.IO;

namespace Logging
{
    /// <summary>
    /// File a logger's messages go to. The file is opened with the mode given when the handler
    /// is made, so FileMode.Create starts it empty.
    /// </summary>
    public class FileHandler : IHandler
    {
        private readonly string _path;
        private SimpleFormatter _formatter = new SimpleFormatter();

        public FileHandler(string path, FileMode mode)
        {
            _path = path;
            using (new FileStream(path, mode, FileAccess.Write))
            {
            }
        }

        public void SetFormatter(SimpleFormatter formatter)
        {
            _formatter = formatter;
        }
    }
}
