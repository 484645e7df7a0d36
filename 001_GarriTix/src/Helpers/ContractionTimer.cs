/*
 * Repeats a callback at a fixed interval on the MAUI application dispatcher until stopped; Stop
 * swaps in a fresh cancellation source and cancels the old one.
 */
using System.Timers;

namespace GarriTix.Helpers
{
    public class ContractionTimer
    {
        private readonly Action _callback;
        private readonly TimeSpan _timespan;
        private CancellationTokenSource _cancellation;

        public ContractionTimer(TimeSpan timespan, Action callback)
        {
            this._timespan = timespan;
            this._callback = callback;
            this._cancellation = new CancellationTokenSource();
        }

        public void Start()
        {
            // Captured locally so each started timer checks only the source that was current at
            // its own start, and a later Start is not cancelled by an earlier Stop.
            CancellationTokenSource cts = this._cancellation; 
            // Nothing starts when no application exists. Returning false from a tick ends the
            // dispatcher timer before the callback runs.
            if (Microsoft.Maui.Controls.Application.Current != null) Microsoft.Maui.Controls.Application.Current.Dispatcher.StartTimer(_timespan, () => { if (cts.IsCancellationRequested) { return false; } this._callback.Invoke(); return true; });
        }

        public void Stop()
        {
            Interlocked.Exchange(ref this._cancellation, new CancellationTokenSource()).Cancel();
        }
    }
}
