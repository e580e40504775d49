/*
 * Sets up a singleton logger that writes INFO-level messages as bare text to memory_log.txt in
 * Unity's temporary cache folder, in place of the handlers the base class provides.
 */
using Logging;
using System.IO;
using UnityEngine;

public class MemoryInfoLogger : LoggerSingleton<MemoryInfoLogger>
{
    public MemoryInfoLogger() : base()
    {
        SetLoggerName("MemoryInfoLogger");
        // Remove unused from baseclasses
        for (int i = 0; i < GetHandlerCount(); ++i)
        {
            RemoveHandler(GetHandler(i));
        }
        string memoryLogFile = Path.Combine(Application.temporaryCachePath, "memory_log.txt");
        // FileMode.Create truncates any existing file, so each new instance starts an empty log.
        IHandler memoryFileHandler = new FileHandler(memoryLogFile, FileMode.Create);
        SimpleFormatter memoryFileHandlerFormatter = new SimpleFormatter();
        memoryFileHandlerFormatter.MessageFormat = "{0}";
        memoryFileHandler.SetFormatter(memoryFileHandlerFormatter);
        LoggerSingleton<MemoryInfoLogger>.Propagate = false;
        // Customize logger file
        AddHandler(memoryFileHandler);
        SetLevel(Level.INFO);
    }
}
