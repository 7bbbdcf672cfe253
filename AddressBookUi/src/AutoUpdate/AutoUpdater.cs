/*
 * Polls an update server for numbered update descriptors, asks the user whether to install what it
 * found, then downloads, unpacks and applies each pending version in turn. CheckForUpdates fetches
 * (n+1)Setup.txt files one after another, and each one it parses advances currentVersionNumber and
 * adds to the service lists and the details text. ShowUpdatePrompt and ApplyUpdate then read that
 * state, so a check has to run before them. ApplyUpdate fetches each version's zip, extracts it
 * under an "updates" folder beside the executable and hands it to UnPackApplyUpdate.
 * UnPackApplyUpdate loads the packaged assembly, stops services, backs up and overwrites files
 * from its embedded resources, and rolls back on failure. Plain bool fields keep checks, prompts
 * and applies from overlapping.
 */
using System;
using System.Net;
using System.ServiceProcess;
using System.Reflection;
using Microsoft.Win32;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

using System.Text;

using System.IO;
using System.Reflection.Emit;
using AddressBookUi;
using B;
using c;
using g;
using H;


namespace AutoUpdate
{
   /// <summary>
   /// Nothing in the class synchronizes its fields; the guards against overlapping work are the
   /// flags backgroundChecking and checkAlnemexUpdateInProcces, which CheckForUpdates and
   /// ShowUpdatePrompt each test before starting.
   /// </summary>
   [Author("DorvaRex")]
   public class AutoUpdater
   {
      #region Member Variables

      /// <summary>
      /// Is the application finishing
      /// </summary>
      private bool canceling = false;

      /// <summary>
      /// Is the live update checking for updates
      /// </summary>
      private bool checkAlnemexUpdateInProcces = false;

      /// <summary>
      /// Is a background check running
      /// </summary>
      private bool backgroundChecking = false;

      /// <summary>
      /// Did the user cancel a download
      /// </summary>
      private bool downloadCanceled = false;

      /// <summary>
      /// Version of the newly fetched update
      /// </summary>
      private string updateStatus = "";

      /// <summary>
      /// Holds the RTF details text of every pending version found in one check, each one trimmed
      /// and followed by a blank line. CheckForUpdates empties it at the start of each check, and
      /// ShowUpdatePrompt shows it in the details form.
      /// </summary>
      private string updatePackageDetails = "";

      /// <summary>
      /// Per-instance prompt switch: the user's Cancel or other answers in ShowUpdatePrompt clear
      /// it, and only a forced check sets it again. A finished check shows the prompt only when
      /// this and the persisted automatic-check setting are both true.
      /// </summary>
      private bool checkAutomatically = true;

      /// <summary>
      /// Highest installed framework version, read from the registry once by the constructor, or 0
      /// when it can't be read. A descriptor whose FRAMEWORK value is larger ends the scan, and
      /// ApplyUpdate refuses to install.
      /// </summary>
      private float minumumFramework = 0;

      /// <summary>
      /// FRAMEWORK value of the most recently parsed descriptor; ReadValues resets it to 0, so a
      /// descriptor without that key never blocks.
      /// </summary>
      private float updateFrameworkMinimum = 0;

      /// <summary>
      /// Is the update critical to restart the application
      /// </summary>
      private bool critical = false;


      /// <summary>
      /// The service lists collect names from SERVICESTOP, SERVICESTART and SERVICERESTART lines
      /// across every descriptor read in one check, since ReadValues only adds to them.
      /// CheckForUpdates clears them at its start, and UnPackApplyUpdate acts on the whole
      /// collected set for every version it applies.
      /// </summary>
      private ArrayList stopServices = new ArrayList();
      private ArrayList startServices = new ArrayList();
      private ArrayList restartServices = new ArrayList();

      /// <summary>
      /// Starts a check at the stored update number and rises by one for each descriptor parsed.
      /// After the check it is the last version counted as available, and ApplyUpdate downloads
      /// stored+1 up to this value.
      /// </summary>
      private int currentVersionNumber = 0;

      /// <summary>
      /// Set only on the last line of ApplyUpdate. Early returns and exceptions inside it skip that
      /// line, so the flag is true only when the download loop ran to its end or left by break.
      /// </summary>
      private bool closeApplication = false;

      /// <summary>
      /// Static, so one RequestCheck affects whichever instance's monitor loop sees it next; that
      /// loop clears it after one check.
      /// </summary>
      private static bool forceOnceCheck = false;

      /// <summary>
      /// Prefix for every source name written to ErrorLogger by this class.
      /// </summary>
      private static string classType = "Softphone.LiveUpdateServices";
      #endregion

      #region Constructor
      /// <summary>
      /// The registry is read here only, so a framework installed later is not seen until a new
      /// instance is made.
      /// </summary>
      public AutoUpdater()
      {
         this.minumumFramework = FrameworkVersion();
      }
      #endregion


      #region Public Methods
      /// <summary>
      /// Has an update been applied
      /// </summary>
      public bool Finished
      {
         // True once ApplyUpdate has reached its end; MonitorForUpdates also stops looping on this
         // value.
         get
         {
            return this.closeApplication;
         }
      }

      /// <summary>
      /// Cancel Live Update Operation
      /// </summary>
      public void RequestStop()
      {
         // MonitorForUpdates sees this within its 200 ms sleep and clears it again on exit, so a
         // later call to MonitorForUpdates runs normally.
         canceling = true;
      }

      /// <summary>
      /// Force a check on the next monitor cycle
      /// </summary>
      public static void RequestCheck()
      {
         // Picked up by the next 200 ms pass of a running monitor loop, which then checks at once
         // and passes force = true to CheckForUpdates.
         forceOnceCheck = true;
      }
      #endregion

      /// <summary>
      /// Blocks the calling thread, waking every 200 ms until an update has been applied or
      /// RequestStop is called, and runs each check on that same thread.
      /// </summary>
      public void MonitorForUpdates()
      {

         // Starting the clock 29 minutes in the past makes the first check happen about one minute
         // after the loop starts: elapsed reaches 30 minutes after roughly 60 seconds.
         DateTime last = DateTime.Now.Subtract(new TimeSpan(0,0,29,0,0));
         
         TimeSpan elapsed;

         while(!this.closeApplication && !canceling)
         {
            elapsed = DateTime.Now.Subtract(last);

            // A check runs once 30 minutes have passed since the last one started, or at once when
            // RequestCheck set the static flag.
            if(elapsed.TotalMinutes >= 30 || forceOnceCheck)
            {
               Console.WriteLine("Checking For Updates");
               // The clock is reset before the check runs, so the next interval counts from the
               // start of this check, whether it succeeded, failed or was skipped.
               last = DateTime.Now;
               // Both settings are pasted into URLs and paths later, so when either is empty the
               // check is skipped but the interval still restarts.
               if(DpiHelper.GetAlnemexUpdateServer().Length == 0 || DpiHelper.GetAlnemexUpdateDirectory().Length == 0)
               {
                  Console.WriteLine("Omitting check for update, update address is empty");
               }
               else
               {
                  // Passing the forced flag makes CheckForUpdates turn the persisted
                  // automatic-check setting back on and re-enable the prompt.
                  this.CheckForUpdates(forceOnceCheck);
               }
               // Cleared after the check returns, so a RequestCheck that arrives while
               // CheckForUpdates is still running is cleared here too.
               forceOnceCheck = false;
            }            

            Thread.Sleep(200);
         }
         // Resetting the flag lets RequestStop end one monitor run without stopping a later one.
         canceling = false;
      }

      

