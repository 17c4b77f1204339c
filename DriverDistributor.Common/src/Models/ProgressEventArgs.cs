/*
 * Carries an integer progress value with an event; the constructor sets it, and it stays writable.
 */
using System;

namespace DriverDistributor.Common.Models
{
    public class ProgressEventArgs : EventArgs
    {
        private int progress;
        public int Progress { get => progress; set => progress = value; }
        public ProgressEventArgs(int progress)
        {
            Progress = progress;
        }
    }
}
