using System;
using System.Threading;

namespace PDFConverter.Helper.TimeHelper
{
    /// <summary>
    /// Counts down from a span: every interval it reports the time left (TimeChanged), and once
    /// that reaches zero it reports zero, stops and raises Completed once. The time left is read
    /// from the clock, so a late tick does not stretch the countdown. Events are raised on the
    /// synchronization context that called Start (the UI thread for the view models).
    /// </summary>
    public class CountdownTimer
    {
        private readonly TimeSpan _interval;
        private Timer _timer;
        private SynchronizationContext _context;
        private DateTime _end;
        private bool _running;

        public event Action<TimeSpan> TimeChanged;

        public event Action Completed;

        public CountdownTimer() : this(TimeSpan.FromSeconds(1))
        {
        }

        public CountdownTimer(TimeSpan interval)
        {
            _interval = interval;
        }

        /// <summary>Time left at the last tick.</summary>
        public TimeSpan Remaining { get; private set; }

        public void Start(TimeSpan duration)
        {
            Stop();
            _end = DateTime.UtcNow + duration;
            Remaining = duration < TimeSpan.Zero ? TimeSpan.Zero : duration;
            _context = SynchronizationContext.Current;
            _running = true;
            _timer = new Timer(_ => OnTimer(), null, _interval, _interval);
        }

        public void Stop()
        {
            _running = false;
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTimer()
        {
            if (_context != null)
                _context.Post(_ => Tick(DateTime.UtcNow), null);
            else
                Tick(DateTime.UtcNow);
        }

        /// <summary>One tick at the given time: reports what is left, and ends the countdown at zero.</summary>
        internal void Tick(DateTime now)
        {
            if (!_running)
                return;
            var left = _end - now;
            if (left > TimeSpan.Zero)
            {
                Remaining = left;
                TimeChanged?.Invoke(left);
                return;
            }
            Stop();
            Remaining = TimeSpan.Zero;
            TimeChanged?.Invoke(TimeSpan.Zero);
            Completed?.Invoke();
        }
    }
}