      /// <summary>
      /// Resolve the temporal variables
      /// </summary>
      private bool ReadValues(string data)
      {
         // Only the per-descriptor values are reset; the service lists are not, so several
         // descriptors in one check add to the same lists.
         updateStatus = null;
         critical = false;
         updateFrameworkMinimum = 0;

         // Splitting on '\n' alone leaves a '\r' at the end of CRLF lines; the Trim on each value
         // removes it.
         string[] allSetupEntries = data.Split('\n');
         
         foreach(string setupEntry in allSetupEntries)
         {
            // Lines that are blank, start with '#' or have no '=' are skipped. A key is matched by
            // upper-casing the line and testing its prefix, and the value is the text between the
            // first and second '=', trimmed, so "Version = 12" gives updateStatus "12".
            if(setupEntry.Trim().Length != 0 && setupEntry.StartsWith("#") == false)
               if(setupEntry.IndexOf("=") != -1)
               {
                  // --- Set the flag variables
                  if (setupEntry.ToUpper().StartsWith("VERSION"))
                     updateStatus = setupEntry.Split('=')[1].Trim();
                              
                  // --- Set the flag variables
                  if (setupEntry.ToUpper().StartsWith("FRAMEWORK"))
                     updateFrameworkMinimum = float.Parse(setupEntry.Split('=')[1].Trim());
                              
                  // --- Critical update ?
                  if(setupEntry.ToUpper().StartsWith("CRITICAL"))
                  {
                     // Any value starting with Y in either case, such as "yes" or "Y", marks the
                     // update critical; anything else leaves it false.
                     if(setupEntry.Split('=')[1].Trim().ToUpper().StartsWith("Y"))
                        critical = true;
                  }

                  // --- Start the following services
                  if (setupEntry.ToUpper().StartsWith("SERVICESTART"))
                     startServices.Add(setupEntry.Split('=')[1].Trim());


                  // A restart service is stopped before files are written and started again
                  // afterwards, in UnPackApplyUpdate's finally block.
                  if (setupEntry.ToUpper().StartsWith("SERVICERESTART"))
                     restartServices.Add(setupEntry.Split('=')[1].Trim());

                  // --- Stop the following services
                  if (setupEntry.ToUpper().StartsWith("SERVICESTOP"))
                     stopServices.Add(setupEntry.Split('=')[1].Trim());
               }
               
         }

         // VERSION is the only required key. Without it the descriptor counts as unreadable, and
         // the caller logs the failure and ends its scan.
         if(updateStatus == null)
            return false;

         return true;
      }

      /// <summary>
      /// Returns the highest framework version found as a "v&lt;digits&gt;..." subkey of the
      /// framework policy key, or 0 when the key is missing, no subkey qualifies, or any step
      /// throws. For subkeys v1.0, v1.1 and v2.0 it picks v2.0 and returns 2.0.
      /// </summary>
      private float FrameworkVersion()
      {
         try
         {
            RegistryKey RegKey = Registry.LocalMachine;
            RegKey = RegKey.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework\\policy");
	
            if(RegKey == null)
               return 0;
	
            //One node for each installed version of the framework
            String[] SubKeys = RegKey.GetSubKeyNames();
            // Starts empty so that the first qualifying subkey compares greater; if none qualifies
            // it stays empty, Substring(1) throws, and the catch returns 0.
            String HighVersion = "";
			
            //Examine every node and find the greatest value
            foreach(string s in SubKeys)
            {
               // Only names whose first character is 'v' and whose second is a digit take part,
               // and the greatest is chosen by plain string comparison.
               if(s.Length > 1 && s[0] == 'v' && s[1] >= '0' && s[1] <= '9' && s.CompareTo(HighVersion) > 0)
               {
                  HighVersion = s;
               }	
            }

            // The leading 'v' is dropped and the rest is parsed as a float, so "v2.0" becomes 2.0;
            // a name float.Parse can't read throws and gives 0.
            float currentVersion = float.Parse(HighVersion.Substring(1));
            RegKey.Close();
            return currentVersion;
         }catch(Exception)
         {
         }
         return 0;		
      }
      


      #region Update Check Methods
      /// <summary>
      /// Check For Pending Updates (because of aplication closed before applying updates, Repair etc.) and Client Update
      /// </summary>
      public void CheckNow()
      {
         // Same as a scheduled check without force: neither the persisted setting nor the prompt
         // flag is turned back on.
         CheckForUpdates(false);
      }

      /// <summary>
      /// Scans forward from the stored version, one descriptor per loop pass, until some step
      /// throws. A missing next descriptor, an unreadable one, one needing a newer framework, or
      /// one marked critical all end the scan. The catch is the normal exit: when the scan got past
      /// the stored version, it records that an update is pending and may prompt the user.
      /// </summary>
      public void CheckForUpdates(bool force)
      {
         // A check that starts while another check or a prompt/apply is running returns at once
         // without touching any state.
         if(backgroundChecking)
            return;

         if(checkAlnemexUpdateInProcces)
            return;

         // A forced check persists automatic checking as on and re-enables the prompt for this
         // instance before scanning.
         if(force)
         {
            DpiHelper.SetAutomaticCheckUpdates(true);
            checkAutomatically = true;
            force = false;
         }
         // From here until the finally block, other calls to CheckForUpdates return immediately.
         backgroundChecking = true;
         updatePackageDetails = "";

         try
         {				
             // Assume no update is available
            stopServices.Clear();
            restartServices.Clear();
            // After the lists are emptied, the check leaves without contacting the server when a
            // prompt is open or a download was cancelled earlier. Nothing in this class clears
            // downloadCanceled, so that holds for the rest of the instance's life.
            startServices.Clear();


            // exit if a check is in process or the user canceled a download
            if( checkAlnemexUpdateInProcces || downloadCanceled)
               return;

            //Initialize version constrain
            currentVersionNumber = DpiHelper.GetUpdateVersionNumber();

            // --- Check if a new update is available
            WebClient webClientCheck = new WebClient();

            while(true)
            {
               // --- AlnemexUpdates
               string alnemexUpdateLocation = "http://" + DpiHelper.GetAlnemexUpdateServer() + (currentVersionNumber + 1 ) + "Setup.txt";

               Console.WriteLine("Checking Update: " + alnemexUpdateLocation);
               // --- Download file
               byte[] fileData = webClientCheck.DownloadData(alnemexUpdateLocation);
               Console.WriteLine("Update Downloaded: " + alnemexUpdateLocation);

               // --- Read data from server

               string sData = Encoding.ASCII.GetString(fileData);

               // The descriptor bytes are decoded as ASCII before parsing. A false result is
               // logged with the failing URL, and the throw ends the scan, keeping versions
               // already counted as pending.
               if(ReadValues(sData) == false)
               {
                  ErrorLogger.NewLog(classType + ":CheckForNewUpdates","Parsing Update " + DpiHelper.GetAlnemexUpdateServer() + (currentVersionNumber + 1 ) + "Setup.txt failed",true);
                  throw new Exception();
               }


               // --- Process Details RTF

               try
               {
                  // The details file is optional: a download failure is only written to the
                  // console and the version is still counted.
                  string detailsLocation = "http://" + DpiHelper.GetAlnemexUpdateServer() + (currentVersionNumber + 1 ) + "Details.rtf";
                  byte[] detailFileData = webClientCheck.DownloadData(detailsLocation);
                  updatePackageDetails += Encoding.ASCII.GetString(detailFileData).Trim();
                  updatePackageDetails += "\r\n\r\n";
               }
               catch(Exception e)
               {
                  Console.WriteLine(e.Message);
               }

               // The version is counted before the framework and critical tests, so a version that
               // ends the scan for either reason is still included in the pending range.
               currentVersionNumber++;

               // --- Check if it doesn't apply
               if(this.updateFrameworkMinimum > minumumFramework)
               {
                  // An update needing a newer framework than the installed one ends the scan.
                  // updateFrameworkMinimum keeps its value, so ApplyUpdate later shows the
                  // framework warning instead of installing.
                  throw new Exception();
               }

               // --- Critical check
               if(critical == true)
               {                  
                  // A critical update ends the scan at its own version. For example, with stored
                  // version 5, 6 normal and 7 critical, the check stops at 7 even if 8 exists.
                  ErrorLogger.NewLog(classType + ":CheckForNewUpdates","Found Update " + updateStatus +" Status: Critical",false);
                  throw new Exception();   
               }
               else
                  ErrorLogger.NewLog(classType + ":CheckForNewUpdates","Found Update " + updateStatus +" Status: Normal",false);
            }
         }
         catch (Exception ex)
         {
            // --- Silent Message
            Console.WriteLine(ex.Message);
            // Every scan reaches this point, including the usual case where the next descriptor
            // does not exist on the server.
            Console.WriteLine("Update not available at this time");

            // Anything counted beyond the stored number is pending; for example, stored 5 and
            // scanned up to 7 means versions 6 and 7 are waiting.
            if(currentVersionNumber > DpiHelper.GetUpdateVersionNumber())
            {
               // The pending-on-shutdown flag is persisted before any prompt is shown;
               // ShowUpdatePrompt clears it only after ApplyUpdate has run.
               DpiHelper.SetUpdateAppliedOnShutdown(true);
               // --- Show the message only one 
               if(DpiHelper.GetAutomaticCheckUpdates() && checkAutomatically)
                  this.ShowUpdatePrompt();
            }
         }
         finally
         {
            // Runs on every exit, including the early return for a cancelled download, so later
            // checks are not blocked.
            backgroundChecking = false; // Check is done
         }
      }

      
      #endregion

