/*
 * Redirects Unity's log output into a text file while still passing every call on to the handler
 * that was active before. The constructor opens the file through setLogFile and then installs the
 * instance as Unity's log handler. Each LogFormat or LogException call writes a timestamped line,
 * flushes it, and forwards the call.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RENDABEX.i4MEETING.Log
{
  public class RENDABEXLogging : ILogHandler
  {
    private FileStream        fileStream;
    private StreamWriter      stream;

    /// <summary>
    /// Captured at field initialisation, which runs before the constructor swaps the handler, so
    /// this holds the previous handler and forwarding to it does not loop back into this class.
    /// </summary>
    private ILogHandler m_DefaultLogHandler = UnityEngine.Debug.unityLogger.logHandler;

    private string logFilePath = "";

    public RENDABEXLogging(string logfilePath = "")
    {
      this.setLogFile(logfilePath);
      Debug.unityLogger.logHandler = this;
    }

    public void setLogFile(string logfile = "")
    {
      try
      {
        if (!string.IsNullOrEmpty(logfile))
        {
          Debug.Log("Create New Logfile: "+logfile);
          // FileMode.Create truncates an existing file. If opening throws, stream keeps its
          // earlier value (null on first use), and then nothing is written to file.
          fileStream = new FileStream(logfile, FileMode.Create, FileAccess.ReadWrite);
          stream     = new StreamWriter(fileStream);
          Debug.Log("Create New Logfile: " + logfile);
        }
        else
        {
          string file_name = Application.dataPath + "/" + "LogFile.log";
          Debug.Log("Create New Logfile: " + file_name);
          fileStream = new FileStream(file_name, FileMode.Create, FileAccess.ReadWrite);
          stream     = new StreamWriter(fileStream);
          Debug.Log("Create New Logfile: " + logfile);
        }
      }
      catch (Exception e)
      {
        Debug.LogError("Error at create logfile: "+e.Message);
      }
    }

    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
      // Skipping one frame drops LogFormat itself, so frame 2 is three calls above it. Its class
      // and method are appended to the format string before string.Format runs.
      StackTrace st = new StackTrace(1, true);
      string Caller = "";
      if (st.GetFrame(2)!=null)
        Caller = "  (Classname: " + st.GetFrame(2).GetMethod().DeclaringType + " Methodname: " + st.GetFrame(2).GetMethod().Name + ")";
      if (stream != null)
      {
        stream.WriteLine(string.Format(DateTime.Now.ToLongTimeString() + " - " + logType.ToString().PadLeft(10) + " - " + format + Caller, args));
        stream.Flush();
      }
      m_DefaultLogHandler.LogFormat(logType, context, format, args);
    }

    public void LogException(Exception exception, UnityEngine.Object context)
    {
      LogType logType = LogType.Exception;
      try
      {
        if (stream != null)
        {
          // Any failure while writing is swallowed so the default
          // handler still receives the exception.
          stream.WriteLine(string.Format(DateTime.Now.ToLongTimeString() + " - " + logType.ToString().PadLeft(10) + " - " + exception + " - " + (context != null ? context.name : "")));
          stream.Flush();
        }
      }
      catch (Exception)
      {
      }
      m_DefaultLogHandler.LogException(exception, context);
    }
  }
}
