/*
 * Checks a server for a newer version of a program and, if one is offered, starts a separate
 * updater executable. CheckUp posts base64-encoded version and machine data to the given URL
 * through PostTo, decodes the "flag|value" answer and stores the outcome in myckend and the
 * download address in downurl. RunUp reads that shared state, so it does anything only after
 * CheckUp has returned yes. It copies the updater into a random folder under the temp directory
 * and starts it with quoted arguments, asking for elevation when the user is not an administrator.
 * Errors are appended to a log file in the temp folder through MyFile.WriteFile.
 */
using System;
using System.Text;
using System.Security.Principal;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace CheckUpdate
{
    class MyEncode
    {
        //base64_encode
        public String base64_encode(String toEncode)
        {
            // The text is turned into ASCII bytes, so any non-ASCII character becomes '?' and does
            // not survive a round trip.
            if (toEncode == null) return null;
            byte[] toEncodeAsBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(toEncode);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        //base64_decode
        public String base64_decode(String encodedData)
        {
            if (encodedData == null) return null;
            // FromBase64String throws FormatException on malformed input; CheckUp catches exactly
            // that and treats it as no answer.
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            return System.Text.ASCIIEncoding.ASCII.GetString(encodedDataAsBytes);
        }

        /// <summary>
        /// Swaps six characters one after another (=,+,/,A,d,H to @,(,$,%,^,)); no later search
        /// character is an earlier replacement, so the steps do not interfere, e.g. "QUE=" becomes
        /// "QUE@". MyReplace_de restores the text only if it held none of the six replacement
        /// characters to begin with, which base64 output never does.
        /// </summary>
        public String MyReplace(String txt)
        {
            if (txt == null) return null;
            txt = txt.Replace("=", "@");
            txt = txt.Replace("+", "(");
            txt = txt.Replace("/", "$");
            txt = txt.Replace("A", "%");
            txt = txt.Replace("d", "^");
            txt = txt.Replace("H", ")");
            //=,+,/,A,d,H
            //@,(,$,%,^,)
            return txt;
        }

        public String MyReplace_de(String txt)
        {
            if (txt == null) return null;
            txt = txt.Replace("@", "=");
            txt = txt.Replace("(", "+");
            txt = txt.Replace("$", "/");
            txt = txt.Replace("%", "A");
            txt = txt.Replace("^", "d");
            txt = txt.Replace(")", "H");
            //=,+,/,A,d,H
            //@,(,$,%,^,)
            return txt;
        }
    }

    public class mains
    {
        /// <summary>
        /// The body is empty, so running this assembly directly does nothing.
        /// </summary>
        static void Main()
        {
        }
    }

    public class MyFile
    {
        //Write File
        public void WriteFile(String FileName, String FileContents, Boolean IsNew)
        {
            // The second argument is append, so IsNew true truncates the file and false keeps it;
            // seeking to the end then places the line after existing content.
            StreamWriter sw = new StreamWriter(FileName, !IsNew);
            sw.BaseStream.Seek(0, SeekOrigin.End);
            sw.WriteLine(FileContents);
            sw.Flush();
            sw.Close();
        }

        //Save File from Stream
        public void SaveStreamToFile(Stream stream, string filename)
        {
            // File.Create overwrites an existing file of that name.
            using (Stream out1 = File.Create(filename))
            {
                StreamCopy(stream, out1);
            }
        }

        //copy file from stream
        public void StreamCopy(Stream from, Stream to)
        {
            // Copies one byte at a time until ReadByte returns -1 at end of stream, starting
            // wherever the source stream is currently positioned.
            for (int c = from.ReadByte(); c != -1; c = from.ReadByte())
                to.WriteByte((byte)c);
        }

        //make dir
        public Boolean mkdir(string path)
        {
            if (!Directory.Exists(path))
            {
                //不存在,创建目录
                Directory.CreateDirectory(path);
            }
            // Returns whether the directory exists afterwards; CreateDirectory throws rather than
            // returning on a bad path or missing rights.
            if (Directory.Exists(path)) return true;
            return false;
        }

        //复制文件
        public void CopyDir(string dir_from, string dir_to)
        {
            // Any exception, including the IndexOutOfRangeException from an empty dir_to, ends the
            // copy silently, so files copied before the error stay in place.
            try
            {
                // A trailing separator is ensured so that file names can be appended directly
                // below.
                if (dir_to[dir_to.Length - 1] != Path.DirectorySeparatorChar)
                    dir_to += Path.DirectorySeparatorChar;
                if (!Directory.Exists(dir_to))
                {
                    //不存在,创建目录
                    Directory.CreateDirectory(dir_to);
                }

                string[] _fileFSEntries = Directory.GetFileSystemEntries(dir_from);//文件和目录

                foreach (string _fileFSEntry in _fileFSEntries)
                {
                    if (Directory.Exists(_fileFSEntry))//目录 文件夹
                    {
                        // Subdirectories are copied recursively; files are overwritten because
                        // File.Copy is called with overwrite true.
                        CopyDir(_fileFSEntry, dir_to + Path.GetFileName(_fileFSEntry));//递归
                    }
                    else//文件
                    {
                        File.Copy(_fileFSEntry, dir_to + Path.GetFileName(_fileFSEntry), true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public class MyCheckUpdate
    {
        //常量
        private const string MyUpUrl = "http://updates.example/update/";
        private const string upfilename = "AutoUpdate.zip";
        private string logfile = "uplogs.txt";
        public string pname = "RobotDC";

        //变量
        private bool logstart;
        private string downurl;
        private string EXEname;
        /// <summary>
        /// Outcome of the last CheckUp call; RunUp proceeds only when it is yes.
        /// </summary>
        private ckend myckend;
        private string MainProgramName;
        private string MainProgramPath;
        private string Lang;
        private string tempPath;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);

        private readonly MyFile myfile = new MyFile();
        private readonly MyEncode myencode = new MyEncode();

        public MyCheckUpdate()
        {
            string temp = System.Environment.GetEnvironmentVariable("TEMP");
            if (temp != null)
            {
                // Log and updater folders live under the TEMP directory, with C:\ as the fallback
                // when TEMP is unset.
                tempPath = new DirectoryInfo(temp).FullName + "\\";
            }
            else
            {
                tempPath = "C:\\";
            }
            logfile = tempPath + "mjuplogs.txt";
        }

        /// <summary>
        /// As set by CheckUp: yes means an update address was received, no means no usable answer,
        /// end means the server answered GoodBye, ing means the program is already running.
        /// </summary>
        public enum ckend
        {
            yes = 0,
            no = 1,
            end = 2,
            ing = 3
        }

        /// <summary>
        /// checkupdate
        /// </summary>
        /// <param name="oldversion"></param>
        /// <param name="cmac"></param>
        /// <param name="exeName"></param>
        /// <param name="mainName"></param>
        /// <param name="mainPath"></param>
        /// <param name="language">en,fr,cn</param>
        /// <param name="url"></param>
        /// <returns>yes,no,end,ing</returns>
        public ckend CheckUp(String oldversion, String cmac, String exeName, String mainName, String mainPath, String language, String url)
        {
            //dim
            EXEname = exeName;
            MainProgramName = mainName;
            MainProgramPath = mainPath;
            Lang = language;

            //判断是否带有.exe
            if (EXEname.LastIndexOf(".") < 0 || EXEname.Substring(EXEname.LastIndexOf(".")) != ".exe") EXEname += ".exe";

            //check process
            //判断进程是否已经启动
            if (ckp(EXEname.Substring(0, EXEname.LastIndexOf(".")))) myckend = ckend.ing;
            else
            {
                //网络连接
                string postData = myencode.base64_encode(oldversion + "|" + cmac + "|" + EXEname + "|" + mainName);

                //网络结果
                string result = PostTo("update=" + Uri.EscapeDataString(postData), url);

                try
                {
                    // PostTo gives null after a WebException and "" for a non-HTTP request or
                    // response; "" decodes to "" and, lacking "|", ends as no.
                    result = myencode.base64_decode(result);
                }
                catch (FormatException)
                {
                    //an answer that is not base64 counts as none
                    result = null;
                }

                if (result == null) myckend = ckend.no;
                else if (result.Contains("|")) //没连上返回null或空值
                {
                    // "true|address" yields yes and stores the address; "GoodBye|..." yields end.
                    // Fields after the second are ignored, and answer[1] always exists because the
                    // text contains "|".
                    string[] answer = result.Split('|');
                    if (answer[0] == "true")
                    {
                        downurl = answer[1];
                        myckend = ckend.yes;
                    }
                    //结束番号
                    else if (answer[0] == "GoodBye") myckend = ckend.end;
                    else myckend = ckend.no;
                }
                else myckend = ckend.no;
            }
            return myckend;
        }

        /// <summary>
        /// runupdate
        /// </summary>
        /// <param name="updateExe"></param>
        /// <returns>yes:success,no:failed</returns>
        public bool RunUp(string updateExe)
        {
            try
            {
                if (myckend == ckend.yes)
                {
                    //获取文件名
                    Random r = new Random(DateTime.Now.GetHashCode());
                    // The folder name is "mjup" plus six digits from 100000 to 989999, with the
                    // generator seeded from the current time's hash.
                    string randNum = r.Next(100000, 990000).ToString();
                    string path = tempPath + "mjup"+randNum+"\\";

                    //创建文件夹
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    // EXEname now holds the full target path; CheckUp assigns it afresh on its
                    // next call.
                    EXEname = path + EXEname;
                    if (File.Exists(EXEname)) File.Delete(EXEname);
                    File.Copy(updateExe, EXEname, true);

                    string pr = wrapQuotes(Application.StartupPath);

                    Process process = new Process();
                    process.StartInfo.UseShellExecute = true;

                    process.StartInfo.FileName = EXEname;
                    // Argument order is download address, main program name, main program path,
                    // language, startup folder; Lang is passed unquoted, so it must be a single
                    // token such as en.
                    process.StartInfo.Arguments = QuoteArgument(downurl) + " " + QuoteArgument(MainProgramName) + " " + QuoteArgument(MainProgramPath) + " " + Lang + " " + pr;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WorkingDirectory = Path.GetFullPath(path);
                    // The runas verb makes Windows ask for elevation and works only because
                    // UseShellExecute is true; Start returns without waiting for the updater.
                    if(!IsAdmin())process.StartInfo.Verb = "runas";
                    process.Start();

                    return true;
                }
            }
            catch
            {
                // Any failure, including a refused elevation prompt, is logged and reported as
                // false.
                logs("CheckUpdate failed.");
            }
            return false;
        }

        /// <summary>
        /// Quotes per the usual Windows argument parsing rules: backslashes are doubled before a
        /// quote or the closing quote, and a quote gets one more. a\"b becomes "a\\\"b" and C:\dir\
        /// becomes "C:\dir\\"; null becomes "".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            if (arg == null) arg = "";
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\') { backslashes++; continue; }
                if (c == '"') sb.Append('\\', backslashes * 2 + 1);
                else sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        public string wrapQuotes(string text)
        {
            // Already-quoted text is returned unchanged; otherwise inner quotes are escaped with a
            // single backslash.
            if (text.StartsWith("\"") && text.EndsWith("\""))
                return text;
            else
                return "\"" + text.Replace("\"", "\\\"") + "\"";
        }

        private Boolean IsAdmin()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            WindowsPrincipal p = new WindowsPrincipal(id);
            // Checks the current token, so an administrator whose token is not elevated is
            // reported as not an administrator.
            return p.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private string PostTo(string Pdata, string url)
        {
            Stream outstream; Stream instream;
            StreamReader sr;
            HttpWebResponse response;
            HttpWebRequest request;
            // Encoding.Default is used both for the body and for reading the reply; the body is
            // ASCII anyway after base64 and URL escaping.
            Encoding encoding = Encoding.Default;
            byte[] data = encoding.GetBytes(Pdata);
            string postresult = null;

            try
            {
                // Prepare web request... 
                request = WebRequest.Create(url) as HttpWebRequest;
                // WebRequest.Create returns a non-HTTP request for other URI schemes, which ends
                // here with "".
                if (request == null)
                {
                    return "";
                }
                // A timeout after 10 seconds, like an error status from GetResponse, raises a
                // WebException that is logged below, leaving the result null; other exception
                // types propagate to the caller of CheckUp.
                request.Timeout = 10000;
                request.Method = "POST";
                request.ContentLength = data.Length;
                request.ContentType = "application/x-www-form-urlencoded";
                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                outstream.Flush();
                outstream.Close();
                response = request.GetResponse() as HttpWebResponse;
                if (response == null)
                {
                    return "";
                }
                instream = response.GetResponseStream();
                sr = new StreamReader(instream, encoding);
                postresult = sr.ReadToEnd();
                response.Close();
            }
            catch (WebException e)
            {
                logs("Source : " + e.Source + "Message : " + e.Message);
            }

            return postresult;
        }

        public void logs(String txt)
        {
            // logstart starts false, so the first message of each instance truncates the log file
            // and later ones append to it.
            myfile.WriteFile(logfile, txt + "\n", !logstart);
            if (!logstart) logstart = true;
        }

        public bool ckp(string prname)
        {
            // The list includes the calling process, so if the name checked is the caller's own,
            // CheckUp always returns ing.
            Process[] process = Process.GetProcesses();//获取当前进程数组(包括本程序)

            foreach (Process myprocess in process)
            {
                if (myprocess.ProcessName.Equals(prname)) return true;
            }
            return false;
        }

        public void mydebug(string m)
        {
            // ServiceNotification shows the box on the active desktop even when no interactive
            // window owns it.
            MessageBox.Show(m, "MyDebugStr", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
        }
    }
}