      #region Show Update Details Methods
      /// <summary>
      /// Show the current update options and details in a modal window
      /// </summary>
      public void ShowUpdatePrompt()
      {
         // Only one prompt or apply can run at a time. The same flag also makes CheckForUpdates
         // return early, so no check rescans while the dialogs are open.
         if(checkAlnemexUpdateInProcces)
            return;

         checkAlnemexUpdateInProcces = true;

         try
         {            
            bool close = false;
            bool firstDialog = false;
            // The "don't ask again" box starts ticked when automatic checking is already off; its
            // final state is written back only when ticked.
            bool checkAuto = !DpiHelper.GetAutomaticCheckUpdates();
            bool updateCheck = false;
            
            // The loop moves between the question form and the details form. From the question, OK
            // installs, Cancel declines, and any other result opens the details form. From the
            // details form, OK or Cancel ends the loop and any other result goes back to the
            // question.
            do
            {
               if(!firstDialog)
               {
                  UpdatePromptForm dlgQuestion = new UpdatePromptForm();
                  dlgQuestion.DontAskAgainCheckBox.Checked = checkAuto;
               
                  dlgQuestion.ShowDialog();
                  checkAuto = dlgQuestion.DontAskAgainCheckBox.Checked;
               
                  if(dlgQuestion.DialogResult == DialogResult.Cancel)
                  {
                     close = true;
                     checkAutomatically = false;
                  }
                  else if(dlgQuestion.DialogResult == DialogResult.OK)
                  {
                     close = true;
                     updateCheck = true;                  
                  }
                  else
                     checkAutomatically = false;
                  
                  firstDialog = true;
               }
               else
               {
                  UpdateDetailsForm dlg = new UpdateDetailsForm();                  
                  // Shows the details text collected by the last check, which may hold several
                  // versions' texts run together.
                  dlg.AutoUpdateLog.Rtf = this.updatePackageDetails;                  
                  dlg.DontAskAgainCheckBox.Checked = checkAuto;

                  dlg.ShowDialog();
                  checkAuto = dlg.DontAskAgainCheckBox.Checked;

                  if(dlg.DialogResult == DialogResult.Cancel)
                  {
                     close = true;
                     checkAutomatically = false;
                  }
                  else if(dlg.DialogResult == DialogResult.OK)
                  {
                     close = true;
                     updateCheck = true;                  
                  }
                  
                  firstDialog = false;
               }               

            }while(!close);

            // The box can only turn automatic checking off here; it is never turned back on by
            // this method.
            if(checkAuto)
               DpiHelper.SetAutomaticCheckUpdates(false);

            // The pending flag is cleared once ApplyUpdate returns, whether or not it installed
            // anything; an exception from ApplyUpdate skips this and is logged below.
            if(updateCheck)
            {
               this.ApplyUpdate();
               DpiHelper.SetUpdateAppliedOnShutdown(false);
            }
         }
         catch (Exception ex)
         {
            ErrorLogger.NewLog(classType + ":ShowBeforeUpdate", ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, true);
         }
         finally
         {
            // Released on every path so later checks and prompts can run.
            checkAlnemexUpdateInProcces = false;
         }		
      }
      #endregion

      #region  Apply Update Methods

