using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using AutoUpdate;
using B;
using C;
using ThreadState = System.Threading.ThreadState;

namespace AddressBookUi
{
/// <summary>
	/// Atributo AuthorAttribute.
	/// </summary>
internal class AuthorAttribute : Attribute
{
	public AuthorAttribute(string authorName){}
} // atributo AuthorAttribute

	/// <summary>
	/// Classe Main do programa.
	/// </summary>
[AuthorAttribute("Alex Sample")]
public class Launcher
{
	private Mutex m_singleInstance;

	private bool WaitSingleInstance()
	{
		try
		{
			return m_singleInstance.WaitOne(2000,false);
		}
		catch (AbandonedMutexException)
		{
			// the previous owner exited without releasing; ownership passes to this thread
			return true;
		}
	}
	
	public Launcher()
	{
		m_objLiveUpdate		= null;
		m_threadLiveUpdate	= null;		
		m_blnIsUpdateAvailable = false;
		m_ThreadFormMain = null;
		
		m_EventMainThreadCompleted = new AutoResetEvent(false);		

		// The manifest is written next to the executable only if none exists yet. Windows reads it
		// only on a later start. The resource name is namespace + exe file name + ".manifest",
		// e.g. "AddressBookUi.Softphone.exe.manifest". Any failure here is swallowed.
		try{
			//if file exists skip manifest creationing
			if (!File.Exists(Application.ExecutablePath + ".manifest"))
			{
				//create manifest file
				FileStream fs =  new FileStream(Application.ExecutablePath + ".manifest", FileMode.CreateNew);		
				//xml namespace
				Stream s = this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + "." + Path.GetFileName(Application.ExecutablePath) + ".manifest");
				//read from resource
				byte[] xml = new byte[s.Length];
				s.Read(xml, 0, (int)s.Length);
				//write to disk
				fs.Write(xml, 0, (int)s.Length);
				fs.Close();
			}//end if
		}catch (Exception){}
		
		// Passing true requests ownership at creation. When no other process holds the mutex,
		// WaitOne returns at once. When another instance holds it, WaitOne waits up to 2000 ms, so
		// an instance that is closing (for example one started by Relaunch) has time to release it
		// before this one gives up.
		m_singleInstance = new Mutex(true,"SoftphoneMutexSingleInstance");

		if (WaitSingleInstance())
		{			
			//there isnt any instance of the application running, continue
			try
			{
			//Kill VoIP Programs
			Process[] processesArray = (Process[])Process.GetProcesses();
			// All kills share one try, so the first process that cannot be killed stops the rest
			// of the loop.
			foreach (Process process in processesArray)
			{
				// Names are compared in lower case, so "X-Lite" also matches.
				switch(process.ProcessName.ToLower())
				{
					case "x-pro":
					case "x-lite":
					case "siprtp":
					case "myjabberae":
						process.Kill();
						break; 				
				}
			}
			}catch (Exception){}//end try


            //fix the short cut arguments bug
            #region Desktop Shortcut
            try
            {
                string strDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string dskShortcutPath = Path.Combine(strDesktopPath, "Softphone.lnk");

                //only correct shortcut if it exists
                if (File.Exists(dskShortcutPath))
                {
                    //read all content
                    FileStream fs = new FileStream(dskShortcutPath, FileMode.Open, FileAccess.Read);
                    byte[] all = new byte[fs.Length];
                    fs.Read(all, 0, all.Length);
                    fs.Close();

                    //if broken short cut, delete and remake it
                    string strContent = ErrorLogger.A().GetString(all);
                    // The desktop link is checked for "\NewShortcut1". The Start Menu check below
                    // uses the shorter "\NewShortcut", which also matches any link containing
                    // "\NewShortcut1".
                    if (strContent.IndexOf("\\NewShortcut1") > -1)
                    {
                        File.Delete(dskShortcutPath);
                        ShellShortcut s = new ShellShortcut();
                        s.A(Path.Combine(DpiHelper.A(), "Softphone.exe"));
                        s.b(dskShortcutPath);
                        s.B(Localizer.Translate("AppName"));
                        s.a(DpiHelper.A());
                        s.A();
                    }//end if
                }//end if                      
            }
            catch (Exception ex)
            {
                ErrorLogger.A(appName + ":Main", ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, true);
            }
            #endregion

            //fix the short cut arguments bug
            #region Start Menu
            try
            {
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), Localizer.Translate("AppName"));
                string msShortcutPath = Path.Combine(folderPath, "Softphone.lnk");

