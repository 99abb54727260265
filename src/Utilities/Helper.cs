using System;
using System.ComponentModel;

namespace DrateNor.TaggingContacts.Utilities
{
    public static class Helper
    {
        public static void DoAsync(Action work)
        {
            DoAsync(work, null);
        }

        /// <summary>
        /// The work runs on a background worker; completed then runs on the thread that called
        /// DoAsync, as the worker reports back to it.
        /// </summary>
        public static void DoAsync(Action work, Action completed)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                work();
            };
            if (completed != null)
            {
                bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    completed();
                };
            }
            bw.RunWorkerAsync();
        }
    }
}