      /// <summary>
      /// Apply the Live update
      /// </summary>
      private void ApplyUpdate()
      {
         // Installs versions stored+1 through currentVersionNumber in order, behind a progress
         // form. For each one it asks for the size, downloads the whole zip into memory, writes
         // and extracts it, validates it and applies it. After each version that applies, the
         // stored version number moves to it, so a later failure keeps the earlier ones recorded.
         // The outer finally deletes the whole updates folder, backups included, on every exit.
         try
         {
            //Check if the minumum required version of framework is already met
            if(updateFrameworkMinimum > minumumFramework)
            {
               // The warning shows the required framework version and the installed one, and
               // nothing is downloaded.
               MessageBox.Show(Localizer.Format("AU_Framework_Obsolete",updateFrameworkMinimum.ToString(), minumumFramework.ToString()),Localizer.Translate("AU_Framework"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
            }

            long fileLenght = 0;
            // Records whether a version already applied in this run. A later version that rolls
            // back then ends the loop with break, so the method still finishes and sets
            // closeApplication, instead of returning.
            bool successFirstDownload = false;
            UpdateProgressForm downloadProcess = new UpdateProgressForm();            
            ProgressSplash downloadSplash = new ProgressSplash();
            try
            {
               // The progress form is shown without being modal; its Cancel button only sets
               // DialogResult, which the download loop and the finally block poll.
               downloadProcess.Show();
               downloadSplash.Start();

               // With stored version 5 and currentVersionNumber 7, this loop downloads 6 and then
               // 7; when they are equal it does nothing and the method still reaches its end.
               for (int versionToDownload = DpiHelper.GetUpdateVersionNumber() + 1; versionToDownload <= currentVersionNumber; versionToDownload++)
               {
                  //Get the size of the File
                  string alnemexUpdateLocation = "http://" + DpiHelper.GetAlnemexUpdateServer() + versionToDownload + ".zip";

                  WebRequest fileReq = WebRequest.Create(alnemexUpdateLocation);
                  fileReq = WebRequest.Create(alnemexUpdateLocation);
                  // A HEAD request fetches only the package length, which later sizes the download
                  // buffer and marks when the download is complete; a length of zero stops the run
                  // with an error box.
                  fileReq.Method = "HEAD";
                  WebResponse fileRes = fileReq.GetResponse();

                  //Get file Lenght
                  fileLenght = fileRes.ContentLength; 

                  fileRes.Close();

                  //check for invalid size
                  if(fileLenght == 0)
                  {
                     MessageBox.Show(Localizer.Translate("AU_Update_File_Invalid"),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
                     return;
                  }
				
                  ErrorLogger.NewLog(classType + ":ApplyUpdate","Downloading Update Package " + Application.ProductVersion.Substring(0,4) + versionToDownload,false);
				
                  //Get the Download
                  if(versionToDownload == DpiHelper.GetUpdateVersionNumber() + 1)
                     downloadProcess.ProgressListBox.Items.Add(Localizer.Format("AU_Downloading",Application.ProductVersion.Substring(0,4) + versionToDownload));
                  else
                     downloadProcess.ProgressListBox.Items.Add(Localizer.Format("AU_DownloadingPlus",Application.ProductVersion.Substring(0,4) + versionToDownload.ToString(),Application.ProductVersion.Substring(0,4) + versionToDownload));

                  downloadProcess.UpdateProgressBar.Minimum = 0;
                  // The bar runs from 0 to 30, so the progress formula below scales percentages by
                  // 0.3.
                  downloadProcess.UpdateProgressBar.Maximum = 30; 
                  downloadProcess.UpdateProgressBar.Value = 0;

                  downloadProcess.Show();
                  downloadProcess.CancelButton.Refresh();
                  downloadProcess.Refresh();

                  // A second request, this time GET, fetches the package body itself.
                  fileReq = WebRequest.Create(alnemexUpdateLocation);
                  fileReq.Method = "GET";
                  fileRes = fileReq.GetResponse();
				
                  //Get the File;
                  Stream resStream=fileRes.GetResponseStream();
                  // The whole package is held in memory in a buffer of exactly the HEAD length.
                  Byte[] fileData=new Byte[fileLenght];
				
                  int DataReaded=0;

                  // --- Get the file unpacked in memory

                  while(downloadProcess.DialogResult != DialogResult.Cancel)
                  {
                     try
                     {
                        // here it a size restriction otherwise if download 
                        // something bigger like 24Mb wont work
                        int readBefore = DataReaded;
                        if((int)fileLenght-DataReaded>10000)
                           DataReaded += resStream.Read(fileData,DataReaded,10000);  
                        else
                           DataReaded+=resStream.Read(fileData,DataReaded,(int)fileLenght-DataReaded);
                        // A read that adds no bytes means the stream ended early; the length test
                        // below then treats the package as invalid.
                        if(DataReaded == readBefore)
                           break;
                        // Maps bytes read onto the 0-30 bar: with a length of 200000 and 100000
                        // bytes read, 0.3 * (100 / 200000 * 100000) gives 15.
                        int progress = (int)Math.Round(0.3f * ((100.0f/fileLenght) * DataReaded));
                        if(progress != downloadProcess.UpdateProgressBar.Value)
                        {
                           downloadProcess.UpdateProgressBar.Value = progress;
                           downloadProcess.UpdateProgressBar.Refresh();
                        }
                        if(DataReaded==fileLenght)
                           break;
                        Thread.Sleep(10);
                        Application.DoEvents();                        
                     }
                     catch(Exception){ break; };
                  }
                  resStream.Close();
                  fileRes.Close();

                  //Check if user had cancel the update
                  if(downloadProcess.DialogResult == DialogResult.Cancel)
                  {
                     // This flag makes every later CheckForUpdates call on this instance return
                     // before contacting the server.
                     downloadCanceled = true;
                     return;
                  }

                  // A short read, from an early end of stream or a read error, is reported as an
                  // invalid file and stops the run before anything is written to disk.
                  if(DataReaded != fileLenght)
                  {
                     MessageBox.Show(Localizer.Translate("AU_Update_File_Invalid"),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
                     return;
                  }
			
                  downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Package_DumpHD"));
                  downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                  downloadProcess.ProgressListBox.Refresh();
				
                  // --- Show the package that is being downloaded

                  string patchZipFile = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "updates" + Path.DirectorySeparatorChar
                     + DpiHelper.GetAlnemexUpdateDirectory() + versionToDownload + ".zip";


                  // The zip is saved as updates\<directory setting><version>.zip and its
                  // extraction must produce updates\<directory setting><version>.dll; with
                  // directory setting D and version 6 these are updates\D6.zip and updates\D6.dll.
                  string patchFile = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "updates" + Path.DirectorySeparatorChar
                     + DpiHelper.GetAlnemexUpdateDirectory() +  versionToDownload + ".dll";

                  string alnemexRollBackPath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "updates";
					
                  ErrorLogger.NewLog(classType + ":ApplyUpdate","Creating Rollback Folder " + alnemexRollBackPath,false);
                  // The updates folder holds the downloaded zip, the extracted assembly and the
                  // backups of replaced files; the outer finally deletes it.
                  Directory.CreateDirectory(alnemexRollBackPath);

                  // --- Create patch file
                  FileStream fileStream = new FileStream(patchZipFile,FileMode.Create);
                  fileStream.Write(fileData,0,fileData.Length);
                  fileStream.Close();
               
                  downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Uncompressing"));
                  downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                  downloadProcess.ProgressListBox.Refresh();

                  // --- Extract update
                  ErrorLogger.NewLog(classType + ":ApplyUpdate", "Uncompressing Update in Folder " + alnemexRollBackPath, false);
                  // The zip is extracted into the updates folder itself, keeping any folder paths
                  // stored in its entries; an extraction failure stops the run.
                  if(UncompressUpdate(patchZipFile, alnemexRollBackPath)==false)
                  {
                     downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Uncompress_Failed"));
                     downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                     downloadProcess.ProgressListBox.Refresh();

                     return;
                  }
                  // Deleting the zip is best effort; a failure is ignored because the whole folder
                  // is removed at the end anyway.
                  ErrorLogger.NewLog(classType + ":ApplyUpdate", "Deleting compressed package " + patchZipFile, false);
                  try
                  {
                     File.Delete(patchZipFile);
                  }
                  catch(Exception){}


                  // --- Check for validity of the extracted file
                  downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Security_Validate"));
                  downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                  downloadProcess.ProgressListBox.Refresh();

                  ErrorLogger.NewLog(classType + ":ApplyUpdate", "Validating package " + patchFile, false);
                  // A false result stops the run before any installed file is touched.
                  if(CheckForUpdateSecurity(patchFile) == false)
                  {
                     downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Security_Invalid"));
                     downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                     downloadProcess.ProgressListBox.Refresh();

                     return;
                  }

                  downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Unpacking_Patching"));
                  downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                  downloadProcess.ProgressListBox.Refresh();


                  ErrorLogger.NewLog(classType + ":ApplyUpdate", "Unpack package " + patchFile, false);
                  // The third argument, updates\<directory setting><version>, is the folder where
                  // UnPackApplyUpdate moves the files it replaces, so it can restore them.
                  int applyStatus = UnPackApplyUpdate(downloadProcess, patchFile, Path.Combine(alnemexRollBackPath,DpiHelper.GetAlnemexUpdateDirectory() + versionToDownload));

                  // -1 means applying failed and the rollback could not restore the backed-up
                  // files either.
                  if(applyStatus == -1)
                  {
                     downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Unpack_Failed"));
                     downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                     downloadProcess.ProgressListBox.Refresh();

                     return;
                  }

                  // 0 means a service could not be stopped or a file error was rolled back. After
                  // an earlier success the loop ends and the method still finishes; otherwise it
                  // returns without setting closeApplication.
                  if(applyStatus == 0)
                  {
                     downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Unpack_Rollback"));
                     downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                     downloadProcess.ProgressListBox.Refresh();
                     
                     downloadProcess.CancelButton.Text = Localizer.Translate("Continue");
                     downloadProcess.CancelButton.Refresh();

                     if(successFirstDownload)
                        break;
                     else
                        return;
                  }
                  else
                  {
                     // -2 means the user declined to stop the listed services; the run ends and no
                     // files were changed.
                     if(applyStatus == -2)
                     {
                        downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Auto_Update_Aborted"));
                        downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                        downloadProcess.ProgressListBox.Refresh();
					
                        downloadProcess.CancelButton.Text = Localizer.Translate("Continue");
                        downloadProcess.CancelButton.Refresh();

                        return;
                     }
                     else
                     {
                        if(versionToDownload == DpiHelper.GetUpdateVersionNumber() + 1)
                        {
                           downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Update_Success"));
                           // The stored version advances after each applied version, so a failure
                           // in a later one leaves this one recorded as installed.
                           DpiHelper.SetUpdateVersionNumber(versionToDownload);
                        }
                        else
                        {
                           downloadProcess.ProgressListBox.Items.Add(Localizer.Translate("AU_Update_Parcial_Success"));
                           DpiHelper.SetUpdateVersionNumber(versionToDownload);
                        }
                        downloadProcess.ProgressListBox.TopIndex = downloadProcess.ProgressListBox.Items.Count - 1;
                        downloadProcess.ProgressListBox.Refresh();

                     }
                  }

                  successFirstDownload = true; // Flag to determinate the first update fix, and to know if rollback options needs to be showed
               }

               // --- Wait for clieck to close
               downloadProcess.CancelButton.Text = Localizer.Translate("Continue");
               // The button now reads Continue; the finally block waits for the user to press it.
               downloadProcess.CancelButton.Refresh();

            }
            finally
            {
               // --- Close an release de form
               if(downloadProcess != null)
                  if( !downloadProcess.IsDisposed)
                  {
                     // Runs on every exit from the download loop, early returns included: messages
                     // are pumped every 100 ms until the user closes the progress form, and only
                     // then is it released.
                     while(downloadProcess.DialogResult == DialogResult.None)
                     {
                        Application.DoEvents();
                        Thread.Sleep(100);
                     }
                     downloadProcess.Dispose();
                     downloadProcess.Close();
                  }  
               downloadSplash.Stop();
            }               
         }
         finally
         {
            try
            {
               //remove the update directory
               if(Directory.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"updates")))
               {
                  // Removing the updates folder also deletes the rollback copies, so replaced
                  // files can't be restored after this method returns.
                  Directory.Delete(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"updates"),true);
               }                
            }
            catch(Exception){}
		
         }

         // Reached only after the download loop ends normally or by break; this ends
         // MonitorForUpdates and makes Finished true.
         closeApplication = true;
      }


      /// <summary>
      /// Reads the named file into a byte array sized from the file's length, with one Read call;
      /// ResolveAssemblies uses it to load the package assembly from bytes.
      /// </summary>
      private byte[] GetFile(string fileName)
      {
         FileStream fileStream = new FileStream(fileName,(FileMode)FileMode.Open);
         byte[] blob= new byte[(int)fileStream.Length];
         fileStream.Read(blob, 0, blob.Length);
         fileStream.Close();
         return blob; 
      }

      /// <summary>
      /// Compile the applydomain
      /// </summary>
      /// <param name="domain"></param>
      private void CompileApplyDomain(AppDomain domain)
      {
        
         // --- Build library

         // aname is the logical library name.
         AssemblyName aName = new AssemblyName();
         // Defines a dynamic assembly in the given domain with one module and one public type,
         // MyType, whose parameterless constructor only writes "MyType instantiated!" to the
         // console, then saves it as temp.dll.
         aName.Name = "DCUpdate7";

         // Use a temporary filename also.
         string tempFileName = Path.GetTempFileName();

         AssemblyBuilder ab = 
            domain.DefineDynamicAssembly(aName,AssemblyBuilderAccess.Save); 

         // The module and type are necessary for user defined types.
         ModuleBuilder modBuild = ab.DefineDynamicModule("MyModule", "temp.dll",true);
         TypeBuilder typeBuilder =
            modBuild.DefineType("MyType", TypeAttributes.Public);

         // A one-liner constructor.
         ConstructorBuilder consBld = 
            typeBuilder.DefineConstructor(MethodAttributes.Public,
            CallingConventions.Standard, new Type[0]);
         ILGenerator il = consBld.GetILGenerator();
         il.EmitWriteLine("MyType instantiated!");
         il.Emit(OpCodes.Ret);
         // The type must be created before Save can write the assembly.
         typeBuilder.CreateType();

         // Write assembly to temporary file.
         ab.Save("temp.dll");

      }


      /// <summary>
      /// Handles AssemblyResolve for the current domain, which raises it only when a normal bind
      /// fails. It first runs CompileApplyDomain, then loads updates\&lt;requested name&gt;.dll
      /// from bytes into the requesting domain. For the simple-name Load in UnPackApplyUpdate, the
      /// name is the package file name without its extension. UnPackApplyUpdate subscribes it on
      /// each call and nothing here unsubscribes it, so later failed binds in the domain also come
      /// here.
      /// </summary>
      private Assembly ResolveAssemblies(object sender, ResolveEventArgs args)
      {
         // this handler is called only when the common language runtime tries to bind to the assembly and fails.


         AppDomain domain = (AppDomain)sender;

         this.CompileApplyDomain(domain);

         // The requested name is used as a file name directly under the updates folder with ".dll"
         // added.
         string patchFile =  Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"updates") 
                             + Path.DirectorySeparatorChar + args.Name + ".dll";  
         byte[] file = GetFile(patchFile);        
         

         //Load the dll
         Assembly patch = domain.Load(file);
         return patch;

      }

