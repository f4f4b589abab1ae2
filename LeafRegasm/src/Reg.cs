/*
 * A command-line installer helper that turns its arguments into named tasks and runs the requested
 * ones in a fixed order. Main loads configuration, seeds defaultprms, and asks ParsArgs for a map
 * from task name to argument strings. It then checks each task name in turn and calls the matching
 * routine once per argument string. Each task has its own try/catch, so a failure sets the exit
 * code to 1 but later tasks still run. The routines read /key=value options through ParsParams
 * into the shared static defaultprms, so a value given for one task stays set for every later task
 * in the same run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading;
using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;
using System.Timers;
using Win32API = RallaLix.Model.utils.Win32API;
using ServiceType = RallaLix.Model.utils.ServiceType;
using NorvaLor;
using ObdaRa.Utils.Options;

namespace LeafRegasm
{
    /// <summary>
    /// Static entry class: task_names lists the recognised task keywords, which Main checks by
    /// index, and defaultprms holds the options that every task routine reads.
    /// </summary>
    class Reg
    {
        // This string defines name of task
        static string[] task_names = { "regasm", "gacutil", "regsvr32", "netadptreg", "fwexpreg", 
                                         "netadptcfg", "iservice", "unservice", "readydrop", "rdshortcut",
                                         "updatemaxnumfilteres", "addcerts", "removecerts", "addautorun",
                                         "removeautorun", "appshortcut", "inituserenv", "stopchilds", "regnpf" };
        /// <summary>
        /// Shared option table keyed by lowercase option name. Main seeds it and ParsParams
        /// overwrites entries, and nothing clears it between tasks. A "remove=true" given to one
        /// shortcut task therefore also applies to any later shortcut task in the same run. Keys
        /// that Main does not seed, such as appscpath, exist only if some argument supplied them.
        /// </summary>
        static Dictionary<String, String> defaultprms = new Dictionary<String, String>();
        /// <summary>
        /// Relative to the folder holding this executable, like percert below.
        /// </summary>
        private const String cacert     = @"certificates\CA.cer";
        private const String percert    = @"certificates\server.pfx";
        /// <summary>
        /// Used as the certificate name when removing from the Root and CertificateAuthority
        /// stores, and as the nickname passed to the browser certificate tool.
        /// </summary>
        private const String storename  = @"Zentavel ReadyCLOUD";
        private const String ffcerstoragename = "cert8.db";
        /// <summary>
        /// domainname and ipaddress are passed to BindCertificate for both binding and unbinding,
        /// so install and removal target the same endpoint.
        /// </summary>
        private const String domainname = "localhost";
        private const String ipaddress  = "0.0.0.0";

        /// <summary>
        /// STA is set on the entry thread because the process may show MessageBox dialogs.
        /// </summary>
        [STAThreadAttribute]
        static int Main(string[] args)
        {
            // Stays 0 unless a task block below catches an exception, which is the only way the
            // exit code becomes 1.
            int ret = 0;

            // Load configurations.
            Configuration.Initialize(true, false, string.Empty,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                RallaLix.Model.Properties.Settings.Default.AGENT_NAME_WOEXT), string.Empty);
           
            // Must run after Configuration.Initialize, since it copies the ApplicationData value
            // that Initialize computes.
            NorvaLor.BriroTecManager.Instance.AppDataDir = Configuration.Instance.ApplicationData;

            // Parsing
            Dictionary<String, List<string>> prms = null;
            try
            {
                // ParsArgs wraps any parse failure in its own exception, so a malformed command
                // line aborts here before any task runs.
                prms = ParsArgs(args);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.ARGUMENT_ERROR, e.Message);
                // Parse errors are the only failure that stops the run early; task failures
                // further down only set ret.
                return 1;
            }

            // Deafult preference for installer
            try
            {
                // Defaults are seeded before any task runs, so ParsParams only needs to override
                // the keys a task argument actually gives.
                defaultprms["ip"] = "5.0.0.3";
                defaultprms["routedip"] = "5.0.0.0";
                defaultprms["mask"] = "255.0.0.0";
                defaultprms["metric"] = "9000";
                defaultprms["gateway"] = "5.0.0.2";

                defaultprms["alias"] = Configuration.AppName;
                defaultprms["atype"] = "1";
                defaultprms["mstatus"] = "1";

                // servname is seeded empty, so the service tasks need an explicit /servname=...
                // value; an empty path makes the FileInfo in InstallService throw.
                defaultprms["servname"] = "";
                // Full path of the main application executable, assumed to sit in the same folder
                // as this tool; used as the default firewall exception path.
                defaultprms["path"] = Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, Configuration.AppNameExt);
                defaultprms["rdfolder"] = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                defaultprms["rdshrtenable"] = "0";

            }
            catch (Exception e)
            {
                // If seeding fails, the tasks still run. Any task that reads a key that was never
                // set then throws KeyNotFoundException inside its own block.
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.REGISTRATION_VARIABLE_ERROR, e.Message);
            }

            // Register assembley
            try
            {
                // Each "/regasm ..." segment on the command line adds one string to this list, and
                // each string is handled by a separate RegAsm run.
                if (prms.ContainsKey(task_names[0]))
                {
                    foreach (String arg in prms[task_names[0]])
                    {
                        RegAsm(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.LIBRARY_REGISTRATION_ERROR, e.Message);
            }
            

            // Install to GAC
            try
            {
                // task_names[1] is "gacutil"; each collected argument string is handed to
                // gacutil.exe unchanged.
                if (prms.ContainsKey(task_names[1]))
                {
                    foreach (String arg in prms[task_names[1]])
                    {
                        GacUtil(arg);
                    }
                }           
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.LIBRARY_REGISTRATION_ERROR, e.Message);
            }           
            
            // Register dll
            try
            {
                // task_names[2] is "regsvr32".
                if (prms.ContainsKey(task_names[2]))
                {
                    foreach (String arg in prms[task_names[2]])
                    {
                        Regsvr32(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.LIBRARY_REGISTRATION_ERROR, e.Message);
            }
            
            // Set adapter settings
            try
            {
                // task_names[3] is "netadptreg"; each argument string may override ip, mask and
                // metric before the adapter is reconfigured.
                if (prms.ContainsKey(task_names[3]))
                {
                    foreach (String arg in prms[task_names[3]])
                    {
                        SetAdapterSettings(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.NET_ADAPTER_ERROR, e.Message);
            }            
            
            // Set Firewall Exception
            try
            {        
                // task_names[4] is "fwexpreg"; alias and path come from defaultprms.
                if (prms.ContainsKey(task_names[4]))
                {
                    foreach (String arg in prms[task_names[4]])
                    {
                        SetFireWallExceptioin(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.FIREWALL_ERROR, e.Message);
            }
            
            // set Adaper Configuration
            try
            {
                // task_names[5] is "netadptcfg"; atype and mstatus come from defaultprms.
                if (prms.ContainsKey(task_names[5]))
                {
                    foreach (String arg in prms[task_names[5]])
                    {
                        SetAdapterCfg(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine("{0}, Error: {1}", NorvaLor.Resources.NET_ADAPTER_ERROR, e.Message);
            }
                       
            // Service installation
            try
            {
                // task_names[6] is "iservice". The service is installed first and then started,
                // and a failed install throws before the start is attempted.
                if (prms.ContainsKey(task_names[6]))
                {
                    foreach (String arg in prms[task_names[6]])
                    {
                        InstallService(arg, true);
                        StartService(arg, true);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }
            
            // Unservice installation
            try
            {
                // task_names[7] is "unservice". The order is reversed from install: a stop is
                // requested before the uninstall. StopService does not wait for the service to
                // reach Stopped.
                if (prms.ContainsKey(task_names[7]))
                {
                    foreach (String arg in prms[task_names[7]])
                    {
                        StartService(arg, false);
                        InstallService(arg, false);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }           

            // Updating "agent.options" file value
            try
            {
                // task_names[8] is "readydrop"; each argument string may set rdfolder and
                // rdshrtenable.
                if (prms.ContainsKey(task_names[8]))
                {
                    foreach (String arg in prms[task_names[8]])
                    {
                        UpdateOptionsFile(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Creating ready sync shortcut
            try
            {
                // task_names[9] is "rdshortcut".
                if (prms.ContainsKey(task_names[9]))
                {
                    foreach (String arg in prms[task_names[9]])
                    {
                        CreateRDShortCut(arg);                       
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            try
            {
                // Only the presence of "updatemaxnumfilteres" matters; any text after it is
                // ignored.
                if (prms.ContainsKey(task_names[10]))
                {
                    UpdateMaxNumFilteres();                   
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Add certificates
            try
            {
                // "addcerts" and "removecerts" take no arguments; both go through
                // InstallCertificate, with the flag choosing the direction.
                if (prms.ContainsKey(task_names[11]))
                {
                    InstallCertificate(true);                   
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Remove certificates
            try
            {
                if (prms.ContainsKey(task_names[12]))
                {
                    InstallCertificate(false);                   
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Set run application when system starts
            try
            {
                // "addautorun" and "removeautorun" just toggle Configuration.AutoRun.
                if (prms.ContainsKey(task_names[13]))
                {
                    InitAutoRun(true);
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Delete run application when system starts
            try
            {
                if (prms.ContainsKey(task_names[14]))
                {
                    InitAutoRun(false);
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Add application shortcut to start menu
            try
            {
                // task_names[15] is "appshortcut"; each argument string creates or removes one
                // Start-menu shortcut.
                if (prms.ContainsKey(task_names[15]))
                {
                    foreach (String arg in prms[task_names[15]])
                    {
                        CreateShortCut(arg);
                    }
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Move files into the user environment
            try
            {
                // The storage file is copied first and then the options file is moved. Both
                // helpers swallow their own errors, so this block only fails if building the path
                // throws.
                if (prms.ContainsKey(task_names[16]))
                {
                    MovePersistentStorage(Configuration.Instance.ApplicationData);
                    string newfPathName = Path.Combine(Configuration.Instance.ApplicationData, RallaLix.Model.Properties.Settings.Default.APP_OPTIONS);
                    MoveOptions(newfPathName, RallaLix.Model.Properties.Settings.Default.APP_OPTIONS);
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Stop childs processes
            try
            {
                // Runs at most once however many "/stopchilds" segments appear, since the argument
                // list is not used.
                if (prms.ContainsKey(task_names[17]))
                {
                    StopChildsProcesses();
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // Register NPF driver
            try
            {
                // task_names[18] is "regnpf".
                if (prms.ContainsKey(task_names[18]))
                {
                    RegisterNPF();
                }
            }
            catch (Exception e)
            {
                ret = 1;
                Console.WriteLine(e.Message);
            }

            // 0 when every task block completed, 1 when any parse-default or task block caught an
            // exception.
            return ret;
        }

        // Parse input string
        static Dictionary<String, List<string>> ParsArgs(String[] args)
        {
            Regex regex = new Regex("([/]\\S*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Dictionary<String, List<string>> map = new Dictionary<string, List<string>>();
            
            try 
            {
                // All arguments are rejoined with spaces, then split on ';'. Each
                // semicolon-separated segment is one task command, whatever way the shell had
                // split the words.
                StringBuilder builder = new StringBuilder();
                foreach (string str in args)
                {
                    builder.Append(str);
                    builder.Append(" ");
                }
                // Example: /regasm C:\a.dll /codebase; /gacutil /i x.dll gives the two segments
                // "/regasm C:\a.dll /codebase" and " /gacutil /i x.dll ".
                args = builder.ToString().Split(';');
                foreach (String line in args)
                {
                    builder = new StringBuilder();
                    String lin = line.Trim();
                    MatchCollection matches = regex.Matches(lin);
                    if (matches.Count > 0)
                    {
                        for (int i = 0; i < matches.Count; i++)
                        {
                            Match cur = matches[i];
                            // For the last token, next is the token itself. The equal indexes
                            // below then select "text up to the end of the segment" instead of
                            // "text up to the next token".
                            Match next = matches[i + 1 < matches.Count ? i + 1 : i];
                            if (cur.Success && next.Success)
                            {
                                // pr is the free text between this token and the next, or between
                                // the last token and the end of the segment. In the first segment
                                // above, /regasm gets "C:\a.dll" and /codebase gets "".
                                String pr = cur.Groups[0].Index != next.Groups[0].Index ?
                                            lin.Substring(cur.Groups[0].Index + cur.Groups[0].Length, (next.Groups[0].Index - (cur.Groups[0].Index + cur.Groups[0].Length))).Trim() :
                                            lin.Substring(cur.Groups[0].Index + cur.Groups[0].Length, lin.Length - (cur.Groups[0].Index + cur.Groups[0].Length)).Trim();
                                // An empty pr means the token has no trailing text, so only the
                                // token is written out.
                                if (pr == string.Empty)
                                {
                                    // Checking if path is in command string
                                    if (i == 0 && cur.Groups[0].Index > 0)
                                    {
                                        // Text placed before the very first switch, as in C:\a.dll
                                        // /regasm, is kept as a quoted value ahead of the tokens.
                                        // The result is "C:\a.dll" /regasm.
                                        pr = lin.Substring(0, cur.Groups[0].Index).Trim();
                                        builder.Append('"');
                                        builder.Append(pr);
                                        builder.Append('"');
                                        builder.Append(" ");
                                    }

                                    builder.Append(cur.Groups[0].Value);
                                    builder.Append(" ");
                                }
                                else
                                {
                                    // Trailing text is always written back in double quotes, so a
                                    // path with spaces stays one value. ParsParams and GetFiles
                                    // later remove those quotes.
                                    builder.Append(cur.Groups[0].Value);
                                    builder.Append(" ");
                                    builder.Append('"');
                                    builder.Append(pr);
                                    builder.Append('"');
                                    builder.Append(" ");
                                }

                            }
                        }
                    }
                    else if (matches.Count == 0 && lin.Trim().Length > 0)
                    {
                        // A segment with no '/' token is kept as a single quoted string. It only
                        // reaches the map if it contains a task name.
                        builder.Append('"');
                        builder.Append(lin.Trim());
                        builder.Append('"');
                    }
                    // Drops the last character appended, which in the token branch is the trailing
                    // space. A segment that is empty after trimming, such as the text after a
                    // final ';', leaves the builder empty, so this throws and the whole parse
                    // fails.
                    builder.Length -= 1;
                    // Matching is a case-sensitive substring test on the whole normalized segment.
                    // A segment whose path or value contains another task name is also filed under
                    // that name.
                    foreach (String task_name in task_names)
                    {
                        if ((builder.ToString()).IndexOf(task_name) != -1)
                        {
                            if (!map.ContainsKey(task_name))
                            {
                                List<string> lst = new List<string>();
                                // Only the "/taskname" switch is removed. For the first example
                                // segment the stored value is "C:\a.dll" /codebase, with the
                                // quotes still present.
                                lst.Add(builder.ToString().Replace(String.Format("/{0}", task_name), "").Trim());
                                map[task_name] = lst;
                            }
                            else 
                            {
                                // A task repeated in several segments collects one entry per
                                // segment, in command-line order.
                                map[task_name].Add(builder.ToString().Replace(String.Format("/{0}", task_name), "").Trim());
                            }
                            
                        }
                    }
                }
            }
            catch
            {
                // Any failure, including the empty-segment case above, is reported with this
                // single generic message, and the original exception is discarded.
                throw new Exception("Incorrect input string format.");
            }           

            return map;
        }

        static void ParsParams(String param)
        {
            // Matches /key=value pairs in which neither key nor value contains '/' or '='. A value
            // such as a path with forward slashes or an '=' is cut off or skipped.
            Regex regex = new Regex(@"(?:[/]{1})([^/=]+)(?:[=]{1})([^/=]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection matches = regex.Matches(param);
            if (matches.Count > 0)
            {
                for (int i = 0; i < matches.Count; i++)
                {
                    Match match = matches[i];
                    if (match.Success)
                    {
                        defaultprms[match.Groups[1].ToString().ToLower().Trim()] = match.Groups[2].ToString().Trim().Replace(@"""", "");
                    }
                }
            }
        }

        static String GetFiles(String param)
        {
            // Uses the same switch pattern as ParsArgs, so it removes exactly the tokens ParsArgs
            // produced and leaves the quoted free text.
            Regex regex = new Regex("([/]\\S*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection matches = regex.Matches(param);

            if (matches.Count > 0)
            {
                for (int i = 0; i < matches.Count; i++)
                {
                    // Example: "C:\a.dll" /codebase loses /codebase, and the trimmed, unquoted
                    // result is C:\a.dll.
                    param = param.Replace(matches[i].Groups[0].Value, "");
                }
                return param.Trim().Replace("\"", "");
            }
            // With no switch tokens at all the result is empty, even when a path is present, so
            // RegAsm then passes its argument through unchanged.
            return String.Empty;
        }

        static void MovePersistentStorage(string newDblocation)
        {
            try
            {
                // The copy from the install folder only happens when the target does not exist
                // yet, so an existing user copy is never overwritten. Any IO error is silently
                // ignored.
                if (!File.Exists(Path.Combine(newDblocation, RallaLix.Model.Properties.Settings.Default.PERSISTENT_STORAGE_NAME)))
                {
                    File.Copy(Path.Combine(Configuration.Instance.InstallDir, RallaLix.Model.Properties.Settings.Default.PERSISTENT_STORAGE_NAME), Path.Combine(newDblocation, RallaLix.Model.Properties.Settings.Default.PERSISTENT_STORAGE_NAME));
                }
            }
            catch { }
        }

        static void MoveOptions(string newfPathName, string fName)
        {
            try
            {
                // The destination is deleted first because File.Move fails when the target exists.
                // The install-folder copy is moved rather than copied, so it is gone afterwards.
                // Errors are ignored.
                if (File.Exists(Path.Combine(Configuration.Instance.InstallDir, fName)) == true)
                {
                    File.Delete(newfPathName);
                    File.Move(Path.Combine(Configuration.Instance.InstallDir, fName), newfPathName);
                }
            }
            catch { }
        }

        // Register Assemley
        static void RegAsm(String param)
        {          
            // Empty argument strings are skipped without error.
            if (param == null || param == String.Empty)
                return;

            // The runtime directory used is that of the CLR running this process, so RegAsm
            // matches this tool's framework version.
            String path = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "RegAsm.exe");
            Console.WriteLine(path);

            FileInfo File = new FileInfo(path);
            if (!File.Exists)
            {
                // A missing tool shows a dialog and returns normally, so Main does not count it as
                // a failure.
                MessageBox.Show(String.Format("The {0} file was not found.", path));
                return;
            }

            String assemblyPath = GetFiles(param);
            if (!StringUtils.IsEmpty(assemblyPath))
            {
                FileInfo fInfo = new FileInfo(assemblyPath);
                // An existing file is used by its full path. Otherwise the file is resolved by
                // assembly name, which is its file name without extension, and the loaded location
                // replaces the given path in the arguments.
                // LoadWithPartialName returns null when nothing matches, and reading its Location
                // then throws.
                String assemblyLocation = fInfo.Exists ? fInfo.FullName : Assembly.LoadWithPartialName(fInfo.Name.Replace(fInfo.Extension, "")).Location;
                // Only the path text inside the argument string is replaced; switches such as
                // /codebase are kept as given.
                param = param.Replace(assemblyPath, assemblyLocation);
            }

            ProcessStartInfo info = new ProcessStartInfo(path, param);
            Console.WriteLine(info.Arguments);
            // On Windows Vista and later (major version 6+), the "runas" verb requests elevation
            // for the child process.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                info.Verb = "runas";
            }

            info.WindowStyle = ProcessWindowStyle.Hidden;
            Process process = new Process();
            process.StartInfo = info;
            process.Start();
            // Blocks until the child exits. The exit code is not read, so a registration that
            // fails inside RegAsm does not change Main's result.
            process.WaitForExit();
        }

        // Install to GAC
        static void GacUtil(String param)
        {          
            if (param == null || param == String.Empty)
                return;

            // Looks first in the runtime directory, then next to this executable.
            String path = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "gacutil.exe");
            Console.WriteLine(path);
            if (!File.Exists(path))
            {
                path = Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, "gacutil.exe");
                if (!File.Exists(path))
                {
                    MessageBox.Show(String.Format("The {0} file was not found.", path));
                    return;
                }
            }

            // The argument string is passed through as is, so it must already hold gacutil
            // switches such as /i and the assembly path.
            ProcessStartInfo info = new ProcessStartInfo(path, param.ToString());
            Console.WriteLine(info.Arguments);
            if (Environment.OSVersion.Version.Major >= 6)
            {
                info.Verb = "runas";
            }

            info.WindowStyle = ProcessWindowStyle.Hidden;
            Process process = new Process();
            process.StartInfo = info;
            process.Start();
            process.WaitForExit();
        }

        // Register Dll
        static void Regsvr32(String param)
        {
            if (param == null || param == String.Empty)
                return;

            // Uses the system folder rather than the runtime directory, because this tool
            // registers native COM DLLs.
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "regsvr32.exe");
            Console.WriteLine(path);

            FileInfo File = new FileInfo(path);
            if (!File.Exists)
            {
                MessageBox.Show(String.Format("The {0} file was not found.", path));
                return;
            }

            ProcessStartInfo info = new ProcessStartInfo(path, param.ToString());
            Console.WriteLine(info.Arguments);
            if (Environment.OSVersion.Version.Major >= 6)
            {
                info.Verb = "runas";
            }

            // Unlike the other two tools, regsvr32 runs in a normal window with shell execute, so
            // any dialog it shows stays visible.
            info.WindowStyle = ProcessWindowStyle.Normal;
            info.UseShellExecute = true;
            Process process = new Process();
            process.StartInfo = info;
            process.Start();
            process.WaitForExit();
        }

        static void SetAdapterSettings(String param)
        {
            // Overrides ip, mask and metric from the argument before they are read. Any value not
            // given keeps its earlier or default value.
            ParsParams(param);
            Console.WriteLine("Parameters: {0}.", param);

            // The adapter is always the one named by the ADAPTER_ID setting; the argument string
            // cannot choose it.
            using (NetworkAdapterConfiguration nethelper = new NetworkAdapterConfiguration(RallaLix.Model.Properties.Settings.Default.ADAPTER_ID.Trim()))
            {
                // set IP            
                if (!nethelper.SetIPByIPHelper(defaultprms["ip"], defaultprms["mask"]))
                {
                    if (!nethelper.SetIPByIPHelper(defaultprms["ip"], "255.0.0.0"))
                    {
                        // The outcome of this last attempt is not checked.
                        nethelper.SetIP(defaultprms["ip"], "255.0.0.0");
                    }
                }

                // Set Metric
                nethelper.SetMetric(Convert.ToInt32(defaultprms["metric"]));

                // The restart is needed for the new address and metric to take effect.
                nethelper.Restart(false);
                Console.WriteLine(NorvaLor.Resources.NET_ADAPTER_MESSAGE);
            }
        }

        static void SetFireWallExceptioin(String param)
        {
            ParsParams(param);
            // alias defaults to the application name and path to the main executable. A /alias= or
            // /path= value overrides them for this and later tasks.
            using (FwMgr fw = new FwMgr(defaultprms["alias"].Trim(), defaultprms["path"].Trim()))
            {
                // A false result is only printed; it does not raise an exception, so Main's exit
                // code stays unchanged.
                if (fw.AddAppToExcepList())
                {
                    Console.WriteLine(NorvaLor.Resources.FIREWALL_MESSAGE);
                }
                else
                {
                    Console.WriteLine(NorvaLor.Resources.FIREWALL_ERROR);
                }
            }
        }

        static void SetAdapterCfg(String param)
        {
            ParsParams(param);
            using (NetCfg cfg = new NetCfg())
            {
                // atype and mstatus default to "1". They are passed as strings, and failure is
                // reported on the console only.
                if (cfg.SetAdapterTypeAndMediaStatus(RallaLix.Model.Properties.Settings.Default.ADAPTER_ID.Trim(), defaultprms["atype"].Trim(), defaultprms["mstatus"].Trim()))
                {
                    Console.WriteLine(NorvaLor.Resources.NET_ADAPTER_CFG_MESSAGE);
                }
                else
                {
                    Console.WriteLine(NorvaLor.Resources.NET_ADAPTER_CFG_ERROR);
                }
            }
        }

        static void InstallService(String param, bool install)
        {
            ParsParams(param);

            // servname must be given as /servname=...; the empty default makes this constructor
            // throw, and a path that does not exist throws FileLoadException.
            FileInfo sFile = new FileInfo(defaultprms["servname"]);
            if (!sFile.Exists)
            {
                throw new FileLoadException();
            }

            using (AssemblyInstaller installer = new AssemblyInstaller(sFile.FullName, new string[0]))
            {
                IDictionary state = new Hashtable();
                // Runs the installers in this context with a fresh, empty state dictionary rather
                // than a saved one, so install and uninstall do not depend on an earlier
                // .InstallState file.
                installer.UseNewContext = false;
                installer.Context = new InstallContext(null, new string[0]);
                // "assemblypath" tells the installer classes where the service binary is located.
                installer.Context.Parameters["assemblypath"] = sFile.FullName;
                try
                {
                    if (!install)
                    {
                        installer.Uninstall(state);
                    }
                    else
                    {
                        // Commit follows only a successful Install. Uninstall has no commit step.
                        installer.Install(state);
                        installer.Commit(state);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Rollback errors are ignored so that the original install or uninstall
                        // exception is the one rethrown.
                        installer.Rollback(state);
                    }
                    catch { }
                    throw ex;
                }
                finally
                {
                    // The .InstallState file written next to the service assembly is always
                    // removed, so nothing from this run persists on disk.
                    if (File.Exists(Path.ChangeExtension(installer.Path, ".InstallState")))
                    {
                        File.Delete(Path.ChangeExtension(installer.Path, ".InstallState"));
                    }
                }
            }
        }

        static void StartService(String param, bool start)
        {
            // Parses the argument only for its side effect on defaultprms. The service started or
            // stopped is always the one named by the SERVICE_NAME setting, not servname.
            ParsParams(param);

            if (!start)
            {
                // Stop errors, such as the service not existing, are ignored so that uninstall
                // still runs afterwards.
                try { StopService(); }
                catch { }
                return;
            }

            // blockRun keeps this thread waiting until the timer reports either success or
            // give-up. Without it the method would return while retries were still pending.
            ManualResetEvent blockRun = new ManualResetEvent(false);
            int startCounter = 0;
            System.Timers.Timer pollTimer = new System.Timers.Timer();
            // Retry handler on the timer thread. Each failed attempt prints its message and
            // increments startCounter.
            pollTimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
            {
                try
                {
                    StartService();
                    blockRun.Set();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // 10 attempts
                    if (startCounter > 10)
                    {
                        pollTimer.Enabled = false;
                        blockRun.Set();
                        throw ex;
                    }
                    startCounter++;
                }

            });
            // Ten seconds between retries.
            pollTimer.Interval = 10000;
            try
            {
                // The first attempt is immediate; the timer is only enabled if it fails.
                StartService();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                startCounter++;
                pollTimer.Enabled = true;
                blockRun.WaitOne();// block execution here
            }
        }

        static void StartService()
        {
            using (ServiceControlManager scm = new ServiceControlManager(RallaLix.Model.Properties.Settings.Default.SERVICE_NAME))
            {
                scm.StartService();
            }

        }

        static void StopService()
        {
            ServiceController sc = new ServiceController(RallaLix.Model.Properties.Settings.Default.SERVICE_NAME, Environment.MachineName);

            // Stop is requested only when the service is neither stopped nor already stopping. The
            // method does not wait for the stop to finish.
            if (sc.Status != ServiceControllerStatus.Stopped &&
                sc.Status != ServiceControllerStatus.StopPending)
            {
                sc.Stop();
            }

        }

        static void UpdateOptionsFile(String param)
        {
            String foldername = String.Empty;
            bool enable_rd = false;
            ParsParams(param);
            // Both keys are seeded in Main, so these checks only fail if seeding failed. The
            // default folder is the user's Documents.
            if (defaultprms.ContainsKey("rdfolder"))
            {
                foldername = defaultprms["rdfolder"];
            }

            if (defaultprms.ContainsKey("rdshrtenable"))
            {
                // Only the exact string "1" enables the option; any other value disables it.
                enable_rd = (defaultprms["rdshrtenable"] == "1");
            }

            // An empty folder name skips creation but is still written to the options below.
            if (!String.IsNullOrEmpty(foldername) && !Directory.Exists(foldername))
            {
                Directory.CreateDirectory(foldername);
            }

            try
            {
                // The folder is saved to both option sets; only the remote set also stores the
                // enable flag.
                CloudOptions.Instance.AppOptions.ReadyDropFolder = foldername;
                CloudOptions.Instance.SaveOptions();

                RemoteOptions.Instance.AppOptions.ReadyDropFolder = foldername;
                RemoteOptions.Instance.AppOptions.EnableReadyDropFolder = enable_rd;
                RemoteOptions.Instance.SaveOptions();
            }
            catch (Exception e)
            {
                // Errors are printed but not rethrown, so a failed save does not change Main's
                // exit code.
                Console.WriteLine(e.Message);
            }

        }

        static void CreateShortCut(String param)
        {
            // Shortcuts go under the all-users Start menu programs folder.
            String path = Configuration.GetSpecialFolderPath(CSIDL.COMMON_PROGRAMS);
            ParsParams(param);

            String appoption = string.Empty;
            if (defaultprms.ContainsKey("apppath"))
            {
                appoption = defaultprms["apppath"];
            }
            // appscpath and appscname have no defaults; an argument must supply them, or this
            // throws KeyNotFoundException.
            String folderpath = defaultprms["appscpath"];
            String shortcutfilename = defaultprms["appscname"];

            bool remove = false;
            if (defaultprms.ContainsKey("remove"))
            {
                // bool.Parse accepts only "true" or "false" in any case; "1" throws
                // FormatException.
                remove = bool.Parse(defaultprms["remove"]);
            }

            String destpath = appoption;
            String description = String.Format("Location: {0}", appoption);

            folderpath = Path.Combine(path, folderpath);
            String shortcutpath = Path.Combine(folderpath, shortcutfilename);

            if (remove)
            {
                // Removal deletes the whole Start-menu subfolder, but only when it holds exactly
                // one file. Otherwise nothing is deleted. A missing folder makes GetFiles throw.
                if (Directory.GetFiles(folderpath).Length == 1)
                {
                    Directory.Delete(folderpath, true);
                }
            }
            else
            {
                // When the target application file does not exist, no shortcut is created and no
                // error is raised.
                if (File.Exists(appoption))
                {
                    if (!Directory.Exists(folderpath))
                    {
                        Directory.CreateDirectory(folderpath);
                    }

                    using (LeafShortcut shrt = new LeafShortcut(appoption, shortcutpath, destpath, description))
                    {
                        uint shortcutEnableType = 0;

                        // Example: a reported version 6.1 keeps type 0, while 6.2 or 6.3 selects
                        // ShowUWPShortcut.
                        if (Environment.OSVersion.Version.Major >= 6 && Environment.OSVersion.Version.Minor >= 2)
                        {
                            shortcutEnableType = (uint)LeafShortcut.EnableShortcutType.ShowUWPShortcut;
                        }

                        shrt.CreateShortcut(shortcutEnableType);
                    }
                }

            }
        }

        static void CreateRDShortCut(String param)
        {
            String path = String.Empty;
            ParsParams(param);

            // An explicit scpath wins; otherwise the shortcut targets the user's Documents folder.
            if (defaultprms.ContainsKey("scpath"))
            {
                path = defaultprms["scpath"];
            }
            else
            {
                path = Configuration.GetSpecialFolderPath(CSIDL.MYDOCUMENTS);
            }

            try
            {
                // The shortcut is placed on the all-users desktop, whatever the target folder.
                String rddroppath = Path.Combine(Configuration.GetSpecialFolderPath(CSIDL.COMMON_DESKTOPDIRECTORY), Resources.READYSYNC_SHORTCUT);
                if (defaultprms.ContainsKey("remove") && bool.Parse(defaultprms["remove"]))
                {
                    // Removal deletes the ".lnk" file directly; File.Delete does nothing when the
                    // file is absent.
                    File.Delete(String.Format("{0}.{1}", rddroppath, "lnk"));
                }
                else
                {
                    String iconname = Configuration.GetReadyCloudIconPath();
                    String description = String.Format("Location: {0}", path);
                    
                    // create shortcut
                    if (Directory.Exists(path))
                    {
                        if (!File.Exists(rddroppath))
                        {
                            using (LeafShortcut shrt = new LeafShortcut(path, rddroppath, iconname, description))
                            {
                                shrt.CreateShortcut(RallaLix.Model.Properties.Settings.Default.READY_CLOUD_SHORTCUT_ICON);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are printed only and do not reach Main's exit code.
                Console.WriteLine(e.Message);
            }

        }

        static void UpdateMaxNumFilteres()
        {
            NdiFilteresProvider filteresprv = new NdiFilteresProvider();
            int cur_max_filteres = filteresprv.GetMaxNumFilters();
            int installed_filteres = filteresprv.GetInstalledNumFilters();

            // When installed equals 14, a dialog is shown and the maximum is left unchanged.
            if (installed_filteres == 14)
            {
                MessageBox.Show(Resources.NETWORK_FILTERS_LIMITATION_ERROR, Resources.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (cur_max_filteres <= installed_filteres)
            {
                // Raises the maximum only when it is not already above the installed count.
                // Example: max 8 with 8 installed becomes 9, while max 10 with 8 installed is left
                // at 10.
                filteresprv.SetMaxNumFilters(installed_filteres + 1);
            }

            // Printed on every path, including the limit case above.
            Console.WriteLine("System Network Filters Option are adjusted.");
        }

        static void InstallCertificate(bool add)
        {
            if (add)
            {                
                // Add CA certificate into : Trusted root
                using (SSLCertInstaller installer = new SSLCertInstaller(StoreName.Root, StoreLocation.LocalMachine))
                {
                    // Both the CA certificate and the server .pfx go into the machine Trusted Root
                    // store. They are loaded with an empty password, and the key is persisted in
                    // the machine key set.
                    installer.InstallCertificate(new X509Certificate2(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, cacert), "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet));
                    installer.InstallCertificate(new X509Certificate2(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, percert), "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet));
                }

                // Add CA certificate into : intermediary root
                using (SSLCertInstaller installer = new SSLCertInstaller(StoreName.CertificateAuthority, StoreLocation.LocalMachine))
                {
                    installer.InstallCertificate(new X509Certificate2(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, cacert), "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet));
                }

                // Installing "ReadyCLOUD" certificate into "Personal"
                using (SSLCertInstaller installer = new SSLCertInstaller(StoreName.My, StoreLocation.LocalMachine))
                {
                    installer.InstallCertificate(new X509Certificate2(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, percert), @"", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet));
                    // Access is granted after the .pfx is placed in the Personal store.
                    installer.GrantAccess(domainname);

                    //Get vacant port
                    int port = Win32API.GetNextVacantPort((int)RallaLix.Model.Properties.Settings.Default.DEF_PORT, RallaLix.Model.Properties.Settings.Default.ATTEMPT_COUNT);
                    NorvaLor.BriroTecManager.Instance.HTTPSPort = port.ToString();
                    installer.BindCertificate(domainname, ipaddress, port, true);
                }

            }
            else
            {
                using (SSLCertInstaller installer = new SSLCertInstaller(StoreName.Root, StoreLocation.LocalMachine))
                {
                    // Removal reverses install by name: storename and domainname from Root,
                    // storename from the intermediate store, then the binding and domainname from
                    // Personal.
                    installer.UninstallCertificate(storename);
                    installer.UninstallCertificate(domainname);
                }

                using (SSLCertInstaller installer = new SSLCertInstaller(StoreName.CertificateAuthority, StoreLocation.LocalMachine))
                {
                    installer.UninstallCertificate(storename);
                }

                using (SSLCertInstaller installer = new SSLCertInstaller(StoreName.My, StoreLocation.LocalMachine))
                {
                    // Reads back the port saved during install; an unbind then targets that same
                    // port.
                    int port = Convert.ToInt32(NorvaLor.BriroTecManager.Instance.HTTPSPort);
                    installer.BindCertificate(domainname, ipaddress, port, false);
                    installer.UninstallCertificate(domainname);
                }
            }
        }

        static void InstallCertificateToFF()
        {
            try
            {
                String result = String.Empty;
                String certutilpath = Path.Combine(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, "NSS"), RallaLix.Model.Properties.Settings.Default.FFCERTUTIL);
                // Imports the CA certificate with "CT,c,c" trust into the first browser profile
                // folder found that holds a cert8.db file. The tool path is built from the NSS
                // folder next to this executable.
                String certutilparams = String.Format("-A -n \"{0}\" -t \"CT,c,c\" -i \"{1}\" -d \"{2}\"", storename, Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, cacert), GetFFCertSoragePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"mozilla\firefox\profiles")));
                // Any failure, including a missing profile folder, is swallowed.
                Configuration.StartProcess(new ProcessStartInfo(certutilpath, certutilparams) { UseShellExecute = true }, out result);
            }
            catch { }
        }

        static void RemoveCertificateFromFF()
        {
            try
            {
                String result = String.Empty;
                String certutilpath = Path.Combine(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, "NSS"), RallaLix.Model.Properties.Settings.Default.FFCERTUTIL);
                // Deletes the certificate by the same nickname used when importing.
                String certutilparams = String.Format("-D -n \"{0}\" -d \"{1}\"", storename, GetFFCertSoragePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"mozilla\firefox\profiles")));
                Configuration.StartProcess(new ProcessStartInfo(certutilpath, certutilparams) { UseShellExecute = true }, out result);
            }
            catch { }
        }

        static String GetFFCertSoragePath(String dirname)
        {
            String result = String.Empty;

            // Depth-first search. A matching entry in the current directory returns its folder at
            // once. Otherwise result holds whatever the most recently searched subdirectory
            // returned, and the empty string is returned when nothing was found.
            foreach (String name in Directory.GetFileSystemEntries(dirname))
            {
                if (name.IndexOf(ffcerstoragename) > -1)
                {
                    FileInfo fileinfo = new FileInfo(name);
                    return fileinfo.DirectoryName;
                }
                else if (Directory.Exists(name))
                {
                    result = GetFFCertSoragePath(name);
                }
            }

            return result;
        }

        static void InitAutoRun(bool run)
        {
            // All autorun handling is delegated to the Configuration.AutoRun setter.
            Configuration.AutoRun = run;
        }

        static void StopChildsProcesses()
        {
            // The same close-then-kill sequence runs for each of the four executable names from
            // settings.
            Process[] procs = Process.GetProcessesByName(RallaLix.Model.Properties.Settings.Default.AGENT_NAME_WOEXT);
            foreach (Process proc in procs)
            {
                try
                {
                    // Kill follows straight after the close request without waiting, so the
                    // process ends whether or not it answers the close.
                    proc.CloseMainWindow();
                    proc.Kill();
                }
                catch (Exception ex) 
                {
                    // A process that cannot be closed or killed is reported, and the loop
                    // continues with the next one.
                    Console.WriteLine(ex.Message);
                }
            }

            procs = Process.GetProcessesByName(RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT);
            foreach (Process proc in procs)
            {
                try
                {
                    proc.CloseMainWindow();
                    proc.Kill();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            procs = Process.GetProcessesByName(RallaLix.Model.Properties.Settings.Default.RSYNC_NAME_WOEXT);
            foreach (Process proc in procs)
            {
                try
                {
                    proc.CloseMainWindow();
                    proc.Kill();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            procs = Process.GetProcessesByName(RallaLix.Model.Properties.Settings.Default.RSYNC_NAME_WOEXT2);
            foreach (Process proc in procs)
            {
                try
                {
                    proc.CloseMainWindow();
                    proc.Kill();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }

        static void RegisterNPF()
        {
            using (ServiceControlManager scm = new ServiceControlManager(RallaLix.Model.Properties.Settings.Default.NPF_SERVICE_NAME))
            {
                // Plain string concatenation, so NPF_SUBPATH must start with a path separator to
                // form a valid path under the system folder.
                string FullName = Configuration.GetSpecialFolderPath(CSIDL.SYSTEM) + RallaLix.Model.Properties.Settings.Default.NPF_SUBPATH;
                // Registers the driver as a kernel driver service that starts automatically at
                // boot, with normal error handling, and starts it now.
                scm.CreateAndStartService
                   (
                       RallaLix.Model.Properties.Settings.Default.NPF_DESCRIPTION,
                       ServiceType.KernelDriver,
                       ServiceStart.AutoStart,
                       ServiceError.Normal,
                       FullName
               );
            }
            Console.WriteLine("NPF is registered.");
        }

        static void UnRegisterNPF()
        {
            Console.WriteLine("NPF is unregistered.");
        }
    }
}
