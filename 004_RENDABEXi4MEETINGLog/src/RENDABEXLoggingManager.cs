/*
 * Collects Unity log messages from any thread, filters them by level and writes them to a log file
 * in periodic batches. The first manager to run Start becomes the static singleton, and later
 * duplicates destroy their own GameObject. When dontDestroyOnLoad is set, the singleton survives
 * scene loads, opens the default file through InitLog and subscribes logMessageReceived. Accepted
 * messages go into a ThreadSafeFileBuffer, whose timer appends its queue to the file every three
 * seconds and whose Dispose, called from OnDestroy, writes what remains.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;

namespace RENDABEX.i4MEETING.Log
{
  public class RENDABEXLoggingManager : MonoBehaviour
  {
    private enum _logLevelsEnum
    {
      _Error,
      _Warning,
      _Message,
      _Assert
    }

    private ThreadSafeFileBuffer<string> threadSafeFileBuffer;

    [Header("Configuration")]
    [Tooltip("Should the Logging Manager object be persisted through scene changes?")]
    [FormerlySerializedAs("m_DontDestroyOnLoad")]
    public bool dontDestroyOnLoad = true;

    //Laden über static RENDABEXLoggingManager csglm = RENDABEXLoggingManager.singleton
    public static RENDABEXLoggingManager singleton{get; private set;}

    /// <summary>
    /// Compared against the _logLevelsEnum values 0 to 3 in logMessageReceived.
    /// </summary>
    public int _logLevel {get; set;} = 3;

    private void Start()
    {
      InitializeSingleton();
    }

    void OnDestroy()
    {
      if (threadSafeFileBuffer != null)
        threadSafeFileBuffer.Dispose();
    }
    
    /// <summary>
    /// Swaps in a new buffer for the given path, or for LogFile.log in Application.dataPath when
    /// the path is empty. The old buffer is disposed, which flushes its queue to its own file, only
    /// once the replacement exists. If creation throws, the old buffer is restored; if dataPath
    /// isn't writable, the old buffer simply stays in use.
    /// </summary>
    public void InitLog(string logfile)
    {
      ThreadSafeFileBuffer<string> oldthreadSafeFileBuffer = null;
      try {
        if (threadSafeFileBuffer != null) {
          oldthreadSafeFileBuffer = threadSafeFileBuffer;
        }
        if (!string.IsNullOrEmpty(logfile)) {
          threadSafeFileBuffer = new ThreadSafeFileBuffer<string>(logfile, 3);
        } else {
          if (IsDirectoryWritable(Application.dataPath)) {
            string file_name = Application.dataPath + "/" + "LogFile.log";
            // The default file is deleted first because the buffer only ever appends.
            if (System.IO.File.Exists(file_name)) {
              System.IO.File.Delete(file_name);
            }
            threadSafeFileBuffer = new ThreadSafeFileBuffer<string>(file_name, 3);
          }
        }
      }
      catch (System.Exception e) {
        Debug.Log("Error at init logfile : "+e.Message);
        threadSafeFileBuffer = oldthreadSafeFileBuffer;
      }
      if (threadSafeFileBuffer != oldthreadSafeFileBuffer && oldthreadSafeFileBuffer != null) {
        oldthreadSafeFileBuffer.Dispose();
      }
    }

    bool isFileWriteable(string filePath)
    {
      using (FileStream fs = new FileStream(filePath, FileMode.Open))
      {
        bool val = fs.CanWrite;
        fs.Close();
        return val;
      }
    }

    bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
    {
      try
      {
        // A file with a random name and a one-byte buffer is created and removed again on close
        // through DeleteOnClose. Any exception means the directory is treated as not writable.
        using (FileStream fs = File.Create(
            Path.Combine(
                dirPath, 
                Path.GetRandomFileName()
            ), 
            1, 
            FileOptions.DeleteOnClose)
        )
        { }

        return true;
      }
      catch
      {
        if (throwIfFails)
          throw;
        else
          return false;
      }
    }

    /// <summary>
    /// Runs on whatever thread raised the message, because it is attached to
    /// logMessageReceivedThreaded. Each case drops its own type and falls through to the cases
    /// below it. At 0, Error, Warning, Log and Assert are dropped and only Exception is written; at
    /// the default 3, only Assert is dropped; any value outside 0 to 3 writes all types.
    /// </summary>
    void logMessageReceived(string condition, string stackTrace, LogType type)
    {
      switch (_logLevel) {
        case (int)_logLevelsEnum._Error: {
          if (type == LogType.Error)
            return;
          goto case (int)_logLevelsEnum._Warning;
        }
        case (int)_logLevelsEnum._Warning: {
          if (type == LogType.Warning)
            return;
          goto case (int)_logLevelsEnum._Message;
        }
        case (int)_logLevelsEnum._Message: {
          if (type == LogType.Log)
            return;
          goto case (int)_logLevelsEnum._Assert;
        }
        case (int)_logLevelsEnum._Assert: {
          if (type == LogType.Assert)
            return;
          goto default;
        }
        default: {
          if (threadSafeFileBuffer != null) {
            // Exceptions and errors get their stack trace on a new line when one is given.
            threadSafeFileBuffer.AddResult(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " - " + 
                              type.ToString().PadLeft(10) + " - " + condition + ((type == LogType.Exception || type == LogType.Error) && !string.IsNullOrEmpty(stackTrace) ? "\n\tSTACKTRACE : " + stackTrace : " "));
          }
          break;
        }
      }
    }

    bool InitializeSingleton()
    {
      if (singleton == null)
      {
        // Only the persistent singleton opens a file and listens for messages.
        if (this.dontDestroyOnLoad)
        {
          singleton = this;
          if (Application.isPlaying)
          {
            DontDestroyOnLoad(gameObject);
          }
          InitLog("");
          Application.logMessageReceivedThreaded += logMessageReceived;
        }
        else
          singleton = this;

        return true;
      }

      Debug.LogWarning("Multiple LoggingManager detected in the scene. Only one NetworkManager can exist at a time. The duplicate LoggingManager will be destroyed.");

      // Destroy this gameobject because there can be only one singleton instance at a time
      Destroy(gameObject);

      return false;
    }
  }

  /// <summary>
  /// Lets many threads enqueue items while a thread-pool timer drains them. Each flush opens the
  /// file in append mode, writes every item it can dequeue, and closes the file again.
  /// </summary>
  public class ThreadSafeFileBuffer<T> : IDisposable
  {
    readonly System.Threading.Timer m_timer;
    readonly string m_filePath;
    readonly System.Collections.Concurrent.ConcurrentQueue<T> m_buffer = new System.Collections.Concurrent.ConcurrentQueue<T>();

    public ThreadSafeFileBuffer(string filePath, int flushPeriodInSeconds = 5)
    {
      m_filePath = filePath;
      TimeSpan timeSpan = TimeSpan.FromSeconds(flushPeriodInSeconds);
      m_timer = new System.Threading.Timer(FlushBuffer, null, timeSpan, timeSpan);
    }

    public void AddResult(T result)
    {
      m_buffer.Enqueue(result);
    }

    public void Dispose()
    {
      // The timer is disposed first, then the final flush writes whatever is still queued.
      m_timer.Dispose();
      FlushBuffer();  
    }

    void FlushBuffer(object unused = null)
    {
      using (var streamWriter = new StreamWriter(m_filePath, true))
      {
        T next;
        while (m_buffer.TryDequeue(out next))
        {
          streamWriter.WriteLine(next);
        }
        streamWriter.Flush();
      }
    }
  }
}