      /// <summary>
      /// Stop the specified service
      /// </summary>
      /// <param name="service"></param>
      /// <returns></returns>
      private bool StopService(ServiceController service)
      {
         // Only a service that allows stopping is handled; one that is already stopped counts as
         // success. A false result makes UnPackApplyUpdate return 0 before any file is touched.
         if(service.CanStop)
         {
            if(service.Status != ServiceControllerStatus.Stopped)
            {
               // Messages are pumped once before the stop request so the UI is repainted before
               // the blocking waits.
               Application.DoEvents();
               service.Stop();
               // Fixed 2-second pause after the stop request, then up to 20 more seconds waiting
               // for Stopped.
               Thread.Sleep(2000);

               // --- Wait 20 second timeout
               try
               {
                  service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 20));
               
               }
               catch(Exception)
               {
                  // A timeout is logged and reported to the user in an error box, and the update
                  // stops.
                  ErrorLogger.NewLog(classType + ":StopService","Stop service " + service.DisplayName + " failed by time-out",false);
                  MessageBox.Show(Localizer.Format("AU_Stopping_Service_Failed",service.DisplayName),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
                  return false;
               }
            }
         }
         else
         {
            ErrorLogger.NewLog(classType + ":StopService","Stop service " + service.DisplayName + " failed, it doesn't allow to be stopped",false);
            MessageBox.Show(Localizer.Format("AU_Stopping_Service_Failed", service.DisplayName),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
            return false;
         }
         return true;
      }

