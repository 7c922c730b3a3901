/*
 * Starts the application: installs two global exception handlers, runs the Container form, and
 * appends timestamped error messages to logErrorContainer.txt in the parent of the working
 * directory.
 */
using System;
using System.Windows.Forms;

namespace CYVENIA.Meteo.Container
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // Registered before Run so that exceptions from UI event handlers, such as the
                // rethrown menu-handler errors, are logged instead of closing the form loop.
                Application.ThreadException += Application_ThreadException; // перехватчик ошибок в приложении из forms
                // Catches exceptions that escape threads other than the UI message loop.
                System.AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException; // перехватчик остальных ошибок
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Container());
                // Ends the process once the main form closes, even if other foreground threads are
                // still running.
                System.Environment.Exit(0);  
            }
            catch (Exception ex)
            {
                // The relative path resolves against the current working directory, and true opens
                // the file for appending.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter("..\\logErrorContainer.txt", true, System.Text.Encoding.Default))
                {
                    sw.WriteLine(DateTime.Now.ToString() + " - " + ex.Message);
                }
            }
        }

        // Обработка ошибок в winforms
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ShowExceptionDetails(e.Exception);
        }
        
        // В случае неожиданного исключения
        private static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            ShowExceptionDetails(e.ExceptionObject as Exception);
            System.Threading.Thread.CurrentThread.Suspend();
        }

        // Запись ошибки в журнал
        private static void ShowExceptionDetails(Exception Ex)
        {
            // Логгирование
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter("..\\logErrorContainer.txt", true, System.Text.Encoding.Default))
            {
                // Only the message is written, not the stack trace or inner exceptions.
                sw.WriteLine(DateTime.Now.ToString() + " - " + Ex.Message);
            }
        }
    }
}