                //only correct shortcut if it exists
                if (File.Exists(msShortcutPath))
                {
                    //read all content
                    FileStream fs = new FileStream(msShortcutPath, FileMode.Open, FileAccess.Read);
                    byte[] all = new byte[fs.Length];
                    fs.Read(all, 0, all.Length);
                    fs.Close();

                    //if broken short cut, delete and remake it
                    string strContent = ErrorLogger.A().GetString(all);
                    // A matching link is deleted and rebuilt, pointing to Softphone.exe in the
                    // folder returned by DpiHelper.A().
                    if (strContent.IndexOf("\\NewShortcut") > -1)
                    {
                        File.Delete(msShortcutPath);
                        ShellShortcut s = new ShellShortcut();
                        s.A(Path.Combine(DpiHelper.A(), "Softphone.exe"));
                        s.b(msShortcutPath);
                        s.B(Localizer.Translate("AppName"));
                        s.a(DpiHelper.A());
                        s.A();
                    }//end if
                }//end if                      
            }
            catch (Exception ex)
            {
				ErrorLogger.A(appName + ":Main",ex.Message + "\r\n" +  ex.Source + "\r\n" +  ex.StackTrace,true);
			}
            #endregion

			//MainForm
			RunMain();
			
		}//end if
		else
		{
			//another instance is running, just exit
			MessageBox.Show(Localizer.Translate("AnotherInstanceRunning"),Localizer.Translate("Information"),MessageBoxButtons.OK,MessageBoxIcon.Warning);
			// The second instance only logs and returns; it does no cleanup and shows no window.
			ErrorLogger.A(appName + ":ClassMain","Another Instance Running" ,true);			
		}//end else
		
		//fim
		}//end construtor



	private AutoUpdater m_objLiveUpdate;
	private Thread m_threadLiveUpdate;
	private bool m_blnIsUpdateAvailable;
	private Thread m_ThreadFormMain;
	private AutoResetEvent	m_EventMainThreadCompleted;

	private static CallHistoryFactory m_FormMain = null;
	public static SplashForm Splash = null;
	private static string appName = "Softphone";

	/// <summary>
	/// This can return null before the form thread creates the form.
	/// </summary>
	public static CallHistoryFactory GetActiveForm()
	{
		return m_FormMain;
	}

	[STAThread]
	private static void Main() 
	{
		try
		{
            // This first log write doubles as a check for write permission. Without that
            // permission the program shows a message and exits before doing anything else.
            ErrorLogger.A("", Localizer.Translate("AppStart"), true);
        }
		catch(UnauthorizedAccessException)
		{
			MessageBox.Show(Localizer.Translate("nowritepermissions"),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			return;
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message,Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			MessageBox.Show(Localizer.Translate("initialerror"),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			return;
		}			
		
		//attempt to delete old install state file
		//to prevent "Internal Error Desinstalling"
		//new install state files are saved on user-data only						
		try
		{
			// File.Delete does not throw for a missing file. Any other failure, such as a locked
			// file, skips all the deletes after it.
			File.Delete(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"Softphone.InstallState"));
			File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),"temp.dll"));
			File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),"temp.pdb"));
			File.Delete(Path.Combine(DpiHelper.A(), "X-PRO.exe"));
			File.Delete(Path.Combine(DpiHelper.A(), "XscSIPRemoteControlDLL.dll"));
			File.Delete(Path.Combine(DpiHelper.A(), "unicows.dll"));
			File.Delete(Path.Combine(DpiHelper.A(), "NetXscSIPRemoteControlDLL.dll"));
		}
		catch(Exception ex)
		{
			ErrorLogger.A(appName + ":Main",ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace ,true);
		}
		
		// Each flag is matched with a leading space so that it counts only as a separate argument.
		// EndsWith covers the case where it is the last argument. The match ignores case, so "
		// -DebugSip" also counts.
		if(null!=Environment.CommandLine)
		if(-1<Environment.CommandLine.ToLower().IndexOf(" -debugsip ")
		||Environment.CommandLine.ToLower().EndsWith(" -debugsip"))
		DpiHelper.a(true);
		
		if(null!=Environment.CommandLine)
		if(-1<Environment.CommandLine.ToLower().IndexOf(" -vonshow ")
		||Environment.CommandLine.ToLower().EndsWith(" -vonshow"))
		DpiHelper.A(true);
		
		if(null!=Environment.CommandLine)
		if(-1<Environment.CommandLine.ToLower().IndexOf(" -showrevisionnumber ")
		||Environment.CommandLine.ToLower().EndsWith(" -showrevisionnumber"))
		DpiHelper.B(true);
			
		//show main form
		Console.WriteLine("Starting Main Thread");
		// The whole program runs inside this constructor. The registry cleanup after it runs only
		// after the program has exited or refused to start.
		new Launcher();
		Console.WriteLine("Finished Main Thread");
		
		Console.WriteLine("Deleting stupids XTen entries from registry");
		DeleteStupidsEntries();
		Console.WriteLine("Finished deleting stupids XTen entries from registry");
	} //Main

	
	/// <summary>
	/// Registry Fix method
	/// </summary>
	private static void DeleteStupidsEntries()
	{
		// The key is opened writable and created if it is absent, so subkey is never null when
		// Close runs in finally.
		RegistryKey subkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Dalsabex\\SoftPhone", true);
		if (subkey == null)
			subkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Dalsabex\\SoftPhone");

		try
		{
			// i runs from 0 to 50 inclusive. That gives 51 indices times 13 value names, or 663
			// deletions. Passing false means a missing value is ignored rather than throwing.
			for(int i = 0; 50>=i;i++)					
			{		
				
				subkey.DeleteValue("last_dialed:Number"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_dialed_calls:CallDuration"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_dialed_calls:Connected"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_dialed_calls:CallStartTime"
						+ i.ToString(), false);
				
				subkey.DeleteValue("menu_dialed_calls:CallerIDSIPURL"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_dialed_calls:CallerIDName"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_dialed_calls:ProxyID"
						+ i.ToString(), false);
						
						
				
				subkey.DeleteValue("menu_received_calls:CallDuration"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_received_calls:Connected"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_received_calls:ProxyID"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_received_calls:CallerIDName"
						+ i.ToString(), false);
						
				subkey.DeleteValue("menu_received_calls:CallerIDSIPURL"
						+ i.ToString(), false);
				
				subkey.DeleteValue("menu_received_calls:CallStartTime"
						+ i.ToString(), false);
				
			}//end for
		}
		catch(Exception ex)
			{ErrorLogger.A(appName + ":DeleteStupidsEntries",ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace ,true);}
		finally
		{
			subkey.Close();
		}
	}//end fix method

	public static void Relaunch(bool isUpdate)
	{
		try
		{
			//try to restart
			Assembly asm = Assembly.GetEntryAssembly();
			// The restart target is the entry assembly's name plus ".exe" in the current
			// executable folder, not Application.ExecutablePath itself.
			string exe = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), asm.GetName().Name + ".exe");
			if (isUpdate)
			{
				System.Diagnostics.Process.Start(exe, "update");
			}//end update
			else
			{
				// Environment.CommandLine still contains the executable path as its first token,
				// and it is passed through unchanged.
				System.Diagnostics.Process.Start(exe, Environment.CommandLine);
			}//end else			
		}
		catch (Exception ex)
		{
			//if failed
			ErrorLogger.A(appName + ":RelaunchExe",ex.Message + "\r\n" + ex.StackTrace ,true,false);
			MessageBox.Show(Localizer.Translate("AU_RestartNeed"),Localizer.Translate("Information"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			
		}//end catch
	}//end update
	
	//thread code for main form
	private void RunMain()
	{

		//turn on main thread flag
		DpiHelper.c(true);
		
		//Show A loading screen (a non-SWF one)
		Splash = new SplashForm();
		// Show and Refresh paint the splash screen before the form thread starts. Sleep gives it
		// 200 ms on screen.
		Splash.Show();
		Splash.Refresh();
		Thread.Sleep(200);			
		
		//start main form
		m_ThreadFormMain = new Thread(new ThreadStart(FormMainEntryPoint));
		m_ThreadFormMain.SetApartmentState(ApartmentState.STA);
		// The main form runs its own message loop on this thread while the constructor thread
		// waits on the event.
		m_ThreadFormMain.Start();			
		
		//start execution of the live update thread
		m_threadLiveUpdate = new Thread(new ThreadStart(this.LiveUpdateEntryPoint));
		m_threadLiveUpdate.SetApartmentState(ApartmentState.STA);
		// The update check runs at lowest priority on its own thread, alongside the form.
		m_threadLiveUpdate.Start();
						
		
		//for keeping this thread alive until exit application is called; it keeps handling the
		//splash screen's messages while it waits
		while (!m_EventMainThreadCompleted.WaitOne(50, false))
			Application.DoEvents();
		
		//thread thing
		if (null!=m_ThreadFormMain && null!=m_FormMain)
		{
			// This is reached when either thread has signalled. m_FormMain is null if the form
			// constructor never completed.
			m_FormMain.L();
		}//end if
		
		if (null!=m_threadLiveUpdate && null!=m_objLiveUpdate)
		{
			// This asks the updater to stop cooperatively before the forced abort below.
			m_objLiveUpdate.RequestStop();
		}//end if
		
		//cleanup
		Thread.Sleep(100);			
		
		//formmain
		if (null!= m_ThreadFormMain)
		{
			// A running thread gets a 500 ms grace period and is checked again. Abort is used only
			// if it is still alive after that.
			if(ThreadState.Running == m_ThreadFormMain.ThreadState
			|| ThreadState.Suspended == m_ThreadFormMain.ThreadState
			|| ThreadState.WaitSleepJoin == m_ThreadFormMain.ThreadState)
			{
				//fail
				//wait one sec and try
				Thread.Sleep(500);
				
				//formmain
				if (null!= m_ThreadFormMain){
					if(ThreadState.Running == m_ThreadFormMain.ThreadState
					|| ThreadState.Suspended == m_ThreadFormMain.ThreadState
					|| ThreadState.WaitSleepJoin == m_ThreadFormMain.ThreadState)
					{
                        // A suspended thread is resumed before Abort, because in .NET Framework
                        // aborting a suspended thread throws ThreadStateException.
                        if (ThreadState.Suspended ==
                            m_ThreadFormMain.ThreadState)
                            m_ThreadFormMain.Resume();
                            
                            m_ThreadFormMain.Abort();
					}//end if
				}//end if
			}//end if
		}//end if		

		//live update
		if (null!= m_threadLiveUpdate)
		{
			if(ThreadState.Running == m_threadLiveUpdate.ThreadState
			|| ThreadState.Suspended == m_threadLiveUpdate.ThreadState
			|| ThreadState.WaitSleepJoin == m_threadLiveUpdate.ThreadState)
			{
				//fail
				//wait one sec and try
				Thread.Sleep(500);
				
				//live update
				if (null!= m_threadLiveUpdate){
					if(ThreadState.Running == m_threadLiveUpdate.ThreadState
					|| ThreadState.Suspended == m_threadLiveUpdate.ThreadState
					|| ThreadState.WaitSleepJoin == m_threadLiveUpdate.ThreadState)
					{
                            // This uses the same resume-then-abort order as for the form thread.
                            if (ThreadState.Suspended ==
                                m_threadLiveUpdate.ThreadState)
                                m_threadLiveUpdate.Resume();

                            m_threadLiveUpdate.Abort();
					}//end if
				}//end if
			}//end if
		}//end if
		
		// Relaunch runs only after both threads have been stopped.
		if(m_blnIsUpdateAvailable)
			Relaunch(true);
		
		//end cleanup
		DpiHelper.c(false);
		
	}//end main form thread
	

	private void FormMainEntryPoint()
	{
		Console.WriteLine("Started FormMain Thread");
		try
		{
			Thread.CurrentThread.Name = "FormMain";
			// The form is assigned on the FormMain thread, so GetActiveForm returns null until
			// this line has run.
			m_FormMain = new CallHistoryFactory();

            Application.Run(m_FormMain);

		}
		catch(Exception ex)
		{
			ErrorLogger.A(appName + ":FormMainEntryPoint", ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace,true);
		}//end try/catch

		// This is set even after an exception, so RunMain is never left waiting for a form thread
		// that has already ended.
		m_EventMainThreadCompleted.Set();
		Console.WriteLine("Finished FormMain Thread");

	}//end form main thread
	

	private void LiveUpdateEntryPoint()
	{
		Console.WriteLine("Started Live Update Thread");
		
		//start and initialize thread
		Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Lowest;
		Thread.CurrentThread.Name = "LiveUpdate";

		//start LiveUpdate
		m_objLiveUpdate = new AutoUpdater();		
		
		//start processing
		m_objLiveUpdate.MonitorForUpdates();
		
		// This flag is read by RunMain only after the event is signalled. When it is true, the
		// program restarts with the "update" argument.
		m_blnIsUpdateAvailable = m_objLiveUpdate.Finished;
		
		// The same AutoResetEvent is set by either thread, and whichever finishes first wakes
		// RunMain. If the update check finishes first, RunMain then closes the main form through
		// L().
		m_EventMainThreadCompleted.Set();
		
		Console.WriteLine("Finished Live Update Thread");		
		
	} //liveupdate thread
} // main class
} // namespace