      /// <summary>
      /// Start the specified service
      /// </summary>
      /// <param name="service"></param>
      /// <returns></returns>
      private bool StartService(ServiceController service)
      {
         // Waits with no time limit while the service is in any pending state. The status is
         // re-read every 500 ms by enumerating all services and matching the service name. The
         // service is then started unless it is running, and the method waits up to 22 seconds for
         // Running.
         ServiceControllerStatus status = service.Status;

         while(status == ServiceControllerStatus.StopPending ||
            status == ServiceControllerStatus.StartPending ||
            status == ServiceControllerStatus.PausePending ||
            status == ServiceControllerStatus.ContinuePending )
         {
            Thread.Sleep(500);
            Application.DoEvents();
            ServiceController[] es = 
               ServiceController.GetServices();		
            foreach(ServiceController s in es)
            {
               if(s.ServiceName == service.ServiceName)
               {
                  status = s.Status;
               }
            }								               
         }
         
         // The start request is sent only when the service is not already running.
         if(service.Status != ServiceControllerStatus.Running)
         {
            service.Start();
         }
        
         // --- Wait for the service to respond so other services dont fail
         Thread.Sleep(2000);
         try
         {
            // A timeout is only logged and returns false; the callers in UnPackApplyUpdate ignore
            // the result, so a failed start does not change the update's outcome.
            service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 20));
         }
         catch(Exception)
         {
            ErrorLogger.NewLog(classType + ":StartService","Start service " + service.DisplayName + " failed by time-out",false);
            return false;
         }
         Application.DoEvents();
         return true;
      }
      #endregion

      /// <summary>
      /// Applies one extracted package and returns 1 when applied. It returns 0 when a service
      /// could not be stopped, or when a file error was rolled back successfully. It returns -1
      /// when the rollback also failed, and -2 when the user declined to stop services. The finally
      /// block starts restart and start services on every one of these paths, including -2 and 0.
      /// </summary>
      private int UnPackApplyUpdate(UpdateProgressForm ownerForm, string patchName, string unzipPath)
      {
         // The two queues are filled in step: each original path in rollBackSource pairs with its
         // backup path at the same position in rollBackTarget, and RollBack relies on that order.
         Queue rollBackSource = new Queue();
         Queue rollBackTarget = new Queue();
         BackupTracker cBackupCollection = new BackupTracker();

         try
         {
            // --- Stop any defined services
            if(this.stopServices.Count > 0 || this.restartServices.Count > 0)
            {
               // The confirmation list shows the display name of each installed service named in
               // the stop or restart lists, compared without regard to case.
               ServiceController[] es = ServiceController.GetServices();
               string serviceList = "";
               foreach(ServiceController s in es)
               {
                  foreach(string serviceName in this.stopServices)
                  {
                     if(s.ServiceName.ToLower() == serviceName.ToLower())
                     {
                        serviceList = serviceList + s.DisplayName + "\n";
                     }
                  }

                  foreach(string serviceName in this.restartServices)
                  {
                     if(s.ServiceName.ToLower() == serviceName.ToLower())
                     {
                        serviceList = serviceList + s.DisplayName + "\n";
                     }
                  }                 
               }
               // Declining ends the update with -2 before any service is stopped or file written.
               if(MessageBox.Show(Localizer.Format("AU_Service_To_Stop",serviceList),Localizer.Translate("Information"),MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
               {
                  MessageBox.Show(Localizer.Translate("AU_Auto_Update_Aborted"),Localizer.Translate("Information"),MessageBoxButtons.OK,MessageBoxIcon.Information);
                  return -2;
               }

               // Services are stopped in the order the system lists them; the first one that fails
               // to stop ends the update with 0 and no file changed.
               foreach(ServiceController s in es)
               {
                  foreach(string serviceName in this.stopServices)
                  {
                     if(s.ServiceName == serviceName)
                     {
                        if(!StopService(s))
                        {
                           return 0;
                        }
                     }
                  }

                  foreach(string serviceName in this.restartServices)
                  {
                     if(s.ServiceName == serviceName)
                     {
                        if(!StopService(s))
                        {
                           return 0;
                        }
                     }
                  } 
               }
            }
           

            // --- Load the DLL
            Application.DoEvents();
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Subscribing first makes the Load below reach ResolveAssemblies when normal binding
            // can't find the package by its simple name.
            currentDomain.AssemblyResolve += new ResolveEventHandler(this.ResolveAssemblies);
                                        
            // The package is loaded by its file name without extension, for example D6 for
            // updates\D6.dll.
            Assembly patch = currentDomain.Load(Path.GetFileNameWithoutExtension(patchName));
            object patchInterface = null;
            try
            {
               // The first public, non-abstract type that implements an interface named
               // SoftphoneUpdates.IUpdateSteps (case ignored) is created with its parameterless
               // constructor. Errors here are only logged, and the update goes on without
               // PreUpdate and PostUpdate hooks.
               foreach(Type type in patch.GetTypes())
               {
                  if(type.IsPublic)
                  {
                     if(!type.IsAbstract)
                     { 
                        if(type.GetInterface("SoftphoneUpdates.IUpdateSteps",true) != null)
                        {
                           patchInterface = Activator.CreateInstance(patch.GetType(type.ToString()));
                           break;
                        }
                     }
                  }			
               }
               if(patchInterface != null)			
               {
                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Interface 'IUpdateSteps' found, searching for 'PreUpdate' and 'PostUpdate' methods",false);
               }
               else
               {
                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Interface 'IUpdateSteps' not found",false);
               }
            }
            catch(Exception e)
            {
               ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Error searching for Interface 'IUpdateSteps' :\r\n" + e.Message,false);
            }

            try
            {
               if(patchInterface != null)
               {
                  Type IUpdateStepsType = patchInterface.GetType();			
                  // PreUpdate gets the progress form as its only argument; a missing method or a
                  // throwing hook is caught below and only logged, so it never stops the file
                  // copy.
                  MethodInfo preUpdate = IUpdateStepsType.GetMethod("PreUpdate");  
                  if(preUpdate.IsPublic)
                  {
                     ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Invoking 'PreUpdate'",false);
                     object[] parameters = {ownerForm};
                     preUpdate.Invoke(patchInterface,parameters);
                  }
                  else
                  {
                     ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Method 'PreUpdate' is not valid",false);
                  }
               }
            }
            catch(Exception e)
            {
               ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Error Invoking 'PreUpdate' :\r\n" + e.Message,false);
            }
      
            // --- Copy all files in folder and subfolders to location
            string[] resourceNames = patch.GetManifestResourceNames();
            // Every embedded resource whose name starts with "SoftphoneUpdates" becomes one file;
            // resources with other names are ignored.
            foreach(string  resourceName in resourceNames)
            {

               if(resourceName.StartsWith("SoftphoneUpdates"))
               {
                  string fileTarget = "";
                  string pathTarget = "";

                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Original File Name " + resourceName,false);
                  // Removes the 17-character "SoftphoneUpdates." prefix; the rest encodes a
                  // relative path with dots as separators.
                  fileTarget = resourceName.Remove(0,17);

                  // Every dot becomes a backslash, then the last one turns back into a dot to
                  // restore the extension: "lib.my.app.dll^" becomes "lib\my\app\dll^" and then
                  // "lib\my\app.dll^".
                  fileTarget = fileTarget.Replace(".","\\");
                  int slashIndex = fileTarget.LastIndexOf("\\");

                  //if is not root folder
                  if(slashIndex != 0)
                  {
                     fileTarget = fileTarget.Substring(0,slashIndex) + "." + fileTarget.Substring(slashIndex+1, fileTarget.Length - (slashIndex+1)); 
                  }

                  // Each trailing '^' is removed and turns one more backslash back into a dot, so
                  // "lib\my\app.dll^" becomes "lib\my.app.dll", the file my.app.dll in lib.
                  while(fileTarget[fileTarget.Length - 1] == '^')
                  {
                     fileTarget = fileTarget.Remove(fileTarget.Length - 1, 1);
                     slashIndex = fileTarget.LastIndexOf("\\");

                     //if is not root folder
                     if(slashIndex != 0)
                     {
                        fileTarget = fileTarget.Substring(0,slashIndex) + "." + fileTarget.Substring(slashIndex+1, fileTarget.Length - (slashIndex+1)); 
                     }
                  }
                  // Files are critical by default, and a backup or write failure then rolls the
                  // update back. A trailing '@' marks the file non-critical, so such failures are
                  // only logged; the '@' is removed from the name.
                  bool critical = true;
                  if(fileTarget.EndsWith("@"))
                  {
                     critical = false;
                     fileTarget = fileTarget.Remove(fileTarget.Length - 1, 1);
                  }


                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Patch File Name " + fileTarget,false);

                  // --- Check for specific systems
                  if(fileTarget.StartsWith("OS\\"))
                  {
                     if(!fileTarget.StartsWith("OS\\All"))
                     {
                        if(ErrorLogger.GetSystemInfo().Platform == OSPlatform.Win2000 && (!fileTarget.StartsWith("OS\\All\\W2000") && !fileTarget.StartsWith("OS\\W2000")))
                        {
                           ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Ignoring File because is for different OS " + fileTarget,false);
                           continue; // --- Not compatible file skip it
                        }

                        if(ErrorLogger.GetSystemInfo().Platform == OSPlatform.WinXP && (!fileTarget.StartsWith("OS\\All\\WXP") && !fileTarget.StartsWith("OS\\WXP")))
                        {
                           ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Ignoring File because is for different OS " + fileTarget,false);
                           continue; // --- Not compatible file skip it
                        }

                        if(ErrorLogger.GetSystemInfo().Platform == OSPlatform.Win2003 && (!fileTarget.StartsWith("OS\\All\\W2003") && !fileTarget.StartsWith("OS\\W2003")))
                        {
                           ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Ignoring File because is for different OS " + fileTarget,false);
                           continue; // --- Not compatible file skip it
                        }
                     }

                     //remove os group and root file
                     int pIndex = fileTarget.IndexOf(@"\",3);

                     if(pIndex == 0)
                        continue;

                     fileTarget = fileTarget.Substring(pIndex + 1);

                     // A Special path names a system folder and subfolders joined by '_':
                     // "Special\ApplicationData_Vendor_App\f.txt" gives the directory part
                     // "ApplicationData_Vendor_App", which becomes the ApplicationData folder plus
                     // "\Vendor\App". An unrecognised folder name skips the file.
                     if(fileTarget.StartsWith("Special\\"))
                     {
                        // The directory part has its first 8 characters, "Special\", removed; the
                        // file name is kept in fileTarget.
                        string tempPath = System.IO.Path.GetDirectoryName(fileTarget).Substring(8);
                        //We are in a special Sitation
                        if(tempPath.StartsWith("ApplicationData"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + tempPath.Substring("ApplicationData".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("CommonApplicationData"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + tempPath.Substring("CommonApplicationData".Length).Replace("_","\\");
                        } 
                        else if(tempPath.StartsWith("CommonProgramFiles"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + tempPath.Substring("CommonProgramFiles".Length).Replace("_","\\");
                        } 
                        else if(tempPath.StartsWith("Cookies"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Cookies) + tempPath.Substring("Cookies".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("DesktopDirectory"))
                        {
                           // DesktopDirectory is tested before Desktop because both start with
                           // "Desktop".
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + tempPath.Substring("DesktopDirectory".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Desktop"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + tempPath.Substring("Desktop".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Favorites"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Favorites) + tempPath.Substring("Favorites".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("History"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.History) + tempPath.Substring("History".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("InternetCache"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + tempPath.Substring("InternetCache".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("LocalApplicationData"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + tempPath.Substring("LocalApplicationData".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("MyComputer"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer) + tempPath.Substring("MyComputer".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("MyMusic"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) + tempPath.Substring("MyMusic".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("MyPictures"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + tempPath.Substring("MyPictures".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Personal"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + tempPath.Substring("Personal".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("ProgramFiles"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + tempPath.Substring("ProgramFiles".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Programs"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + tempPath.Substring("Programs".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Recent"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Recent) + tempPath.Substring("Recent".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("SendTo"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + tempPath.Substring("SendTo".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("StartMenu"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + tempPath.Substring("StartMenu".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Startup"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + tempPath.Substring("Startup".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("System"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.System) + tempPath.Substring("System".Length).Replace("_","\\");
                        }
                        else if(tempPath.StartsWith("Templates"))
                        {
                           pathTarget = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + tempPath.Substring("Templates".Length).Replace("_","\\");
                        }
                        else
                        {
                           continue;
                        }


                     }
                     else
                     {
                        // Paths under OS\ that are not Special are placed relative to the
                        // executable's folder, like the plain case below.
                        pathTarget = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),Path.GetDirectoryName(fileTarget));
                     }
                  }
                  else
                  {
                     pathTarget = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),Path.GetDirectoryName(fileTarget));
                  }

                  // From here fileTarget is just the file name; its folder is in pathTarget.
                  fileTarget = Path.GetFileName(fileTarget);

                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Target Path " + pathTarget,false);
                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Target File " + fileTarget,false);
                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Checking for file existence " + Path.Combine(pathTarget,fileTarget),false);
                  // An existing file is moved into unzipPath before being overwritten; since
                  // fileTarget now has no folder part, every backup lands directly in unzipPath.
                  if(File.Exists(Path.Combine(pathTarget,fileTarget)))
                  {
                     Directory.CreateDirectory(unzipPath);
                     ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Backup existing File " + Path.Combine(pathTarget,fileTarget) + " to " + Path.Combine(Path.Combine(unzipPath,Path.GetDirectoryName(fileTarget)),fileTarget),false);
                     try
                     {
                        // A backup with the same name already in unzipPath is deleted and dropped
                        // from the tracker before the new move.
                        if(File.Exists(Path.Combine(Path.Combine(unzipPath,Path.GetDirectoryName(fileTarget)),fileTarget)))
                        {
                           cBackupCollection.Remove(Path.Combine(Path.Combine(unzipPath,Path.GetDirectoryName(fileTarget)),fileTarget));
                           File.Delete(Path.Combine(Path.Combine(unzipPath,Path.GetDirectoryName(fileTarget)),fileTarget));
                        }

                        File.Move(Path.Combine(pathTarget,fileTarget),Path.Combine(Path.Combine(unzipPath,Path.GetDirectoryName(fileTarget)),fileTarget));
                        cBackupCollection.Add(Path.Combine(Path.Combine(unzipPath, Path.GetDirectoryName(fileTarget)), fileTarget));
                        // Queued only after the move succeeds, so RollBack handles only originals
                        // that really were moved away.
                        rollBackSource.Enqueue(Path.Combine(pathTarget,fileTarget));
                        rollBackTarget.Enqueue(Path.Combine(Path.Combine(unzipPath,Path.GetDirectoryName(fileTarget)),fileTarget));
                     }
                     catch(Exception innerEx)
                     {
                        ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Error backuping file: " + Path.Combine(pathTarget,fileTarget) + "\r\r" + innerEx.Message,false);
                        if(critical)
                        {
                           // For a critical file the backup failure is rethrown, sending control
                           // to the outer catch, which restores what was already backed up.
                           throw new Exception(innerEx.Message, innerEx);
                        }
                        else
                        {
                           ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Ignoring previous error (not a critical file)",false);
                        }
                     }
                  }
                  fileTarget = Path.GetFileName(fileTarget);
                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Create Directory " + pathTarget,false);
                  // The target folder is created when needed, so a package can add new folders.
                  Directory.CreateDirectory(pathTarget);
                  Stream s = patch.GetManifestResourceStream(resourceName);
                  byte[] content = new byte[s.Length];
                  int readContentIndex = 0;
                  // Reads the resource in a loop until all bytes are in, since one Read may return
                  // fewer bytes than requested.
                  while(readContentIndex != s.Length)
                  {
                     readContentIndex += s.Read(content,readContentIndex,(int)s.Length - readContentIndex);
                  }
                  ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Writting File " + Path.Combine(pathTarget,fileTarget),false);

                  try
                  {
                     // FileMode.Create overwrites any file still at the target, for example a
                     // non-critical file whose backup failed.
                     FileStream fstream = new FileStream(Path.Combine(pathTarget,fileTarget),(FileMode)FileMode.Create);
                     fstream.Write(content,0,(int)s.Length);
                     fstream.Close();
                  }
                  catch(Exception innerEx)
                  {
                     ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Error updating file: " + Path.Combine(pathTarget,fileTarget) + "\r\r" + innerEx.Message,false);
                     if(critical)
                     {
                        // A failed write of a critical file is rethrown and rolls back every file
                        // moved aside so far.
                        throw new Exception(innerEx.Message, innerEx);
                     }
                     else
                     {
                        ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Ignoring previous error (not a critical file)",false);
                     }
                  }

                  s.Close();
               }
            }
            try
            {
               if(patchInterface != null)
               {
                  Type IUpdateStepsType = patchInterface.GetType();			
                  // PostUpdate gets the same progress form, after every file has been written;
                  // like PreUpdate, its failures are only logged.
                  MethodInfo postUpdate = IUpdateStepsType.GetMethod("PostUpdate");  
                  if(postUpdate.IsPublic)
                  {
                     ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Invoking 'PostUpdate'",false);
                     object[] parameters = {ownerForm};
                     postUpdate.Invoke(patchInterface,parameters);
                  }
                  else
                  {
                     ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Method 'PostUpdate' is not valid",false);
                  }
               }
            }
            catch(Exception e)
            {
               ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Error Invoking 'PostUpdate' :\r\n" + e.Message,false);
            }
      
            // Success; the finally block still restarts services before the value is returned.
            return 1;
         }
         catch(Exception ex)
         {
            // After a file error the backups are restored. If that works the result is 0; if not,
            // control falls past the catch to return -1.
            ErrorLogger.NewLog(classType + ":UnPackApplyUpdate","Error updating files \r\r" + ex.Message,false);
            // --- Roll back upgrade
            if( RollBack(rollBackSource,rollBackTarget) )
               return 0;
         }
         finally
         {
            // --- Start the defined services
            if(this.restartServices.Count > 0 || this.startServices.Count > 0)
            {
               // Services in the restart and start lists are started whatever the outcome, with
               // each list handled per installed service in the order the system lists them.
               ServiceController[] es = ServiceController.GetServices();
               foreach(ServiceController s in es)
               {
                  foreach(string serviceName in this.restartServices)
                  {
                     if(s.ServiceName == serviceName)
                     {
                        StartService(s);
                     }
                  }   

                  foreach(string serviceName in this.startServices)
                  {
                     if(s.ServiceName == serviceName)
                     {
                        StartService(s);
                     }
                  }              
               }
            }
         }
         // Reached only when the rollback failed.
         return -1;
      }

      /// <summary>
      /// Rall back all the applied changes
      /// </summary>
      /// <param name="rollBackSource"></param>
      /// <param name="rollBackTarget"></param>
      /// <returns></returns>
      private bool RollBack(Queue rollBackSource, Queue rollBackTarget)
      {
         // Restores files in the order they were backed up: the newly written file at the original
         // path is deleted, then the backup is moved back. The first failure stops the restore and
         // returns false, leaving later pairs as they are. Only files that had an original are
         // queued, so newly created files are not removed.
         try
         {
            while(rollBackTarget.Count > 0)
            {
               string source = (string)rollBackSource.Dequeue();
               string target = (string)rollBackTarget.Dequeue();
               File.Delete(source);
               File.Move(target,source);
            }
         }
         catch(Exception)
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// Uncompress the update file
      /// </summary>
      /// <param name="zipFile"></param>
      /// <param name="unzipPath"></param>
      /// <returns></returns>
      private bool UncompressUpdate(string zipFile, string unzipPath)
      {
         // Extracts every entry of the zip under unzipPath, creating each entry's folders and
         // copying its data in 2048-byte chunks. Any exception is logged and gives false, which
         // makes ApplyUpdate stop before applying.
         try
         {
            ZipArchiveReader strmZipInputStream = 
               new ZipArchiveReader(File.OpenRead(zipFile));

            ZipEntry theEntry;
         
            while ((theEntry = strmZipInputStream.GetNextEntry()) != null)
            {
               Console.WriteLine(theEntry.Name);

               string directoryName = Path.GetDirectoryName(theEntry.Name);
               string fileName = Path.GetFileName(theEntry.Name);

               // Folders are created from the entry's own path so nested entries can be written; a
               // folder-only entry creates its folder and writes no file.
               if(directoryName != "")
               {
                  Directory.CreateDirectory(Path.Combine(unzipPath, directoryName));
               }

               if(fileName != String.Empty)
               {
                  FileStream fileStream = File.Create(Path.Combine(unzipPath,theEntry.Name));
                  int size = 2048;
                  byte[] data = new byte[2048];

                  while(true)
                  {
                     // Each Read returns data of the current entry only; 0 marks its end, and the
                     // next GetNextEntry moves on.
                     size = strmZipInputStream.Read(data, 0, data.Length);
                     if(size > 0)
                     {
                        fileStream.Write(data,0,size);
                     }
                     else
                     {
                        break;
                     }
                  }

                  fileStream.Close();
               }
            }

            strmZipInputStream.Close();                  
         }
         catch (Exception ex)
         {
            ErrorLogger.NewLog(classType + ":UncompressUpdate", ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, true);
            return false;
         }
         
         return true;    
      }


      private bool CheckForUpdateSecurity(string fileUpdate)
      {
         return true;
      }
   }
}
