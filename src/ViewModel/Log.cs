/*
 * Appends timestamped entries to one text log file per day, in the folder named by the Logtext app
 * setting. logmessage writes free text only when the debug setting is true, while logerror always
 * writes exception details. Both build the same daily file name and share one lock, so concurrent
 * requests write whole entries one at a time. Failures inside logmessage are handed to logerror,
 * which swallows its own failures.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Threading;

namespace SAP_API.ViewModel
{
    public class Log
    {
        /// <summary>
        /// Read once, when the class is first used; a missing key makes Get return null and
        /// ToString throw, which fails the type initializer for every later call to Log.
        /// </summary>
        private static string logfilepath = System.Configuration.ConfigurationManager.AppSettings.Get("Logtext").ToString();
        /// <summary>
        /// Parsed with Convert.ToBoolean, so the setting must be "true" or "false" (any case); it
        /// gates only logmessage.
        /// </summary>
        private static bool debug_flag = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings.Get("debug").ToString());
        /// <summary>
        /// Requests log at the same time, so one writer at a time opens the day's shared file.
        /// </summary>
        private static readonly object obj_file_lock = new object();

        public Log()
        {
        }

        public static void logmessage(string str_message)
        {

            string str_filename = "";
            string str_date = "";


            try
            {
                if (debug_flag == true)
                {
                    // The date parts are unpadded, so month 3, day 5 gives a file named like
                    // 3-5-<year>.log; logerror builds the same name, so both write to one file.
                    str_date = System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + "-" + System.DateTime.Now.Year;
                    str_filename = logfilepath + Path.DirectorySeparatorChar + str_date + ".log";

                    // If the message file already exists then write the log to it, otherwise create and then write.
                    lock (obj_file_lock)
                    if (File.Exists(str_filename))
                    {
                        // The second argument true opens the file in append mode, keeping the
                        // day's earlier entries.
                        StreamWriter sw_file = new StreamWriter(str_filename, true);

                        sw_file.WriteLine("Date and Time\t\t==" + System.DateTime.Now.ToLongDateString() + "  " + System.DateTime.Now.ToLongTimeString());
                        sw_file.WriteLine(str_message);
                        sw_file.WriteLine();
                        sw_file.WriteLine("----------------------------------------------------------------");
                        sw_file.Close();
                    }
                    else
                    {
                        // CreateText replaces any existing file, but this branch is reached only
                        // when the check above, made under the lock, found none.
                        StreamWriter sw_file = File.CreateText(str_filename);
                        sw_file.WriteLine("Date and Time\t\t==" + System.DateTime.Now.ToLongDateString() + "  " + System.DateTime.Now.ToLongTimeString());
                        sw_file.WriteLine(str_message);
                        sw_file.WriteLine();

                        sw_file.WriteLine("----------------------------------------------------------------");
                        sw_file.Close();

                    }
                }
            }
            catch (Exception ex)
            {

                // Runs after the lock is released, because the catch sits outside it; the empty
                // second argument leaves the SQL Statement line blank.
                logerror(ex, "");
            }

        }
        /// <summary>
        /// Writes one entry per exception with its message, stack trace, source, target site, help
        /// link and inner exception; str_message is written under the SQL Statement label.
        /// </summary>
        public static void logerror(Exception obj_exception, string str_message)
        {
            // ASP.NET raises ThreadAbortException when a request is ended or redirected, so such
            // aborts are not logged as errors.
            if (obj_exception is ThreadAbortException)
            {
                return;
            }


            try
            {
                string str_log_file_name = logfilepath + Path.DirectorySeparatorChar + DateTime.Now.Month + "-" + DateTime.Now.Day + "-" + DateTime.Now.Year + ".log";

                // If the log file already exists then log to it, otherwise create it and then log to it.
                lock (obj_file_lock)
                if (File.Exists(str_log_file_name))
                {
                    StreamWriter sw_file = new StreamWriter(str_log_file_name, true);

                    sw_file.WriteLine("Date and Time\t\t==" + DateTime.Now.ToLongDateString() + "  " + DateTime.Now.ToLongTimeString());
                    sw_file.WriteLine("Error Message\t\t==" + obj_exception.Message);
                    sw_file.WriteLine("Stack Trace\t\t==" + obj_exception.StackTrace);
                    sw_file.WriteLine("Error Source\t\t==" + obj_exception.Source);
                    sw_file.WriteLine("Target Site\t\t==" + obj_exception.TargetSite);
                    sw_file.WriteLine("Help Link\t\t\t==" + obj_exception.HelpLink);
                    sw_file.WriteLine("SQL Statement\t\t\t==" + str_message);
                    // Concatenation calls ToString on the inner exception, giving its type,
                    // message and stack trace, or nothing when it is null.
                    sw_file.WriteLine("Inner Exceptionkaromi\t==" + obj_exception.InnerException);
                    sw_file.WriteLine();
                    sw_file.WriteLine("----------------------------------------------------------------");
                    sw_file.Close();
                }
                else
                {
                    StreamWriter sw_file = File.CreateText(str_log_file_name);
                    sw_file.WriteLine("Date and Time\t\t==" + DateTime.Now.ToLongDateString() + "  " + DateTime.Now.ToLongTimeString());
                    sw_file.WriteLine("Error Message\t\t==" + obj_exception.Message);
                    sw_file.WriteLine("Stack Trace\t\t==" + obj_exception.StackTrace);
                    sw_file.WriteLine("Error Source\t\t==" + obj_exception.Source);
                    sw_file.WriteLine("Target Site\t\t==" + obj_exception.TargetSite);
                    sw_file.WriteLine("Help Link\t\t\t==" + obj_exception.HelpLink);
                    sw_file.WriteLine("SQL Statement\t\t\t==" + str_message);
                    sw_file.WriteLine("Inner Exceptionkaromi\t==" + obj_exception.InnerException);
                    sw_file.WriteLine();
                    sw_file.WriteLine("----------------------------------------------------------------");
                    sw_file.Close();
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
