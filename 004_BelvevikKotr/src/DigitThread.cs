using System;
using System.Collections;
using System.Threading;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.Lumberjack;
using UnityEngine;

/// <summary>
/// Implements a generic mechanism for performing CPU intensive tasks off of the main thread and a mechanism to allow
/// for those tasks to call back to the main thread.  
/// 
/// To create a new DigitThread:  var bt = new DigitThread();
///
/// To setup the callbacks
/// To setup the work function:  bt.OnDoWork += performDataParse	// this will be called off the main thread
/// To setup the callback:  bt.OnCompleteByCallerContext += setupDrawing	// this will be called on the main thread.  The world is locked until this is complete!
/// 
/// To setup data:	you can set the data field if you need it, or you can pass it in to DoWorkAsync in the arg - both are returned
/// bt.Data = QueryResult;
/// 
/// To call the thread:
///  bt.DoWorkAsync();	// immediately returns, performDataParse is called off thread, and the setupDrawing is called on the main thread when complete.
/// </summary>  
public class DigitThread
{
	IAsyncResult _result;
	QueueSyncContext _callerContext;
	/// <summary>
	/// Shared by all instances; taken from KotrContext on first use unless SetCoroutineStarter has
	/// set it.
	/// </summary>
	static ICoroutineStarter _monoBehaviour;

	public object Data;

	public delegate void ThreadDoWork(object arg, ref object data);
	public event ThreadDoWork OnDoWork
	{
		add { _threadDoWork += value; }
		remove { _threadDoWork -= value; }
	}
	private ThreadDoWork _threadDoWork = null;

	public event SendOrPostCallback OnCompleteByCallerContext
	{
		add { _sendOrPostCallback += value; }
		remove { _sendOrPostCallback -= value; }
	}
	private SendOrPostCallback _sendOrPostCallback = null;

	public DigitThread() { }

	public void DoWorkAsync(object arg)
	{
		if (_monoBehaviour == null)
		{
			_monoBehaviour = KotrContext.Instance.CoroutineStarter;

			if (_monoBehaviour == null)
			{
				Logger.LogUi(LogLevel.WARN, "----- No CoroutineStarter for DigitThread, returning ");
				// Without a starter the work never runs and no completion callback fires.
				return;
			}
		}
		
		// start the processing callback
		_monoBehaviour.StartCoroutine(ProcessThreadCallback());
		// OnDoWork must be subscribed first; a null delegate throws here. The work runs on a pool
		// thread (delegate BeginInvoke is not available on this runtime).
		object data = Data;
		_result = System.Threading.Tasks.Task.Run(() => _threadDoWork(arg, ref data)).ContinueWith(task => OnCompleteCallback(task, data));
	}

	public static void SetCoroutineStarter(ICoroutineStarter monoBehavior)
	{
		_monoBehaviour = monoBehavior;	
	}

	// process the callback on the main thread
	private IEnumerator ProcessThreadCallback()
	{
		var queue = new ConcurrentQueue<QueueSyncContext.CallBackData>();

		_callerContext = new QueueSyncContext(queue);
		// Installs the queue context on the main thread, replacing whatever context was set there.
		SynchronizationContext.SetSynchronizationContext(_callerContext);

		// proccess the callback on the main thread
		bool processedCallback = false;
		while (!processedCallback)
		{
			// Polls once per frame; only the first posted callback runs, then the coroutine ends.
			QueueSyncContext.CallBackData callBack = queue.Peek();
			if (callBack != null)
			{
				callBack.callback(callBack.obj);
				processedCallback = true;
			}
			else
			{
				yield return null;
			}
		}

	}


	//// because we bypass the thread callBack, this will be called on the created thread
	private void OnCompleteCallback(System.Threading.Tasks.Task task, object data)
	{
		// The work's final data comes back through its ref argument, not through the Data field;
		// if the work threw, the callback receives a blank object.
		object obj = new object();
		if (task.IsFaulted)
		{
		    Logger.LogUi(LogLevel.WARN, "----- EXECPTION IN THREAD " + task.Exception.InnerException.Message + "  TRACE: " + task.Exception.InnerException.StackTrace);
		}
		else
		{
			obj = data;
		}

		// Subscribe OnCompleteByCallerContext before DoWorkAsync; without a handler nothing is
		// posted and the waiting coroutine keeps yielding every frame.
		if (_sendOrPostCallback != null)
		{
			_callerContext.Post(_sendOrPostCallback, obj);
		}
	}
}
