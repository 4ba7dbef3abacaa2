/*
 * Copies Unity log messages into a file, filtered by a numeric level. The first manager to start
 * becomes the singleton; if dontDestroyOnLoad is set, it survives scene loads, opens the default
 * log file and subscribes to the threaded log callback, and later instances are destroyed.
 * Messages are queued in ThreadSafeFileBuffer, whose timer writes them to disk every two seconds.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class RENDABEXLoggingManager : MonoBehaviour
{
	public static RENDABEXLoggingManager singleton { get; private set; }

	[Tooltip("Should the Logging Manager object be persisted through scene changes?")]
	[FormerlySerializedAs("m_DontDestroyOnLoad")]
	[Header("Configuration")]
	public bool dontDestroyOnLoad = true;

	/// <summary>
	/// Level filter: 0 keeps only Exception, 1 adds Error, 2 adds Warning, 3 drops only Assert, and
	/// any other value keeps everything.
	/// </summary>
	public int _logLevel { get; set; } = 3;
	ThreadSafeFileBuffer<string> threadSafeFileBuffer;

	public void InitLog(string logfile)
	{
		try
		{
			if (!String.IsNullOrEmpty(logfile))
			{
				threadSafeFileBuffer = new ThreadSafeFileBuffer<string>(logfile, 2);
			}
			else
			{
				string defaultLogfile = UnityEngine.Application.dataPath + "/LogFile.log";
				threadSafeFileBuffer = new ThreadSafeFileBuffer<string>(defaultLogfile, 2);
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Error at init logfile : " + ex.Message);
		}
	}

	private bool isFileWriteable(string filePath)
	{
		using (var stream = new FileStream(filePath, FileMode.OpenOrCreate)) { return stream.CanWrite; }
	}

	//----------------------------------------------------------------------

	private void Start()
	{
		InitializeSingleton();
	}

	private void logMessageReceived(string condition, string stackTrace, LogType type)
	{
		switch (_logLevel)
		{
			case 0:
				if (type == LogType.Error || type == LogType.Warning || type == LogType.Log || type == LogType.Assert)
					return;
				break;
			case 1:
				if (type == LogType.Warning || type == LogType.Log || type == LogType.Assert)
					return;
				break;
			case 2:
				if (type == LogType.Log || type == LogType.Assert)
					return;
				break;
			case 3:
				if (type == LogType.Assert)
					return;
				break;

		}

		// If no buffer exists because InitLog was not run or failed, messages that pass the filter
		// are dropped. A stack trace is appended only to Error and Exception entries that have
		// one.
		if (threadSafeFileBuffer != null)
		{
			threadSafeFileBuffer.AddResult(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " - " + type.ToString().PadLeft(10) + " - " +
				condition + ((type == LogType.Error || type == LogType.Exception) && !String.IsNullOrEmpty(stackTrace) ? "\n\tSTACKTRACE : " + stackTrace : " "));
		}
	}

	//----------------------------------------------------------------------

	private bool InitializeSingleton()
	{
		if (singleton == null)
		{

			// With dontDestroyOnLoad false, the instance becomes the singleton but opens no file
			// and never subscribes, so nothing is written.
			if (dontDestroyOnLoad)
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
		else
		{
			Debug.LogWarning("Multiple LoggingManager detected in the scene. Only one NetworkManager can exist at a time. The duplicate LoggingManager will be destroyed.");
			Destroy(gameObject);
			return false;
		}
	}
}

/// <summary>
/// The concurrent queue lets log callbacks on any thread enqueue without locking, while only the
/// timer callback and Dispose write to the StreamWriter.
/// </summary>
public class ThreadSafeFileBuffer<T> : IDisposable
{
	private readonly StreamWriter m_writer;
	private readonly ConcurrentQueue<T> m_buffer = new ConcurrentQueue<T>();
	private readonly Timer m_timer;
	public ThreadSafeFileBuffer(string filePath, int flushPeriodInSeconds = 5)
	{
		m_writer = new StreamWriter(filePath);
		var flushPeriod = TimeSpan.FromSeconds(flushPeriodInSeconds);
		m_timer = new Timer(FlushBuffer, null, flushPeriod, flushPeriod);
	}

	public void AddResult(T result)
	{
		m_buffer.Enqueue(result);
	}

	/// <summary>
	/// Stops the timer, writes whatever is still queued and then closes the writer; closing the
	/// writer before the final flush would lose the queued lines.
	/// </summary>
	public void Dispose()
	{
		this.m_timer.Dispose();
		this.FlushBuffer();
		this.m_writer.Dispose();
	}

	private void FlushBuffer(object unused = null)
	{
		T result;
		while (this.m_buffer.TryDequeue(out result))
		{
			this.m_writer.WriteLine(result);
		}
		this.m_writer.Flush();
	}
}
