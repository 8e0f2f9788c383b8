/*
 * Records log messages with a timestamp, and the Unity frame number when a scene exists, into a
 * small static buffer of recent lines. Only lines at level -1 or lower are kept. LogException
 * first runs the registered exception callbacks, such as the loader's reporter, and then records
 * its line. Lines are added through TScene.Dispatch_IFN rather than directly.
 */
using System;
using System.Text;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Player;
using UnityEngine;

namespace Loader
{
    //--------------------------------------------
    // This class has to be instancitation in first scene
    //
    public class TLoggerUnity : TSuper, ILog
    {
        //
        // CLASS VAR : Last log lines
        //

        public static TLoggerUnity m_This;
        public TList<OnExceptionLogged> m_ListOnExceptionLogged;

        /// <summary>
        /// Stores itself as m_This, so the loader can reach the instance through that field once
        /// GetSingleton has run.
        /// </summary>
        private TLoggerUnity()
        {
            m_This = this;
            m_ListOnExceptionLogged = new TList<OnExceptionLogged>();
        }

        /// <summary>
        /// Holds the recent lines, limited to 20. GetLastLogLines joins them one per line.
        /// </summary>
        private static TLimitedFIFOSet<string> m_LastLogLines = new TLimitedFIFOSet<string>(20);
        public static void AddLogLine(string message)
        {
            m_LastLogLines.Add(message);
        }

        public static string GetLastLogLines()
        {
            StringBuilder builder = new StringBuilder();

            foreach (var line in m_LastLogLines.GetAll())
            {
                builder.AppendLine(line);
            }

            return builder.ToString();
        }

        public static TLoggerUnity GetSingleton()
        {
            if (m_This == null)
            {
                m_This = new TLoggerUnity();
            }

            return m_This;
        }

        public void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged)
        {
            m_ListOnExceptionLogged.Add(onExceptionLogged);
        }

        public int Level { get { return -1; } }

        /// <summary>
        /// messageFunc is only called when the level passes. Level is always -1, so a call at level
        /// 0 builds nothing. The timestamp is taken when Log is called, not when the dispatch runs.
        /// </summary>
        public void Log(int logLevel, System.Func<string> messageFunc)
        {
            if (logLevel <= Level)
            {
                string message;
                if (TScene.CurrentScene != null)
                    message = DateTime.Now.ToString("yyyyMMdd HHmmss fff")
                        + ", unityframe " + TScene.CurrentScene.Frame
                        + ", " + messageFunc.Invoke();
                else
                    message = DateTime.Now.ToString("yyyyMMdd HHmmss fff")
                        + ", " + messageFunc.Invoke();

                // 2015_03_16 AddLogLine can create bugs. because, when there are bursts of messages to be logged,
                // executing some Dispatch are gonna do nothing, and so the data instance is lost.
                // Hence, we are using TScene.Dispatch_IFN
                TScene.Dispatch_IFN(false, delegate()
                {
                    AddLogLine(message);
                });
            }
        }

        public void LogException(Exception e, System.Func<string> messageFunc)
        {
            // Callbacks run before the message is built, in the order they were added. A callback
            // that throws stops this method before the line is recorded.
            foreach (var callback in m_ListOnExceptionLogged)
            {
                callback(e, messageFunc);
            }

            string message;
            if (TScene.CurrentScene != null)
                message = DateTime.Now.ToString("yyyyMMdd HHmmss fff")
                    + ", unityframe " + TScene.CurrentScene.Frame
                    + ", EXCEPTION: " + messageFunc.Invoke()
                    + ", " + THelperException.TraceException(e);
            else
                message = DateTime.Now.ToString("yyyyMMdd HHmmss fff")
                    + ", EXCEPTION: " + messageFunc.Invoke()
                    + ", " + THelperException.TraceException(e);
            TScene.Dispatch_IFN(false, delegate()
            {
                AddLogLine(message);
            });
        }
    }
}
