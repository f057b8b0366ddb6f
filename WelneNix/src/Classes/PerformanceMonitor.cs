/*
 * Keeps rolling one-second samples of total CPU time, the memory paging rate and the sessions row
 * count for the dashboard charts. Init builds three synchronized queues and two performance
 * counters, stores a first sample of each, and starts a timer whose callback, GatherStatistics,
 * trims each queue and then adds a new sample. The static properties hand out array snapshots,
 * oldest sample first. Destroy stops the timer and clears the shared state; a callback that then
 * finds the counters null calls Init again.
 */
using System;
using System.Web;
using System.Threading;
using System.Data;
using System.Diagnostics;
using System.Collections;
using System.Configuration;

namespace WelneNix.Classes
{
	/// <summary>
	/// Summary description for PerformanceMonitor.
	/// </summary>
	public class PerformanceMonitor
	{
		private const int MAX_MEASUREMENTS = 20;
		private const int WAIT_INTERVAL = 1000;

		private static System.Threading.Timer timer;
		private static Queue cpuValues;
		private static Queue memoryValues;
		private static Queue sessionValues;

		private static PerformanceCounter cpuCounter;
		private static PerformanceCounter memoryCounter;

		public static object[] CPUUtilization
		{
			get 
			{
				return cpuValues.ToArray();
			}
		}

		public static object[] MemoryUtilization
		{
			get
			{
				return PerformanceMonitor.memoryValues.ToArray();
			}
		}

		public static object[] SessionUtilization
		{
			get
			{
				return PerformanceMonitor.sessionValues.ToArray();
			}
		}
		
		public static void Init()
		{
			// The synchronized wrappers are needed because the timer callback writes the queues on
			// a thread-pool thread while page requests read them.
			cpuValues = Queue.Synchronized(new Queue(MAX_MEASUREMENTS));
			memoryValues = Queue.Synchronized(new Queue(MAX_MEASUREMENTS));
			sessionValues = Queue.Synchronized(new Queue(MAX_MEASUREMENTS));

			cpuCounter = new PerformanceCounter();
			cpuCounter.MachineName = ".";
			cpuCounter.CategoryName = "Processor";
			cpuCounter.CounterName = "% Processor Time";
			cpuCounter.InstanceName = "_Total";

			memoryCounter = new PerformanceCounter();
			memoryCounter.MachineName = ".";
			memoryCounter.CategoryName = "Memory";
			memoryCounter.CounterName = "Pages/sec";
			
			// initialize the queues with data values
			cpuValues.Enqueue(cpuCounter.NextValue());
			memoryValues.Enqueue(memoryCounter.NextValue());
			int numSessions = GetNumberOfSessions();
			sessionValues.Enqueue(numSessions);
			
			// start the monitoring thread
			TimerCallback cb = new TimerCallback(GatherStatistics);
			// A due time of 0 runs the first callback at once, so each queue soon holds two
			// samples taken almost together.
			PerformanceMonitor.timer = new System.Threading.Timer(cb, null, 0, WAIT_INTERVAL);
		}
		
		public static void Destroy()
		{
			if(PerformanceMonitor.timer != null)
				PerformanceMonitor.timer.Dispose();
			PerformanceMonitor.timer = null;
			
			PerformanceMonitor.cpuCounter = null;
			PerformanceMonitor.cpuValues = null;
			PerformanceMonitor.memoryCounter = null;
			PerformanceMonitor.memoryValues = null;
			PerformanceMonitor.sessionValues = null;
		}

		private static void GatherStatistics(object param)
		{
			if(cpuCounter != null && memoryCounter != null)
			{
				if(cpuValues.Count >= MAX_MEASUREMENTS)
				{
					// Oldest samples are dropped until one slot is free, so after the enqueue the
					// count stays at most 20.
					while(cpuValues.Count >= MAX_MEASUREMENTS)
					{
						cpuValues.Dequeue();
					}
				}
				cpuValues.Enqueue(cpuCounter.NextValue());

				if(memoryValues.Count >= MAX_MEASUREMENTS)
				{
					while(memoryValues.Count >= MAX_MEASUREMENTS)
					{
						memoryValues.Dequeue();
					}
				}
				memoryValues.Enqueue(memoryCounter.NextValue());

				if(sessionValues.Count >= MAX_MEASUREMENTS)
				{
					while(sessionValues.Count >= MAX_MEASUREMENTS)
					{
						sessionValues.Dequeue();
					}
				}
				// A failed session count only skips that sample, so the session queue can hold
				// fewer entries than the CPU and memory queues.
				try
				{
					int numSessions = GetNumberOfSessions();
					sessionValues.Enqueue(numSessions);
				}
				catch(Exception)
				{
					// no sample while the sessions database cannot be read
				}
			}
			else
			{
				// Reached after Destroy has nulled the counters; this rebuilds every queue and
				// counter, so earlier samples are lost.
				Init();
			}
		}

		public static int GetNumberOfSessions()
		{
			string sql = string.Format("SELECT {0} FROM sessions", "count(session_id) as \'Count\'");
			DataSet ds = OdbcHelper.ExecuteDataset(ConfigurationSettings.AppSettings["ConnectionString"], sql);

			if(ds.Tables.Count == 1)
			{
				if(ds.Tables[0].Rows.Count == 1)
				{
					DataRow row = ds.Tables[0].Rows[0];
					return Convert.ToInt32(row["Count"].ToString());
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return 0;
			}
		}
	}
}
