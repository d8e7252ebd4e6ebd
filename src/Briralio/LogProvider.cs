/*
 * Logs how long a stage lasted when a stage is cleared or the game ends. Two variants also replace
 * Unity's log handler with a wrapper that forwards each message to the previous handler with a
 * prefix. The StreamWriter variant additionally writes each formatted message to a text file in
 * the persistent data folder. Each wrapper installs itself when constructed and restores the
 * previous handler in Cleanup, so Cleanup has to run for normal logging to return.
 */
using System;
using System.IO;
using UnityEngine;

namespace Briralio
{
    public class LogProvider : Service
    {
        #region Lifetime

        public LogProvider()
        {
            EventManager.AddGlobalListener<StageCompleteEvent>(HandleStageClearEvent);
            EventManager.AddGlobalListener<GameOverEvent>(HandleGameOverEvent);
        }

        public override void Cleanup()
        {
            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleStageClearEvent);
            EventManager.RemoveGlobalListener<GameOverEvent>(HandleGameOverEvent);
        }
        #endregion

        /// <summary>
        /// Time.timeSinceLevelLoad is the time since the current scene loaded, formatted through
        /// ToTimeDisplay.
        /// </summary>
        void HandleStageClearEvent(GameEvent e)
        {
            Debug.Log(string.Format("STAGE CLEARED\nStage Duration = {0}", Time.timeSinceLevelLoad.ToTimeDisplay()));
        }

        void HandleGameOverEvent(GameEvent e)
        {
            Debug.Log(string.Format("GAME OVER\nStage Duration = {0}", Time.timeSinceLevelLoad.ToTimeDisplay()));
        }
    }

    public class LogProvider_Standard : LogProvider
    {
        #region Lifetime

        public LogProvider_Standard()
        {
            // Application.logMessageReceivedThreaded doesn't expose a reference to the category, so we will overload Debug.unityLogger.
            myFileLogHandler = new LogHandler_Std();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            myFileLogHandler.Cleanup();
        }

        private readonly LogHandler_Std myFileLogHandler;

        class LogHandler_Std : ILogHandler
        {
            /// <summary>
            /// This field initializer runs before the constructor body swaps the handler. It
            /// therefore captures the previous handler rather than this one, which would make
            /// forwarding call itself.
            /// </summary>
            ILogHandler m_DefaultLogHandler = Debug.unityLogger.logHandler;
            const string PREFIX = "🌰";

            public LogHandler_Std()
            {
                Debug.unityLogger.logHandler = this;
            }

            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
            {
                // The prefix is added to the format string itself, ahead of the message text.
                m_DefaultLogHandler.LogFormat(logType, context, PREFIX + format, args);
            }

            public void LogException(Exception exception, UnityEngine.Object context)
            {
                // The message is logged once through the prefixed path, then the full exception
                // goes to the previous handler, so each exception shows up twice.
                LogFormat(LogType.Exception, context, "{0}", exception.Message);
                m_DefaultLogHandler.LogException(exception, context);
            }

            public void Cleanup()
            {
                // Restores the handler that was active at construction, replacing any handler
                // installed since then.
                Debug.unityLogger.logHandler = m_DefaultLogHandler;
            }
        }
        #endregion
    }

    public class LogProvider_StreamWriter : LogProvider
    {
        #region Lifetime

        public LogProvider_StreamWriter()
        {
            myFileLogHandler = new FileLogHandler();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            myFileLogHandler.Cleanup();
        }

        private FileLogHandler myFileLogHandler;

        class FileLogHandler : ILogHandler
        {
            ILogHandler m_DefaultLogHandler = Debug.unityLogger.logHandler;
            const string PREFIX = "🌰";

            const string FILE_NAME = "logs.txt";

            FileStream m_FileStream;
            StreamWriter m_StreamWriter;
            public FileLogHandler()
            {
                var path = Path.Combine(Application.persistentDataPath, FILE_NAME);
                // OpenOrCreate doesn't truncate, so writing starts at the beginning of any
                // existing file.
                m_FileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                m_StreamWriter = new StreamWriter(m_FileStream);

                // The handler is installed only after the file opens, so an exception while
                // opening it leaves the previous handler in place.
                Debug.unityLogger.logHandler = this;
            }

            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
            {
                // The file receives the message without the prefix, and it is flushed on every
                // call so each line reaches disk right away.
                m_StreamWriter.WriteLine(string.Format(format, args));
                m_StreamWriter.Flush();
                m_DefaultLogHandler.LogFormat(logType, context, PREFIX + format, args);
            }

            public void LogException(Exception exception, UnityEngine.Object context)
            {
                LogFormat(LogType.Exception, context, "{0}", exception.Message);
                m_DefaultLogHandler.LogException(exception, context);
            }

            public void Cleanup()
            {
                Debug.unityLogger.logHandler = m_DefaultLogHandler;
            }
        }
        #endregion
    }
}
