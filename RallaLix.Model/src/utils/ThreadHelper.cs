/*
 * Runs a delegate on its own thread, with an optional IThreadContainer told when the thread starts
 * (in Start) and when it ends (in RunThread's finally block, which also disposes the timer). The
 * timer is started only by DelayedAbort, and its elapse calls Abort. Abort works in two stages:
 * the first call aborts the thread and marks the state Aborting. If the thread has not finished by
 * the next elapse (the timer resets itself), the second call restarts the application unless exit
 * was requested, then kills the process. LifeTime is in milliseconds, limited to 1000 through
 * 1000000.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Timers;

using RallaLix.Model.Properties;

namespace RallaLix.Model.utils
{
	public class ThreadHelper
	{
		//поток
		private Thread thread_;
		private System.Timers.Timer timer_;
		//контейнер, который хранит имена и статус потоков
		private IThreadContainer treadcontainer_;

	  	/// <summary>
	  	/// Called with no arguments by RunThread on the worker thread.
	  	/// </summary>
	  	private MethodThread mthThread;

		//флаг
		private ThreadAbortState threadAbortedState;

		//это я добавил , чтобы знать когда продолжать работу , и когда заккрывать прогу, после того как отработает abort
		private bool exit = false;
		private string propertyName_ = String.Empty;
		/// <summary>
		/// Set by Dispose; DelayedAbort then returns early so that it never starts the disposed
		/// timer.
		/// </summary>
		private bool disposed_ = false;

		/// <summary>
		/// запуск потока methodTread без возможности установить свойства в контейнере
		/// </summary>
		/// <param name="methodTread">метод для запуска в потоке</param>
		/// <param name="lifeTime">время до прерывания потока</param>
		public ThreadHelper(MethodThread methodTread, double lifeTime)
		{
			this.mthThread = methodTread;
			InitializeTimer(lifeTime);
			// The thread is created here but does not run until Start is called.
			thread_ = new Thread(RunThread);
		}

		/// <summary>
		/// запуск threadhelper'а с установкой свойства в контейнере при работе с потоком
		/// </summary>
		/// <param name="methodTread">метод для запуска в потоке</param>
		/// <param name="lifeTime">время жизни</param>
		/// <param name="propertyName">имя свойства</param>
		/// <param name="treadcontainer">контейнер</param>
		public ThreadHelper(MethodThread methodTread, double lifeTime, string propertyName, IThreadContainer treadcontainer)
			: this(methodTread, lifeTime)
		{
			propertyName_ = propertyName;
			treadcontainer_ = treadcontainer;
		}

		private void InitializeTimer(double lifeTime)
		{
		  timer_ = new System.Timers.Timer();
			// A new Timer's Interval is 100 ms, so a lifeTime outside 1000 to 1000000 is ignored
			// and the interval stays 100 ms.
			LifeTime = lifeTime;
			timer_.Elapsed += new ElapsedEventHandler(timer_Elapsed);
		}

		private void RunThread()
		{
			try
			{
				//запускаем работу метода
				mthThread();
			}
			catch (ThreadAbortException)
			{
				// IsThreadAborted is true only briefly, because Dispose in the finally block
				// resets the state to None.
				threadAbortedState = ThreadAbortState.Aborted;
				return;
			}
			catch (Exception e)
			{
				Configuration.ToConsole("ThreadHelper.RunThread, Exception: {0}", e.Message);
				return;
			}
			finally
			{
				// Runs on every exit path, including abort: the timer is turned off first so it
				// cannot fire during teardown, and then the container is notified and the helper
				// disposed.
				timer_.Enabled = false;
				StopThread();
			}
		}

		protected void timer_Elapsed(Object sender, ElapsedEventArgs e)
		{
			// System.Timers.Timer raises this on a thread-pool thread, not on the worker thread.
			Abort();
		}

		public void Start()
		{
			// Registers with the container before the thread runs, so the stop notice from
			// RunThread cannot come before the start notice.
			StartThread();
			thread_.Start();
		}

		public void Suspend()
		{
			thread_.Suspend();
		}

		public void Resume()
		{
			thread_.Resume();
		}

		public void Interrupt()
		{
			thread_.Interrupt();
		}

		public void Join()
		{
			thread_.Join();
		}

		public void Abort()
		{
			if (threadAbortedState == ThreadAbortState.None)
			{
				// First stage: the thread is asked to abort, and the next elapse decides whether
				// the process must go.
				thread_.Abort();
				threadAbortedState = ThreadAbortState.Aborting;
				return;
			}

			// Only reached when the first abort has not ended the thread. Unless exit was
			// requested, the application restarts without auto-login, and then the current process
			// is killed either way.
			if (!exit)
				RestartApp(false);
			CloseProcess();
		}

		public void DelayedAbort(bool exit)
		{
			this.exit = exit;
			if (disposed_)
				return;
			// Stopping first makes Start count the full interval again. With an interval of 1000
			// ms or less, including the 100 ms default, the timer stays stopped and no abort
			// happens.
			timer_.Stop();
			//прежде чем грохнуть, ждём 60 секунд
			if (timer_.Interval > 1000)
			{
				Configuration.ToConsole("Waiting for to abort a working thread during 60 secs");
				timer_.Start();
			}
		}

		public double LifeTime
		{
			get
			{
				return timer_.Interval;
			}

			set//min 1sek, max 1000 sek
			{
            if (timer_.Interval != value)
				{
					// Values outside 1000 to 1000000 are ignored and the old interval is kept.
					if ((value < 1000) || (value > 1000000))
						return;
					timer_.Interval = value;
				}
			}
		}

		public string Name
		{
			get
			{
				return thread_.Name;
			}
		}

		public ThreadPriority Priority
		{
			get
			{
				return thread_.Priority;
			}

			set
			{
				if (thread_.Priority != value)
				{
					thread_.Priority = value;
				}
			}
		}

		public bool IsAlive
		{
			get { return thread_.IsAlive; }
		}

		public bool IsThreadAborted
		{
			get { return threadAbortedState == ThreadAbortState.Aborted; }
		}
		
		#region For IThreadContainer

		protected void StartThread()
		{
			if (treadcontainer_ != null)
			{
				treadcontainer_.StartThread(propertyName_, this);
			}
		}

		protected void StopThread()
		{
			if (treadcontainer_ != null)
			{
				treadcontainer_.StopedThread(propertyName_, this);
			}
			// Runs on the worker thread at the end of RunThread.
			Dispose();
		}

		protected void Dispose()
		{
			Configuration.ToConsole("Stopped working thread.");
			//Монитор отключается
			timer_.Stop();
			//Обработчик событий отключается
			timer_.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
			timer_.Dispose();
			disposed_ = true;
			// After the reset, a further Abort call would abort the thread again instead of
			// restarting the application.
			threadAbortedState = ThreadAbortState.None;
			treadcontainer_ = null;
		}

		#endregion
		
		#region static methods
		
		/// <summary>
		/// Restart application with start parameters
		/// </summary>
		/// <param name="autologin"></param>
		public static void RestartApp(Boolean autologin)
		{
			ProcessStartInfo ProcInfo = new ProcessStartInfo(Assembly.GetEntryAssembly().Location);
			// The arguments are the auto-login or no-auto-login command and the restart flag from
			// settings, separated by a space.
			ProcInfo.Arguments = string.Format("{0} {1}", (autologin) ? Settings.Default.AutoLoginCmd : Settings.Default.NoAutoLoginCmd, Settings.Default.RestartCmdFlag);
			string outstring = string.Empty;
			Configuration.StartProcess(ProcInfo, out outstring);
		}

		public static void RestartAppAs()
		{
			string outstring = string.Empty;
			bool ret = Configuration.StartProcessAs(new ProcessStartInfo(Assembly.GetEntryAssembly().Location), NorvaLor.Resources.COULD_NOT_INITIALIZE_LEAF_UNDER_NON_ADMIN, out outstring);
			// Calls itself again for each failed start until StartProcessAs reports success.
			if (!ret)
				RestartAppAs();
		}

		public static void CloseProcess()
		{
			try
			{
				// Kill ends the current process; any exception here is swallowed.
				Process.GetCurrentProcess().Close();
				Process.GetCurrentProcess().Kill();
			}
			catch (Exception) { }
		}


		#endregion

	}//class
}
