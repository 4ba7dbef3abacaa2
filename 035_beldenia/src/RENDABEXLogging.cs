using System;
using System.IO;
using System.Diagnostics;

/// <summary>
/// Copies every Unity log call to a file, then forwards it to the previous handler.
/// </summary>
public class RENDABEXLogging : UnityEngine.ILogHandler
{
    //file stream for creating a new text file
    FileStream fileStream;
    StreamWriter stream;
    private string logFilePath = "";


    /// <summary>
    /// Initialisiert das Logging in Files.
    /// </summary>
    /// <param name="logfilePath">Kompletter Pfad zum LogFile</param>
    public RENDABEXLogging(string logfilePath = "")
    {
        setLogFile(logfilePath);
        UnityEngine.Debug.unityLogger.logHandler = this;
    }

    /// <summary>
    /// Setzt den Namen des LogFiles.
    /// </summary>
    /// <param name="logfile">Kompletter Pfad zum LogFile</param>
    public void setLogFile(string logfile = "")
    {
        // An empty or null path falls back to LogFile.log in the data folder; FileMode.Create
        // truncates an existing file.
        try
        {
            if (!String.IsNullOrEmpty(logfile))
            {
                UnityEngine.Debug.Log("Create New Logfile: " + logfile);
                fileStream = new FileStream(logfile, FileMode.Create, FileAccess.ReadWrite);
                stream = new StreamWriter(fileStream);
                UnityEngine.Debug.Log("Create New Logfile: " + logfile);
            }
            else
            {
                string defaultLogfile = UnityEngine.Application.dataPath + "/LogFile.log";
                UnityEngine.Debug.Log("Create New Logfile: " + defaultLogfile);
                fileStream = new FileStream(defaultLogfile, FileMode.Create, FileAccess.ReadWrite);
                stream = new StreamWriter(fileStream);
                UnityEngine.Debug.Log("Create New Logfile: " + logfile);
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("Error at create logfile: " + ex.Message);
        }
    }

    //log to file
    public void LogFormat(UnityEngine.LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        // Get caller methodname and classname
        StackTrace stacktrace = new StackTrace(1, true);
        string methodinformation = "";
        if (stacktrace.GetFrame(2) != null)
        {
            methodinformation = "  (Classname: " + stacktrace.GetFrame(2).GetMethod().DeclaringType + " Methodname: " + stacktrace.GetFrame(2).GetMethod().Name + ")";
        }
        if (stream != null)
        {
            // format is pasted into the composite string, so any braces in the timestamp or the
            // method text become format items too.
            stream.WriteLine(String.Format(DateTime.Now.ToLongTimeString() + " - " + logType.ToString().PadLeft(10) + " - " + format + methodinformation, args));
            stream.Flush();
        }
        m_DefaultLogHandler.LogFormat(logType, context, format, args);
    }

    //exception logging to file, should pass the context if your using this for Unity Objects
    public void LogException(Exception exception, UnityEngine.Object context)
    {
        UnityEngine.LogType logType = UnityEngine.LogType.Exception;
        try
        {
            if (stream != null)
            {
                // A null context is written as an empty name; the empty catch still lets the default handler run.
                stream.WriteLine(String.Format(DateTime.Now.ToLongTimeString() + " - " + logType.ToString().PadLeft(10) + " - " + exception + " - " + (context != null ? context.name : "")));
                stream.Flush();
            }
        }
        catch (Exception)
        {

        }
        m_DefaultLogHandler.LogException(exception, context);
    }

    /// <summary>
    /// Field initialisers run before the constructor body, so this captures the previous handler
    /// before it is replaced.
    /// </summary>
    UnityEngine.ILogHandler m_DefaultLogHandler = UnityEngine.Debug.unityLogger.logHandler;
}
