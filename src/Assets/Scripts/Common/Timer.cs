/*
 * Polled timer with no thread of its own: each Timer keeps an absolute deadline in DateTime ticks
 * and raises Elapsed only when Check runs after that deadline. Setting Interval or Enabled, and so
 * Start and Stop, recomputes the deadline from now, and each firing does too.
 */
using System;

namespace Assets.Scripts
{
    public class ElapsedEventArgs : EventArgs
    {
        private DateTime time;

        internal ElapsedEventArgs(DateTime time)
        {
            this.time = time;
        }

        public DateTime SignalTime
        {
            get { return time; }
        }
    }

    public class Timer
    {
        private Int64 _timestamp;
        private double _interval;
        private bool _enabled;

        public Timer() : this(100) { _enabled = false; }

        public Timer(double interval)
        {
            Interval = interval;
        }

        public event ElapsedEventHandler Elapsed;

        public bool Enabled
        {
            get{ return _enabled; }
            set
            {
                _enabled = value;
                Reset();
            }
        }

        public double Interval
        {
            get{ return _interval; }
            set
            {
                if (value <= 0) throw new ArgumentException("Invalid value: " + value);
                _interval = value;
                Reset();
            }
        }

        public void Start()
        {
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }

        public void Dispose()
        {
            Stop();
        }

        public void Reset()
        {
            // Interval is in milliseconds and one millisecond is 10000 ticks, so 250 puts the
            // deadline 2,500,000 ticks ahead; the cast drops fractional milliseconds.
            _timestamp = DateTime.Now.Ticks + 10000 * (Int64)_interval;
        }

        public void Check()
        {
            // Fires at most once per call, however many intervals have passed, and the next period
            // counts from this Check rather than from the missed deadline.
            if(_enabled && DateTime.Now.Ticks > _timestamp)
            {
                if (Elapsed != null) Elapsed(this, new ElapsedEventArgs(DateTime.Now));
                Reset();
            }
        }
    }
}
