using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Threading;
using Canvas.BusinessLayer.Model;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// Captures the location for GPS entries that are not shown, in the background; a submission
    /// waits until all are captured (IsAllHiddenGPSCaptured, AllHiddenGPSCaptureEvent). Locations
    /// come from the Windows location service (System.Device.Location).
    /// </summary>
    public class HiddenGPSLocation
    {
        private const int DefaultTimeoutSeconds = 30;
        private static readonly HiddenGPSLocation instance = new HiddenGPSLocation();
        private readonly List<ResponseDataViewModel> pending = new List<ResponseDataViewModel>();
        private EventHandler allCaptured;

        private HiddenGPSLocation()
        {
        }

        public static HiddenGPSLocation GetInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Raised when the last pending hidden location was captured (or timed out). A handler added
        /// when nothing is pending (the last capture ended after the caller checked
        /// IsAllHiddenGPSCaptured) is raised at once on another thread, so the caller still resumes.
        /// </summary>
        public event EventHandler AllHiddenGPSCaptureEvent
        {
            add
            {
                lock (pending)
                {
                    allCaptured += value;
                    if (pending.Count > 0)
                        return;
                }
                ThreadPool.QueueUserWorkItem(_ => value(this, EventArgs.Empty));
            }
            remove
            {
                lock (pending)
                    allCaptured -= value;
            }
        }

        public bool IsAllHiddenGPSCaptured
        {
            get
            {
                lock (pending)
                    return pending.Count == 0;
            }
        }

        /// <summary>
        /// Starts capturing the location into the response (kept when none is available), saves it
        /// and raises AllHiddenGPSCaptureEvent when nothing is pending any more.
        /// </summary>
        public void Capture(VMEntry entry, ResponseDataViewModel response)
        {
            lock (pending)
            {
                if (pending.Contains(response))
                    return;
                pending.Add(response);
            }
            Locate(entry, value =>
            {
                if (value != null)
                {
                    response.RespDataValue = value;
                    ResponseDataViewModel.SaveResponses(new List<ResponseDataViewModel> { response });
                }
                EventHandler handler = null;
                lock (pending)
                {
                    pending.Remove(response);
                    if (pending.Count == 0)
                        handler = allCaptured;
                }
                if (handler != null)
                    handler(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Reads the location once: calls done with "latitude,longitude" as soon as a position is
        /// known (no worse than the entry's accuracy in metres when it requires one), or with null
        /// when the entry's timeout (seconds) passes first. done may run on another thread.
        /// </summary>
        internal static void Locate(VMEntry entry, Action<string> done)
        {
            GeoCoordinateWatcher watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);
            int finished = 0;
            Timer timer = null;
            Action<string> finish = value =>
            {
                if (Interlocked.Exchange(ref finished, 1) == 1)
                    return;
                watcher.Stop();
                watcher.Dispose();
                if (timer != null)
                    timer.Dispose();
                done(value);
            };
            watcher.PositionChanged += (s, e) =>
            {
                GeoCoordinate c = e.Position.Location;
                if (c.IsUnknown || (entry.GPSReq && entry.GPSAccuracy > 0 && c.HorizontalAccuracy > entry.GPSAccuracy))
                    return;
                finish(string.Format(CultureInfo.InvariantCulture, "{0:F6},{1:F6}", c.Latitude, c.Longitude));
            };
            int timeout = entry.GPSTimeout > 0 ? entry.GPSTimeout : DefaultTimeoutSeconds;
            timer = new Timer(_ => finish(null), null, timeout * 1000, Timeout.Infinite);
            watcher.Start(false);
        }
    }
}
